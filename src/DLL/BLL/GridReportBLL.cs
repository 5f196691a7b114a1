/*
 * Order print calls go to GridReportDAL under the same method names, with the same username and
 * mesordercode arguments, and each result is passed back as is.
 */
using System.Web;
using VueWebApi.DLL.DAL;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    public class GridReportBLL
    {
        /// <summary>
        /// MO打印数据查询
        /// </summary>
        /// <param name="username"></param>
        /// <param name="mesordercode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderPrintSearch(string username, string mesordercode)
        {
            return GridReportDAL.MesOrderPrintSearch(username, mesordercode);
        }
        /// <summary>
        /// MO打印数据打印
        /// </summary>
        /// <param name="username"></param>
        /// <param name="mesordercode"></param>
        /// <returns></returns>
        public static PrintMessage MesOrderFastReportPrintSearch(string username, string mesordercode)
        {
            // This print call returns a PrintMessage rather than a ToMessage, taking that type
            // straight from GridReportDAL.
            return GridReportDAL.MesOrderFastReportPrintSearch(username, mesordercode);
        }
    }
}
