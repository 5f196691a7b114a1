/*
 * Defines a self-referencing tree node with id, code, name and flag strings.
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
    /// children holds more TreeDG nodes, so the depth has no fixed limit; any walk over it must
    /// stop at a null or empty list, and the list stays null until set.
    /// </summary>
    public class TreeDG
    {
        /// <summary>
        /// id
        /// </summary>
        public string id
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
        /// flag
        /// </summary>
        public string flag
        {
            get;
            set;
        }

        /// <summary>  
        /// 嵌套子类
        /// </summary>  
        public List<TreeDG> children
        {
            get;
            set;
        }
    }
}
