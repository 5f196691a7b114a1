/*
 * Serves HTTP GET endpoints for these reports: outsourced repair, team salary, personal salary,
 * quality detail, step defect statistics and maintenance detail. Each endpoint passes its query
 * filters to the static ReportManagerBLL method of the same name and returns the resulting
 * ToMessage through TJson.toJson. Paged searches turn page and rows into an inclusive 1-based row
 * range and pass prop and order through for sorting. Their Excel counterparts take the same
 * filters with no paging or sort arguments. Every date filter arrives as one "start~end" string
 * that is split into startDate and endDate, with empty strings meaning no range.
 */
using System.Net.Http;
using System.Web.Http;
using VueWebApi.DLL.BLL;
using VueWebApi.Tools;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// 报表管理
    /// </summary>
    [RoutePrefix("api/ReportManager")]
    [ControllerGroup("报表管理", "在线接口")]
    [ChannelActionFilter]
    public class ReportManagerController : ApiController
    {
        /// <summary>
        /// Each action assigns the BLL result here before serializing, so the instance created by
        /// this initializer is never the one returned.
        /// </summary>
        private ToMessage mes = new ToMessage();
        private RedisHelper redis = new RedisHelper();

        /// <summary>
        /// 委外返修报表查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="suppername"></param>
        /// <param name="type"></param>
        /// <param name="receivdate"></param>
        /// <returns></returns>
        [Route("OutSourceReportSearch")]
        [HttpGet]
        public HttpResponseMessage OutSourceReportSearch(int page, int rows, string prop, string order, string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string suppername = null, string type = null, string receivdate = null)
        {
            // When no date range is given, the BLL receives empty strings rather than null for
            // both bounds.
            string startDate = "";
            string endDate = "";
            // Null and "" skip the split. Any other value must contain '~'; otherwise Split yields
            // one element and reading index 1 throws IndexOutOfRangeException.
            if (receivdate != "" && receivdate != null)
            {
                // For "A~B", index 0 is "A" and index 1 is "B". A third segment, as in "A~B~C", is
                // ignored, and spaces around '~' are kept because nothing trims them.
                startDate = receivdate.Split('~')[0].ToString();
                endDate = receivdate.Split('~')[1].ToString();
            }
            // Converts a 1-based page into an inclusive row window: page 3 with rows 20 gives
            // startNum 41 and endNum 60, and page 1 gives 1 through rows.
            int startNum = rows * (page - 1) + 1;
            // endNum - startNum + 1 always equals rows, so the BLL gets exactly one page's worth
            // of row numbers.
            int endNum = rows * page;
            // All arguments are positional and mostly strings, so their order must match the BLL
            // signature; a swapped pair would still compile and silently filter on the wrong
            // column.
            mes = ReportManagerBLL.OutSourceReportSearch(wocode, partcode, partname, partspec, stepname, suppername, type,startDate,endDate,startNum,endNum,prop,order);
            // TJson.toJson turns the ToMessage into the HttpResponseMessage the client receives.
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 委外返修报表导出Excel
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="suppername"></param>
        /// <param name="type"></param>
        /// <param name="receivdate"></param>
        /// <returns></returns>
        [Route("OutSourceReportExcelSearch")]
        [HttpGet]
        public HttpResponseMessage OutSourceReportExcelSearch( string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string suppername = null, string type = null, string receivdate = null)
        {
            // Parses receivdate exactly as OutSourceReportSearch does, so the same filter values
            // reach both BLL calls.
            string startDate = "";
            string endDate = "";
            if (receivdate != "" && receivdate != null)
            {
                startDate = receivdate.Split('~')[0].ToString();
                endDate = receivdate.Split('~')[1].ToString();
            }
            // The export call carries no row window or sort arguments, only the filters and the
            // two date bounds.
            mes = ReportManagerBLL.OutSourceReportExcelSearch(wocode, partcode, partname, partspec, stepname, suppername, type, startDate, endDate);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 班组工资报表查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="groupcode"></param>
        /// <param name="username"></param>
        /// <param name="operdate"></param>
        /// <returns></returns>
        [Route("GroupSalaryReportSearch")]
        [HttpGet]
        public HttpResponseMessage GroupSalaryReportSearch(int page, int rows, string prop, string order,string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string groupcode = null, string username = null, string operdate = null)
        {
            // operdate plays the role receivdate plays in the outsourced report: a "start~end"
            // string, or null or empty for no range.
            string startDate = "";
            string endDate = "";
            // A value without '~' fails on index 1 with IndexOutOfRangeException before any BLL
            // call is made.
            if (operdate != "" && operdate != null)
            {
                startDate = operdate.Split('~')[0].ToString();
                endDate = operdate.Split('~')[1].ToString();
            }
            // Same window arithmetic as the other paged searches: page 2 with rows 50 gives rows
            // 51 through 100.
            int startNum = rows * (page - 1) + 1;
            int endNum = rows * page;
            // groupcode and username are the filters specific to the team salary report and sit
            // between stepname and the two dates.
            mes = ReportManagerBLL.GroupSalaryReportSearch(wocode, partcode, partname, partspec, stepname, groupcode, username, startDate, endDate,startNum,endNum,prop,order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// Looks up by id alone, with no paging, sorting or date parsing; the id string is
        /// forwarded unchanged.
        /// </summary>
        [Route("GroupSalaryReportSearchUser")]
        [HttpGet]
        public HttpResponseMessage GroupSalaryReportSearchUser( string id)
        {
            mes = ReportManagerBLL.GroupSalaryReportSearchUser(id);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 班组工资报表导出Excel
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="groupcode"></param>
        /// <param name="username"></param>
        /// <param name="operdate"></param>
        /// <returns></returns>
        [Route("GroupSalaryReportExcelSearch")]
        [HttpGet]
        public HttpResponseMessage GroupSalaryReportExcelSearch(  string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string groupcode = null, string username = null, string operdate = null)
        {
            // Uses the same filter set and date parsing as GroupSalaryReportSearch but drops the
            // four paging and sort arguments.
            string startDate = "";
            string endDate = "";
            if (operdate != "" && operdate != null)
            {
                // startDate and endDate are taken from the same split, so both come from one
                // operdate value.
                startDate = operdate.Split('~')[0].ToString();
                endDate = operdate.Split('~')[1].ToString();
            }
            // Argument order matches GroupSalaryReportSearch up to the dates, which keeps the
            // export aligned with the on-screen query.
            mes = ReportManagerBLL.GroupSalaryReportExcelSearch(wocode, partcode, partname, partspec, stepname, groupcode, username, startDate, endDate);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 个人工资报表查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="groupcode"></param>
        /// <param name="reportname"></param>
        /// <param name="reportdate"></param>
        /// <returns></returns>
        [Route("PeopleSalaryReportSearch")]
        [HttpGet]
        public HttpResponseMessage PeopleSalaryReportSearch(int page, int rows, string prop, string order, string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string groupcode = null, string reportname = null, string reportdate = null)
        {
            // reportdate is the date range filter for the personal salary report, in the same
            // "start~end" form.
            string startDate = "";
            string endDate = "";
            // Null and "" both leave the bounds empty; anything else must contain '~'.
            if (reportdate != "" && reportdate != null)
            {
                startDate = reportdate.Split('~')[0].ToString();
                endDate = reportdate.Split('~')[1].ToString();
            }
            // For example, page 1 with rows 10 requests rows 1 through 10.
            int startNum = rows * (page - 1) + 1;
            int endNum = rows * page;
            // reportname occupies the slot that username fills in the team salary call, just
            // before the dates.
            mes = ReportManagerBLL.PeopleSalaryReportSearch(wocode, partcode, partname, partspec, stepname, groupcode, reportname, startDate,endDate,startNum,endNum,prop,order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 个人工资报表导出Excel
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="groupcode"></param>
        /// <param name="reportname"></param>
        /// <param name="reportdate"></param>
        /// <returns></returns>
        [Route("PeopleSalaryReportExcelSearch")]
        [HttpGet]
        public HttpResponseMessage PeopleSalaryReportExcelSearch(  string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string groupcode = null, string reportname = null, string reportdate = null)
        {
            // Same parsing as PeopleSalaryReportSearch, so the export sees the same date bounds
            // the screen used.
            string startDate = "";
            string endDate = "";
            if (reportdate != "" && reportdate != null)
            {
                startDate = reportdate.Split('~')[0].ToString();
                endDate = reportdate.Split('~')[1].ToString();
            }
            // Passes the seven filters and two dates only; no row window or sort is sent for the
            // export.
            mes = ReportManagerBLL.PeopleSalaryReportExcelSearch(wocode, partcode, partname, partspec, stepname, groupcode, reportname, startDate, endDate);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 品质明细报表查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="defectcode"></param>
        /// <param name="defectname"></param>
        /// <param name="reportname"></param>
        /// <param name="reportdate"></param>
        /// <returns></returns>
        [Route("DefectDetailsReportSearch")]
        [HttpGet]
        public HttpResponseMessage DefectDetailsReportSearch(int page, int rows, string prop, string order, string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string defectcode = null, string defectname = null, string reportname = null, string reportdate = null)
        {
            // reportdate is split into bounds exactly as in the other reports before the quality
            // detail query runs.
            string startDate = "";
            string endDate = "";
            // A reportdate without '~' throws IndexOutOfRangeException here instead of reaching
            // the BLL.
            if (reportdate != "" && reportdate != null)
            {
                startDate = reportdate.Split('~')[0].ToString();
                endDate = reportdate.Split('~')[1].ToString();
            }
            // Inclusive window again: page 4 with rows 25 gives startNum 76 and endNum 100.
            int startNum = rows * (page - 1) + 1;
            int endNum = rows * page;
            // defectcode and defectname come before reportname, followed by the dates, range and
            // sort, all positional.
            mes = ReportManagerBLL.DefectDetailsReportSearch(wocode, partcode, partname, partspec, stepname, defectcode, defectname, reportname, startDate, endDate,startNum,endNum,prop,order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 品质明细报表导出Excel
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="defectcode"></param>
        /// <param name="defectname"></param>
        /// <param name="reportname"></param>
        /// <param name="reportdate"></param>
        /// <returns></returns>
        [Route("DefectDetailsReportExcelSearch")]
        [HttpGet]
        public HttpResponseMessage DefectDetailsReportExcelSearch( string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string defectcode = null, string defectname = null, string reportname = null, string reportdate = null)
        {
            // Export counterpart of DefectDetailsReportSearch with the same nine filters and no
            // paging.
            string startDate = "";
            string endDate = "";
            if (reportdate != "" && reportdate != null)
            {
                startDate = reportdate.Split('~')[0].ToString();
                endDate = reportdate.Split('~')[1].ToString();
            }
            // Filters and date bounds are forwarded in the same order as the paged defect search.
            mes = ReportManagerBLL.DefectDetailsReportExcelSearch(wocode, partcode, partname, partspec, stepname, defectcode, defectname, reportname, startDate, endDate);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 工序不良统计表
        /// </summary>
        /// <returns></returns>
        [Route("QuaneryDefectReportSearch")]
        [HttpGet]
        public HttpResponseMessage QuaneryDefectReportSearch()
        {
            // Takes no query parameters at all; any filtering or grouping for the step defect
            // statistics happens inside ReportManagerBLL.
            mes = ReportManagerBLL.QuaneryDefectReportSearch();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 维修明细报表查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="style"></param>
        /// <param name="defectname"></param>
        /// <param name="repairname"></param>
        /// <param name="repairdate"></param>
        /// <returns></returns>
        [Route("MaintenanceDetailsReportSearch")]
        [HttpGet]
        public HttpResponseMessage MaintenanceDetailsReportSearch(int page, int rows, string prop, string order, string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string style = null, string defectname = null, string repairname = null, string repairdate = null)
        {
            // repairdate is the maintenance report's "start~end" range, parsed into startDate and
            // endDate.
            string startDate = "";
            string endDate = "";
            // Null or empty leaves both bounds as empty strings, meaning no date restriction is
            // passed on.
            if (repairdate != "" && repairdate != null)
            {
                startDate = repairdate.Split('~')[0].ToString();
                endDate = repairdate.Split('~')[1].ToString();
            }
            // Same 1-based inclusive window, e.g. page 2 with rows 15 gives rows 16 through 30.
            int startNum = rows * (page - 1) + 1;
            int endNum = rows * page;
            // style, defectname and repairname are passed as plain string filters between stepname
            // and the dates.
            mes = ReportManagerBLL.MaintenanceDetailsReportSearch(wocode, partcode, partname, partspec, stepname, style, defectname, repairname, startDate,endDate,startNum,endNum,prop,order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 维修明细报表导出Excel
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="style"></param>
        /// <param name="defectname"></param>
        /// <param name="repairname"></param>
        /// <param name="repairdate"></param>
        /// <returns></returns>
        [Route("MaintenanceDetailsReportExcelSearch")]
        [HttpGet]
        public HttpResponseMessage MaintenanceDetailsReportExcelSearch(  string wocode = null, string partcode = null, string partname = null, string partspec = null, string stepname = null, string style = null, string defectname = null, string repairname = null, string repairdate = null)
        {
            // Parses repairdate the same way as the paged maintenance search.
            string startDate = "";
            string endDate = "";
            if (repairdate != "" && repairdate != null)
            {
                startDate = repairdate.Split('~')[0].ToString();
                endDate = repairdate.Split('~')[1].ToString();
            }
            // Sends the eight filters and both dates, with no row window or sort arguments.
            mes = ReportManagerBLL.MaintenanceDetailsReportExcelSearch(wocode, partcode, partname, partspec, stepname, style, defectname, repairname, startDate,endDate);
            return TJson.toJson(mes);
        }

    }
}
