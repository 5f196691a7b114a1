/*
 * Static online-user name list, shared across hub instances and locked by ChatHub.
 */
using Microsoft.AspNet.SignalR;
using System.Collections.Generic;
using System.Web;

namespace VueWebApi.Hubs
{
    //用于服务器记录用户登录状态
    public class UserInfo
    {
        public static IList<string> userList = new List<string>();//在线用户列表
    }
}
