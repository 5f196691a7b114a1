/*
 * Bundles the text of a repair entry, faultdescr, isstoprepair, repaircontent and repairpart, with
 * a repairimage table.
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
    /// isstoprepair is a string, not a bool, so its accepted values are set by the caller;
    /// repairimage is an untyped DataTable whose columns are not fixed by this class and which is
    /// null unless set.
    /// </summary>
    public class DeviceRepair
    {
        /// <summary>
        /// faultdescr
        /// </summary>
        public string faultdescr
        {
            get;
            set;
        }
        /// <summary>
        /// isstoprepair
        /// </summary>
        public string isstoprepair
        {
            get;
            set;
        }
        /// <summary>
        /// repaircontent
        /// </summary>
        public string repaircontent
        {
            get;
            set;
        }
        /// <summary>
        /// repairpart
        /// </summary>
        public string repairpart
        {
            get;
            set;
        }

        /// <summary>
        /// repairimage
        /// </summary>
        public DataTable repairimage
        {
            get;
            set;
        }
    }
}
