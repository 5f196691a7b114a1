/*
 * Couples code, name and flag strings with a DataTable in Data; the table's columns are not
 * defined by this class, so readers must know the layout the producer used, and Data is null
 * unless assigned.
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
    public class MaterialRout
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
        /// flag
        /// </summary>
        public string flag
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
