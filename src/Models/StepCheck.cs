/*
 * Describes one check row with seq, code, name, descr and checkresult strings.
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
    /// seq is a string, so sorting it as stored compares text, putting "10" before "9" unless the
    /// caller parses it; checkresult is likewise free text.
    /// </summary>
    public class StepCheck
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
        /// descr
        /// </summary>
        public string descr
        {
            get;
            set;
        }
        /// <summary>
        /// checkresult
        /// </summary>
        public string checkresult
        {
            get;
            set;
        }
    }
}
