namespace VueWebApi.Options
{
    /// <summary>
    /// 异常选项
    /// </summary>
    public static class CExcep
    {
    }
}

namespace VueWebApi.server
{
}
