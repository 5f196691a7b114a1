/*
 * Holds one component line with seq, smaterirl_code, three quantity fields and pn_type, all as
 * strings.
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
    /// base_quantity, loss_quantity and total_quantity are independent strings: the class neither
    /// computes total_quantity nor checks it against the other two, so any arithmetic happens in
    /// the caller after parsing.
    /// </summary>
    public class BomSub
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
        /// smaterirl_code
        /// </summary>
        public string smaterirl_code
        {
            get;
            set;
        }
        /// <summary>
        /// base_quantity
        /// </summary>
        public string base_quantity
        {
            get;
            set;
        }
        /// <summary>
        /// loss_quantity
        /// </summary>
        public string loss_quantity
        {
            get;
            set;
        }
        /// <summary>
        /// total_quantity
        /// </summary>
        public string total_quantity
        {
            get;
            set;
        }
        /// <summary>
        /// pn_type
        /// </summary>
        public string pn_type
        {
            get;
            set;
        }
    }
}
