/*
 * Holds the three step results of checking an uploaded Excel import, each as a ToMessage.
 */
using VueWebApi.Tools;

namespace VueWebApi.DLL.Common
{
    /// <summary>
    /// Excel导入模板验证的结果:json1上传,json2模板检验,json3数据量检验(未做到的一步为null)
    /// </summary>
    public class ExcelModelCheck
    {
        public ToMessage json1 { get; set; }
        public ToMessage json2 { get; set; }
        public ToMessage json3 { get; set; }
    }
}
