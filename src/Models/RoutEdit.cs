/*
 * Carries the editable header of a record, code, name, enable flag and description, plus a
 * DataTable of detail rows in Data.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VueWebApi.Models
{
    /// <summary>
    /// enable is a string rather than a bool, so its permitted values come from the caller; the
    /// columns of Data are not fixed here.
    /// </summary>
    public class RoutEdit
    {
        public string code
        {
            get;
            set;
        }
        public string name
        {
            get;
            set;
        }
        /// <summary>
        /// 生效否
        /// </summary>
        public string enable
        {
            get;
            set;
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string description
        {
            get;
            set;
        }

        /// <summary>
        /// Data
        /// </summary>
        public DataTable Data
        {
            get;
            set;
        }
    }
}
