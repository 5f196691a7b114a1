/*
 * Exposes print endpoints for a manufacturing order. Two search actions return the order's print
 * data as JSON through GridReportBLL; they differ only in whether username and mesordercode arrive
 * as query values or in a JSON body. A hidden action fetches the same order's data, loads it into
 * the Rework.frx FastReport template and prints it on the server.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.ModelBinding;
using VueWebApi.Tools;
using VueWebApi.DLL.BLL;
using FastReport;
using System.Data;
using System.Web;

namespace VueWebApi.Controllers
{
    [RoutePrefix("api/GridReport")]
    [ControllerGroup("单据打印", "在线接口")]
    public class GridReportController : ApiController
    {
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();

        #region 接口方法
        [Route("MesOrderPrintSearch")]
        [HttpPost]
        public HttpResponseMessage MesOrderPrintSearch(string username, string mesordercode)
        {
            mes = GridReportBLL.MesOrderPrintSearch(username, mesordercode);
            return TJson.toJson(mes);
        }

        [Route("MesOrderPrintSearch1")]
        [HttpPost]
        public HttpResponseMessage MesOrderPrintSearch1([FromBody] JObject obj)
        {
            // Indexing a JObject by a missing key yields null, so a body without username or
            // mesordercode throws here.
            string username = obj["username"].ToString();
            string mesordercode = obj["mesordercode"].ToString();
            mes = GridReportBLL.MesOrderPrintSearch(username, mesordercode);
            return TJson.toJson(mes);
        }

        [Route("PrintOrder")]
        [HttpPost]
        [HiddenApi]
        public void PrintOrder([FromBody] JObject obj)
        {
            try
            {
                string username = obj["username"].ToString();
                string mesordercode = obj["mesordercode"].ToString();
                var data = GridReportBLL.MesOrderFastReportPrintSearch(username, mesordercode);
                // A null table means the lookup failed, and the BLL's Message becomes the
                // exception text.
                if(data.data == null)
                {
                    throw new Exception(data.Message);
                }
                
                Report report = new Report();
                report.PrintSettings.Printer = (string)report.GetColumnValue("");
                string path = HttpContext.Current.Server.MapPath("/grf/Rework.frx");
                LogHelper.WriteLogData("文件地址：" + path);
                report.Load(path);
                // With the dialog off, Print() runs without any user interaction on the server.
                report.PrintSettings.ShowDialog = false;
                // The table is renamed to Table1 before it joins the DataSet, because RegisterData
                // exposes it to the template under that name.
                data.data.TableName = "Table1";
                DataSet dataSet = new DataSet();
                dataSet.Tables.Add(data.data);
                report.RegisterData(dataSet);
                report.Print();
                report.Dispose();
                LogHelper.WriteLogData("序列化通过5");
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
