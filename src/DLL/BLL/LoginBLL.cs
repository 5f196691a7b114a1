using System.Data;
using VueWebApi.DLL.DAL;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Facade for sign-in, menus, password change, logout and device-token storage, each forwarded
    /// to LoginDAL without checks of its own.
    /// </summary>
    public class LoginBLL
    {
        /// <summary>
        /// 登录通用方法
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static DataTable LoginSearch(string username,string password)
        {
            // This is the only member here that returns a raw DataTable rather than a ToMessage,
            // so callers must read the columns and rows themselves to decide whether sign-in
            // succeeded.
            return LoginDAL.LoginSearch(username, password);
        }

        /// <summary>
        /// 获取登录基础信息
        /// </summary>
        /// <param name="usercode"></param>
        /// <param name="usertype"></param>
        /// <returns></returns>
        public static ToMessage LoginBas(string usercode, string usertype)
        {
            // Base information and menus are keyed by both usercode and usertype, so the same code
            // under a different type can give a different result.
            return LoginDAL.LoginBas(usercode,usertype);
        }

        /// <summary>
        /// 获取登录菜单
        /// </summary>
        /// <param name="usercode"></param>
        /// <param name="usertype"></param>
        /// <returns></returns>
        public static ToMessage LoginMenu(string usercode, string usertype)
        {
            return LoginDAL.LoginMenu(usercode, usertype);
        }

        /// <summary>
        /// 用户密码修改
        /// </summary>
        /// <param name="usercode"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="newpassword"></param>
        /// <returns></returns>
        public static ToMessage UpdateUserPassword(string usercode, string username, string password, string newpassword)
        {
            // Both the current and the new password are passed down; any check that the old one
            // matches happens in the data layer.
            return LoginDAL.UpdateUserPassword(usercode, username, password, newpassword);
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="usercode"></param>
        /// <param name="username"></param>
        /// <param name="usertype"></param>
        /// <returns></returns>
        public static ToMessage LoginOut(int userid,string usercode, string username, string usertype)
        {
            // Web and app logouts go to separate DAL methods; a change to session handling has to
            // be made in both.
            return LoginDAL.LoginOut( userid, usercode, username, usertype);
        }

        /// <summary>
        /// APP端退出登录
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="usercode"></param>
        /// <param name="username"></param>
        /// <param name="usertype"></param>
        /// <returns></returns>
        public static ToMessage LoginAppOut(int userid, string usercode, string username, string usertype)
        {
            return LoginDAL.LoginAppOut(userid, usercode, username, usertype);
        }

        /// <summary>
        /// 保存App端设备token
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="usercode"></param>
        /// <param name="username"></param>
        /// <param name="usertype"></param>
        /// <returns></returns>
        public static ToMessage LoginAppAnDonMessage(int userid, string usercode, string username, string usertype)
        {
            // The name refers to a device token, yet the parameters carry only user identity, so
            // no token value travels through this layer.
            return LoginDAL.LoginAppAnDonMessage(userid, usercode, username, usertype);
        }
    }
}
