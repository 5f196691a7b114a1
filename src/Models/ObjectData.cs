/*
 * Defines two plain string holders: ObjectData with just code and name, and ObjectDataCont, which
 * adds group and description.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VueWebApi.Models
{
    public class ObjectData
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
    }

    /// <summary>
    /// ObjectDataCont repeats code and name rather than inheriting from ObjectData, so the two
    /// types are not assignable to each other and an ObjectData cannot be passed where an
    /// ObjectDataCont is expected.
    /// </summary>
    public class ObjectDataCont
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
        /// group
        /// </summary>
        public string group
        {
            get;
            set;
        }
        /// <summary>
        /// description
        /// </summary>
        public string description
        {
            get;
            set;
        }
    }
}
