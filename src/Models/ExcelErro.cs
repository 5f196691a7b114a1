/*
 * Describes one import error as a sequence number, the row it occurred on, the offending field and
 * the message, all as strings, so RoeNumber is text rather than an integer.
 */
using System.Web;

namespace VueWebApi.Models
{
    public class ExcelErro
    {
        /// <summary>
        /// seq号
        /// </summary>
        public string Seq
        {
            get;
            set;
        }
        /// <summary>
        /// 行数
        /// </summary>
        public string RoeNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 错误字段
        /// </summary>
        public string ErrorField
        {
            get;
            set;
        }
        /// <summary>
        /// 错误内容
        /// </summary>
        public string ErrorCont
        {
            get;
            set;
        }
    }
}
