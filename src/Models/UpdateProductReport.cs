using System.Web;

namespace VueWebApi.Models
{
    /// <summary>
    /// Report update payload. Every field is a string, quantities and money included, so each one
    /// must be parsed before arithmetic.
    /// </summary>
    public class UpdateProductReport
    {
        /// <summary>
        /// 工序ID
        /// </summary>
        public string id
        {
            get;
            set;
        }
        /// <summary>
        /// 派工任务ID
        /// </summary>
        public string sbid
        {
            get;
            set;
        }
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
        /// 派工数量
        /// </summary>
        public string task_qty
        {
            get;
            set;
        }
        /// <summary>
        /// 车间
        /// </summary>
        public string wkshp_code
        {
            get;
            set;
        }
        /// <summary>
        /// 设备
        /// </summary>
        public string eqp_code
        {
            get;
            set;
        }
        /// <summary>
        /// 工艺
        /// </summary>
        public string route_code
        {
            get;
            set;
        }
        /// <summary>
        /// 工序
        /// </summary>
        public string step_seq
        {
            get;
            set;
        }
        /// <summary>
        /// 工站
        /// </summary>
        public string step_code
        {
            get;
            set;
        }
        /// <summary>
        /// flw_type
        /// </summary>
        public string flw_type
        {
            get;
            set;
        }
        /// <summary>
        /// 半开塞
        /// </summary>
        public string first_choke
        {
            get;
            set;
        }
        /// <summary>
        /// 半完塞
        /// </summary>
        public string last_choke
        {
            get;
            set;
        }
        /// <summary>
        /// 单价
        /// </summary>
        public string unprice
        {
            get;
            set;
        }
        /// <summary>
        /// 用户
        /// </summary>
        public string usercode
        {
            get;
            set;
        }
        /// <summary>
        /// 报工日期
        /// </summary>
        public string report_date
        {
            get;
            set;
        }
        /// <summary>
        /// 报工数量
        /// </summary>
        public string report_qty
        {
            get;
            set;
        }
        /// <summary>
        /// 报工数量【上一站】
        /// </summary>
        public string report_dvalue
        {
            // Each *_dvalue field holds the previous station's figure for its pair: report_qty,
            // ng_qty, bad_qty and bad_money.
            get;
            set;
        }
        /// <summary>
        /// 可疑品
        /// </summary>
        public string ng_qty
        {
            get;
            set;
        }
        /// <summary>
        /// 可疑品【上一站】
        /// </summary>
        public string ng_dvalue
        {
            get;
            set;
        }
        /// <summary>
        /// 不良数量
        /// </summary>
        public string bad_qty
        {
            get;
            set;
        }
        /// <summary>
        /// 不良数量【上一站】
        /// </summary>
        public string bad_dvalue
        {
            get;
            set;
        }
        /// <summary>
        /// 不良金额
        /// </summary>
        public string bad_money
        {
            // Money is text, so parsing must fix the decimal separator; "12.50" read with a
            // comma-decimal culture gives a different value.
            get;
            set;
        }
        /// <summary>
        /// 不良金额【上一站】
        /// </summary>
        public string badmoney_dvalue
        {
            get;
            set;
        }
    }
}
