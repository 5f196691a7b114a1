/*
 * Carries a fault report made of a faultsource string, a faultdescr string and a faultimage
 * DataTable whose columns are not fixed by this class and which stays null until set.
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
    public class DeviceReport
    {
        /// <summary>
        /// faultsource
        /// </summary>
        public string faultsource
        {
            get;
            set;
        }
        /// <summary>
        /// faultdescr
        /// </summary>
        public string faultdescr
        {
            get;
            set;
        }

        /// <summary>
        /// faultimage
        /// </summary>
        public DataTable faultimage
        {
            get;
            set;
        }
    }
}
