using System;

namespace VueWebApi
{
    /// <summary>
    /// 不在接口文档中显示的接口
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class HiddenApiAttribute : Attribute
    {
    }
}
