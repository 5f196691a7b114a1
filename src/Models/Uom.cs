/*
 * Describes one unit record with code, name, digdect and r_ule, all stored as strings.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VueWebApi.Models
{
    /// <summary>
    /// digdect and r_ule are kept as text with no parsing here, so any numeric use needs conversion
    /// by the caller; unset members stay null.
    /// </summary>
    public class Uom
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
        /// digdect
        /// </summary>
        public string digdect
        {
            get;
            set;
        }
        /// <summary>
        /// r_ule
        /// </summary>
        public string r_ule
        {
            get;
            set;
        }
    }
}
