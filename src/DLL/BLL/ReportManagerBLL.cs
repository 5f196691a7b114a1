/*
 * Forwards report queries unchanged to ReportManagerDAL and returns its ToMessage as is, with no
 * checks or conversion of its own. The reports come in pairs. One is a paged search that also
 * passes startNum, endNum and a sort column and direction (prop, order). The other is an Excel
 * variant that takes the same filters without any paging or sort arguments. Filter values and date
 * bounds are plain strings, so any parsing of them, and any handling of empty values, is left to
 * the DAL.
 */
using VueWebApi.DLL.DAL;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    public class ReportManagerBLL
    {
        /// <summary>
        /// Outsourcing report page. startNum and endNum give the row range, and prop with order
        /// give the sorting; all are passed through untouched.
        /// </summary>
        public static ToMessage OutSourceReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string suppername, string type, string receivopendate, string receivclosedate, int startNum, int endNum, string prop, string order)
        {
            return ReportManagerDAL.OutSourceReportSearch(wocode, partcode, partname, partspec, stepname, suppername, type, receivopendate, receivclosedate, startNum, endNum, prop, order);
        }

        /// <summary>
        /// Takes the same filter list as OutSourceReportSearch, without the range and sort
        /// arguments.
        /// </summary>
        public static ToMessage OutSourceReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string suppername, string type, string receivopendate, string receivclosedate)
        {
            return ReportManagerDAL.OutSourceReportExcelSearch(wocode, partcode, partname, partspec, stepname, suppername, type, receivopendate, receivclosedate);
        }

        /// <summary>
        /// Group salary search filters on group code, user name and an operation date range,
        /// alongside the work order and part fields shared by every report here.
        /// </summary>
        public static ToMessage GroupSalaryReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string groupcode, string username, string operopendate, string operclosedate, int startNum, int endNum, string prop, string order)
        {
            return ReportManagerDAL.GroupSalaryReportSearch(wocode, partcode, partname, partspec, stepname, groupcode, username, operopendate, operclosedate, startNum, endNum, prop, order);
        }

        /// <summary>
        /// Takes a single id and no filters or paging; the DAL call alone decides what it returns
        /// for that id.
        /// </summary>
        public static ToMessage GroupSalaryReportSearchUser(string id)
        {
            return ReportManagerDAL.GroupSalaryReportSearchUser(id);
        }

        public static ToMessage GroupSalaryReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string groupcode, string username, string operopendate, string operclosedate)
        {
            return ReportManagerDAL.GroupSalaryReportExcelSearch(wocode, partcode, partname, partspec, stepname, groupcode, username, operopendate, operclosedate);
        }

        /// <summary>
        /// People salary search uses reportname and a report date range where the group salary
        /// search uses username and operation dates.
        /// </summary>
        public static ToMessage PeopleSalaryReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string groupcode, string reportname, string reportopendate, string reportclosedate, int startNum, int endNum, string prop, string order)
        {
            return ReportManagerDAL.PeopleSalaryReportSearch(wocode, partcode, partname, partspec, stepname, groupcode, reportname, reportopendate, reportclosedate, startNum, endNum, prop, order);
        }
            
        /// <summary>
        /// Excel counterpart of PeopleSalaryReportSearch, with identical filters and no range or
        /// sort arguments.
        /// </summary>
        public static ToMessage PeopleSalaryReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string groupcode, string reportname, string reportopendate, string reportclosedate)
        {
            return ReportManagerDAL.PeopleSalaryReportExcelSearch(wocode, partcode, partname, partspec, stepname, groupcode, reportname, reportopendate, reportclosedate);
        }

        /// <summary>
        /// Defect detail search takes the people salary filters except groupcode, and adds defect
        /// code and defect name filters.
        /// </summary>
        public static ToMessage DefectDetailsReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string defectcode, string defectname, string reportname, string reportopendate, string reportclosedate, int startNum, int endNum, string prop, string order)
        {
            return ReportManagerDAL.DefectDetailsReportSearch(wocode, partcode, partname, partspec, stepname, defectcode, defectname, reportname, reportopendate, reportclosedate, startNum, endNum, prop, order);
        }

        public static ToMessage DefectDetailsReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string defectcode, string defectname, string reportname, string reportopendate, string reportclosedate)
        {
            return ReportManagerDAL.DefectDetailsReportExcelSearch(wocode, partcode, partname, partspec, stepname, defectcode, defectname, reportname, reportopendate, reportclosedate);
        }

        /// <summary>
        /// The only call in this class with no parameters at all.
        /// </summary>
        public static ToMessage QuaneryDefectReportSearch()
        {
            return ReportManagerDAL.QuaneryDefectReportSearch();
        }

        /// <summary>
        /// Maintenance detail search filters by style, defect name, repairname and a repair date
        /// range.
        /// </summary>
        public static ToMessage MaintenanceDetailsReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string style, string defectname, string repairname, string repairopendate, string repairclosedate, int startNum, int endNum, string prop, string order)
        {
            return ReportManagerDAL.MaintenanceDetailsReportSearch(wocode, partcode, partname, partspec, stepname, style, defectname, repairname, repairopendate, repairclosedate, startNum, endNum, prop, order);
        }

        /// <summary>
        /// Excel counterpart of MaintenanceDetailsReportSearch, without the range and sort
        /// arguments.
        /// </summary>
        public static ToMessage MaintenanceDetailsReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string style, string defectname, string repairname, string repairopendate, string repairclosedate)
        {
            return ReportManagerDAL.MaintenanceDetailsReportExcelSearch(wocode, partcode, partname, partspec, stepname, style, defectname, repairname, repairopendate, repairclosedate);
        }
    }
}
