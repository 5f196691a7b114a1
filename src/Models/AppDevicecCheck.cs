/*
 * Models a two-level check record: an AppDevicecCheck header with code, name, standcode and a
 * result holds a children list of AppDevicecCheckCn rows, each with seq, itemcode, cycle, value
 * and its own result.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

namespace VueWebApi.Models
{
    /// <summary>
    /// The header result is a separate string from the per-row results, and nothing in the class
    /// derives one from the other; children stays null unless a caller or binder sets it.
    /// </summary>
    public class AppDevicecCheck
    {
        /// <summary>
        /// code
        /// </summary>
        public string code
        {
            get;
            set;
        }
        /// <summary>
        /// name
        /// </summary>
        public string name
        {
            get;
            set;
        }
        /// <summary>
        /// standcode
        /// </summary>
        public string standcode
        {
            get;
            set;
        }
        /// <summary>
        /// result
        /// </summary>
        public string result
        {
            get;
            set;
        }
        /// <summary>  
        /// 嵌套子类
        /// </summary>  
        public List<AppDevicecCheckCn> children
        {
            get;
            set;
        }
    }

    /// <summary>
    /// All five row members, including seq and value, are strings, so ordering by seq or comparing
    /// value is left to the code that consumes them.
    /// </summary>
    public class AppDevicecCheckCn
    {
        /// <summary>
        /// seq
        /// </summary>
        public string seq
        {
            get;
            set;
        }
        /// <summary>
        /// itemcode
        /// </summary>
        public string itemcode
        {
            get;
            set;
        }
        /// <summary>
        /// cycle
        /// </summary>
        public string cycle
        {
            get;
            set;
        }
        /// <summary>
        /// value
        /// </summary>
        public string value
        {
            get;
            set;
        }
        /// <summary>
        /// result
        /// </summary>
        public string result
        {
            get;
            set;
        }
    }
}
