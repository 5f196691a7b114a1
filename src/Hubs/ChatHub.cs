/*
 * Pushes SignalR text notifications to users by name. SendLogin and SendLogins bind the caller's
 * connection ID to one or more user names, then broadcast the whole online list to every client
 * through loginUser. The three send methods turn target names into those stored IDs and call
 * SendMessage on the matches. State lives in the static name-to-connection dictionary and the
 * shared online list, both touched only under _sync, so a name can be reached only after a login
 * call has registered it.
 */
using Microsoft.AspNet.SignalR;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using VueWebApi.Tools;
using VueWebApi.Models;

namespace VueWebApi.Hubs
{
    public class ChatHub : Hub
    {
        //双向推送
        public void SendByGroup(string name1, string name2, string cont)
        {
            // Passes sender, target and content to the log helper before the lookup, so the call
            // is logged even when the target has no connection.
            LogHelper.WriteLogData("登录人员:" + name1 + "发送人:" + name2 + "发送内容:" + cont);
            //单人推送:
            string connectionId;
            lock (_sync)
            {
                // Returns without sending when name2 has no registered connection; no error
                // reaches the caller.
                if (!_connections.TryGetValue(name2, out connectionId)) return;
            }
            Clients.Client(connectionId).SendMessage("来自用户:" + name1 + " 内容：" + cont + DateTime.Now.ToString("yyyy/MM/ddhh:mm:ss") + "的消息推送！");
        }

        public void SendByGroups(string name1, DataTable name2, string cont)
        {
            // Reads the string column "name" from every row; these values must match the names
            // used as keys at login.
            List<string> departmentIDs = name2.AsEnumerable().ToList().Select(x => x.Field<string>("name")).ToList();
            //筛选内容
            List<string> list;
            lock (_sync)
            {
                // Keeps only the connections of listed names that are registered; listed names
                // with no entry are dropped without notice.
                list = _connections
                     .Where(d => departmentIDs.Contains(d.Key))
                     .Select(x => x.Value).ToList();
            }
            //多人推送
            Clients.Clients(list).SendMessage("来自用户:" + name1 + " 内容：" + cont + DateTime.Now.ToString("yyyy/MM/ddhh:mm:ss") + "的消息推送！");
        }

        /// <summary>
        /// 推送list格式包含子类
        /// </summary>
        public void SendByGroupList(string username, string wkshpcode, string eqpcode, List<AnDnDate> json)
        {
            // Sends one separate message per group element, each only to that element's own
            // children.
            for (int i = 0; i < json.Count; i++)
            {
                string textMsg = wkshpcode + "对应设备" + eqpcode + json[i].name.ToString();
                // Recipients are matched by username, not usercode, because the connection
                // dictionary is keyed by name.
                List<string> departmentIDs = json[i].children.ToList().Select(x => x.username).ToList();
                //筛选内容
                List<string> name2;
                lock (_sync)
                {
                    name2 = _connections
                         .Where(d => departmentIDs.Contains(d.Key))
                         .Select(x => x.Value).ToList();
                }
                Clients.Clients(name2).SendMessage("来自用户:" + username + " 内容：" + textMsg + "时间" + DateTime.Now.ToString("yyyy/MM/ddhh:mm:ss") + "的消息通知！");
            }
        }

        /// <summary>
        /// SignalR builds a new hub instance per call, so this field only points at the static
        /// UserInfo.userList and every instance shares one list; change it only under _sync, like
        /// _connections.
        /// </summary>
        private IList<string> userList = UserInfo.userList;//在线用户列表 

        /// <summary>  
        /// 记录连接的用户和连接ID之间的对应关系  
        /// key 存储用户，value 存储连接ID
        /// </summary>  
        private static readonly Dictionary<string, string> _connections = new Dictionary<string, string>();

        /// <summary>
        /// One lock object for both shared collections, kept static so every hub instance locks the
        /// same object.
        /// </summary>
        private static readonly object _sync = new object();

        /// <summary>  
        /// 用户进入聊天页面时发送消息通知所有用户   
        /// </summary>  
        /// <param name="name"></param>  
        public void SendLogin(string name)
        {
            List<string> snapshot;
            lock (_sync)
            {
                //获得用户信息更新在线用户列表  
                if (!userList.Contains(name))
                {
                    // A new name goes into both the online list and the dictionary, keeping the
                    // two in step.
                    userList.Add(name);
                    _connections.Add(name, Context.ConnectionId);
                }
                else
                {
                    // A known name is rebound to the current connection, so the latest login wins;
                    // after a reconnect under the same name, later pushes go to the new ID and the
                    // old one gets none.
                    _connections[name] = Context.ConnectionId;
                }
                // Copies the list inside the lock so the broadcast below works on a stable
                // snapshot without holding the lock.
                snapshot = userList.ToList();
            }
            //让客户端方法loginUser,实现更新在线用户信息  
            Clients.All.loginUser(snapshot);
        }

        /// <summary>
        /// Registers every user in a comma-separated code list under this one connection; "U1,,U2"
        /// splits to U1 and U2 because empty entries are removed.
        /// </summary>
        public void SendLogins(string code)
        {
            //查询改用户所有连接
            string[] codearr = Array.ConvertAll<string, string>(code.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), s => s.ToString());
            string sqlall = @"select usercode as code,username as name
                            from TUser 
                            where  is_delete='0' and enable='Y' and usercode in @usercode";
            // Dapper expands the array into the IN list; only rows that are not deleted and are
            // enabled come back, so unknown or disabled codes register nothing.
            DataTable dtall = DapperHelper.selectlist(sqlall, new { usercode = codearr.ToArray() });
            List<string> snapshot;
            lock (_sync)
            {
                for (int i = 0; i < dtall.Rows.Count; i++)
                {
                    //获得用户信息更新在线用户列表  
                    if (!userList.Contains(dtall.Rows[i]["name"].ToString()))
                    {
                        userList.Add(dtall.Rows[i]["name"].ToString());
                        // The key is the looked-up user name, not the code, so several names can
                        // end up sharing one connection ID.
                        _connections.Add(dtall.Rows[i]["name"].ToString(), Context.ConnectionId);
                    }
                    else
                    {
                        _connections[dtall.Rows[i]["name"].ToString()] = Context.ConnectionId;
                    }
                }
                snapshot = userList.ToList();
            }
            //让客户端方法loginUser,实现更新在线用户信息  
            Clients.All.loginUser(snapshot);
        }
    }
}
