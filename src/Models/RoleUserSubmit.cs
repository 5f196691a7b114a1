/*
 * Submits a role by Code and Name together with a list of checked string values in Data.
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
    /// Data may be null or empty when nothing is selected; the class itself puts no check on it.
    /// </summary>
    public class RoleUserSubmit
    {
        /// <summary>
        /// 角色
        /// </summary>
        public string Code
        {
            get;
            set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 复选
        /// </summary>
        public List<string> Data
        {
            get;
            set;
        }
    }
}
