/*
 * Forms a two-level tree of StandEqp nodes, each with code, name, type, flag and flag1 strings and
 * a children list of StandEqpCn leaves that carry the same five strings.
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
    /// Only the parent level has children, so the tree is exactly two levels deep; a node with no
    /// children keeps a null list unless the producer assigns an empty one.
    /// </summary>
    public class StandEqp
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
        /// type
        /// </summary>
        public string type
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
        /// flag1
        /// </summary>
        public string flag1
        {
            get;
            set;
        }

        /// <summary>  
        /// 嵌套子类
        /// </summary>  
        public List<StandEqpCn> children
        {
            get;
            set;
        }
    }

    /// <summary>
    /// StandEqpCn mirrors the parent's five members but has no children, and it shares no base type
    /// with StandEqp, so a leaf cannot be stored where a parent is expected.
    /// </summary>
    public class StandEqpCn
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
        /// type
        /// </summary>
        public string type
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
        /// flag1
        /// </summary>
        public string flag1
        {
            get;
            set;
        }
    }
}
