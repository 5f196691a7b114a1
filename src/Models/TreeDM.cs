/*
 * Builds a fixed three-level tree: TreeDM at the top, TreeDMOne in the middle and TreeDMTwo as
 * leaves, each level carrying code, name, flag and is_delete strings.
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
    /// The top level holds TreeDMOne children; is_delete is a string at every level, so filtering
    /// out deleted nodes compares text and is left to the caller.
    /// </summary>
    public class TreeDM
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
        /// is_delete
        /// </summary>
        public string is_delete
        {
            get;
            set;
        }

        /// <summary>  
        /// 嵌套子类
        /// </summary>  
        public List<TreeDMOne> children
        {
            get;
            set;
        }

    }

    /// <summary>
    /// The middle level is the only one with both a parent and a children list of TreeDMTwo; a null
    /// list here means no leaves below this node.
    /// </summary>
    public class TreeDMOne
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
        /// is_delete
        /// </summary>
        public string is_delete
        {
            get;
            set;
        }

        /// <summary>  
        /// 嵌套子类
        /// </summary>  
        public List<TreeDMTwo> children
        {
            get;
            set;
        }
    }

    /// <summary>
    /// TreeDMTwo has no children member, which caps the tree at three levels; the three classes
    /// share no base type even though their four strings match.
    /// </summary>
    public class TreeDMTwo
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
        /// is_delete
        /// </summary>
        public string is_delete
        {
            get;
            set;
        }
    }
}
