/*
 * Groups a CapCode, CapName and CapStus string triple with a list of entries.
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
    /// list is typed List&lt;object&gt;, so its elements can be of any type and their shape is
    /// decided by whatever fills it and by the serializer; it stays null until assigned.
    /// </summary>
    public class CapacityPlanSect
    {
        /// <summary>
        /// CapCode
        /// </summary>
        public string CapCode
        {
            get;
            set;
        }

        /// <summary>
        /// CapName
        /// </summary>
        public string CapName
        {
            get;
            set;
        }
        /// <summary>
        /// CapStus
        /// </summary>
        public string CapStus
        {
            get;
            set;
        }
        /// <summary>
        /// list
        /// </summary>
        public List<object> list
        {
            get;
            set;
        }
    }
}
