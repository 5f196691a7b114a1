using System.Web;

namespace VueWebApi.Models
{
    /// <summary>
    /// Start and report view of one work order at one station. The last three quantities are
    /// derived from other counts.
    /// </summary>
    public class ScanStartReportData
    {
        /// <summary>
        /// 工单
        /// </summary>
        public string wo_code
        {
            get;
            set;
        }
        /// <summary>
        /// 料号
        /// </summary>
        public string partnumber
        {
            get;
            set;
        }
        /// <summary>
        /// 料明
        /// </summary>
        public string partname
        {
            get;
            set;
        }
        /// <summary>
        /// 料规格
        /// </summary>
        public string partspec
        {
            get;
            set;
        }
        /// <summary>
        /// 工序
        /// </summary>
        public string seq
        {
            get;
            set;
        }
        /// <summary>
        /// 工站
        /// </summary>
        public string stepcode
        {
            get;
            set;
        }
        /// <summary>
        /// 站名
        /// </summary>
        public string stepname
        {
            get;
            set;
        }
        /// <summary>
        /// 下站
        /// </summary>
        public string nextstepcode
        {
            get;
            set;
        }
        /// <summary>
        /// 下站名
        /// </summary>
        public string nextstepname
        {
            get;
            set;
        }
        /// <summary>
        /// 站描述
        /// </summary>
        public string stepdesc
        {
            get;
            set;
        }
        /// <summary>
        /// 工单数
        /// </summary>
        public decimal planqty
        {
            // Quantities are decimal, so fractional amounts stay exact.
            get;
            set;
        }
        /// <summary>
        /// 实开数
        /// </summary>
        public decimal startqty
        {
            get;
            set;
        }
        /// <summary>
        /// 本站实开-本站已报起投
        /// </summary>
        public decimal noreportqty
        {
            // Example: 100 started at this station with 30 already reported as started gives 70.
            get;
            set;
        }
        /// <summary>
        /// 本站报工数 - 在本站完工数量
        /// </summary>
        public decimal reportqty
        {
            get;
            set;
        }
        /// <summary>
        /// 上道工序报工数 - 本站报工数 - 下道工序实开数
        /// </summary>
        public decimal noputqty
        {
            // Example: previous step reported 100, this station reported 60 and the next step
            // started 20, which gives 100 - 60 - 20 = 20.
            get;
            set;
        }
    }
}
