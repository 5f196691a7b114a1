/*
 * Holds a user's session data: guid, numeric userid, usercode, username, password, usertype and
 * the rediskey token value.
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
    /// userid is the only non-string member, so it reads 0 rather than null when not supplied;
    /// password keeps whatever string the caller sets, with no change made here.
    /// </summary>
    public class User
    {
        /// <summary>
        /// 设置guid
        /// </summary>
        public string guid
        {
            get;
            set;
        }
        /// <summary>
        /// 设置用户id
        /// </summary>
        public int userid
        {
            get;
            set;
        }
        /// <summary>
        /// 设置用户编号
        /// </summary>
        public string usercode
        {
            get;
            set;
        }
        /// <summary>
        ///设置用户名
        /// </summary>
        public string username
        {
            get;
            set;
        }
        /// <summary>
        ///设置密码
        /// </summary>
        public string password
        {
            get;
            set;
        }
        /// <summary>
        ///设置用户类型 入口
        /// </summary>
        public string usertype
        {
            get;
            set;
        }
        /// <summary>
        /// token值
        /// </summary>
        public string rediskey
        {
            get;
            set;
        }

    }
}
