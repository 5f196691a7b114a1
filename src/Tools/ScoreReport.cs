/*
 * Pairs an import template's code with its file name. Both are set by the constructor, and their
 * public setters let them be changed later.
 */
namespace VueWebApi.Tools
{
    /// <summary>
    /// 导入模板:编码与文件名
    /// </summary>
    public class ScoreReport
    {
        public string FileCode { get; set; }
        public string FileName { get; set; }

        public ScoreReport(string fileCode, string fileName)
        {
            FileCode = fileCode;
            FileName = fileName;
        }
    }
}
