/*
 * Wraps a single DataTable of defects and their data, with columns defined elsewhere.
 */
using System.Data;
using System.Web;

namespace VueWebApi.Models
{
    public class ReportDefectHandle
    {
        /// <summary>
        /// 不良及其数据
        /// </summary>
        public DataTable Data
        {
            get;
            set;
        }
    }
}
