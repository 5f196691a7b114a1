/*
 * Writes log4net entries at Error level, all through one named logger. WriteLog formats an
 * exception with its type, message, source, stack trace and the path of the current request. The
 * WriteLogData variants log caller text, either with a formatted timestamp appended or as given.
 */
using log4net;
using System;
using System.Web;

namespace VueWebApi.Tools 
{
    /// <summary>
    /// 日志
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="ex"></param>
        public static void WriteLog(Exception ex)
        {
            // HttpContext.Current is null outside an ASP.NET request, so this method and the next
            // two fail when called from background code.
            HttpRequest request = HttpContext.Current.Request;
            string content = string.Format(@"
消息类型：{0}
消息内容：{1}
引发异常路径：{2}
引发异常的方法：{3}
引发异常源：{4}"
                , ex.GetType().Name, ex.Message, request.Path, ex.TargetSite.Name, ex.Source + ex.StackTrace);

            ILog log = LogManager.GetLogger(@"日志记录");
            log.Error(content);
        }

        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="aa"></param>
        public static void WriteLogData(string aa)
        {
            HttpRequest request = HttpContext.Current.Request;
            string content = aa + string.Format(@"
时间：{0}"
                , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            ILog log = LogManager.GetLogger(@"日志记录");
            log.Error(content);
        }
        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="aa"></param>
        public static void WriteLogData1(string aa)
        {
            HttpRequest request = HttpContext.Current.Request;
            string content = aa;

            ILog log = LogManager.GetLogger(@"日志记录");
            log.Error(content);
        }
        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="aa"></param>
        public static void WriteLogData2(string aa)
        {
            // Touches no HTTP context, so it is the only variant usable outside a request.
            ILog log = LogManager.GetLogger(@"日志记录");
            log.Error(aa);
        }
    }
}
