/*
 * Holds the database code behind login, logout, password change and the post-login menu. Each
 * method builds parameterized SQL and runs it through DBHelper or DapperHelper. Every method but
 * LoginSearch and UpdateUserPassword catches exceptions and turns them into a ToMessage, with code
 * "200" for success and "300" for failure or an exception message. LoginBas and LoginOut work
 * together on T_Bas_Login: one sets status 'Y' for a usercode and origin, the other sets 'N' and
 * an outdate. LoginOut also deletes a Redis entry keyed by enterprise, type and user id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using VueWebApi.Models;
using VueWebApi.Tools;
using Dapper;
using System.Configuration;

namespace VueWebApi.DLL.DAL
{
    public class LoginDAL
    {
        public static string strProcName = "";
        public static DataTable dt;
        public static bool res;
        public static List<SqlParameter> listStr = new List<SqlParameter>();
        public static SqlParameter[] parameters;
        /// <summary>
        /// Read once from the FileIP app setting when the class is first used. LoginMenu prefixes
        /// it to every menu item's imgurl, so a stored relative path becomes a full address.
        /// </summary>
        public static string fileip = ConfigurationManager.AppSettings["FileIP"];
        /// <summary>
        /// Read once from the Enterprise app setting. LoginOut puts it at the front of the Redis
        /// key it removes, so keys from different enterprises stay apart.
        /// </summary>
        static readonly string Enterprise = ConfigurationManager.AppSettings["Enterprise"];

        /// <summary>
        /// PC登陆
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        /// <returns></returns>
        public static DataTable LoginSearch(string username, string password)
        {
            // A row matches only when usercode and password both match and the user is not flagged
            // deleted. An empty table means the credentials failed.
            string strProcName = "select *  from [dbo].[TUser] where usercode=@username and password=@password and is_delete='0'";
            List<SqlParameter> listStr = new List<SqlParameter>();
            listStr.Add(new SqlParameter("@username", username));
            listStr.Add(new SqlParameter("@password", password));
            SqlParameter[] parameters = listStr.ToArray();
            // ToArray has already copied the parameter references into the array, so clearing the
            // list does not empty the array passed to GetTable.
            listStr.Clear();
            DataTable dt = DBHelper.GetTable(strProcName, parameters);
            return dt;
        }

        /// <summary>
        /// PC扫码成功 插入用户登录记录表
        /// </summary>
        /// <param name="usercode">工牌号</param>
        /// <param name="usertype">用户类型</param>
        public static ToMessage LoginBas(string usercode, string usertype)
        {
            ToMessage mes = new ToMessage();
            string strProcName = "";
            int res =0;
            // One DynamicParameters object is reused for both the lookup and the write. Adding a
            // name again replaces its earlier value, so repeating @usercode and @usertype below
            // does not duplicate them.
            DynamicParameters parameters = new DynamicParameters();
            try
            {
               
                //修改
                strProcName = @"select * from  T_Bas_Login  where usercode=@usercode and  origin=@usertype";
                parameters.Add("@usercode", usercode);
                parameters.Add("@usertype", usertype);
                // The count decides between update and insert. This keeps at most one row per
                // usercode and origin from this method. For example, the first login of a badge
                // with usertype "PC" counts 0 and inserts; later logins count 1 and update.
                res = DapperHelper.selectcount(strProcName, parameters);
                if (res > 0)
                {
                    // Resets status to 'Y' and refreshes indate on the row that LoginOut set to
                    // 'N'.
                    strProcName = @"update T_Bas_Login set indate=@indate,status='Y'  where usercode=@usercode and origin=@usertype";
                    parameters.Add("@usercode", usercode);
                    parameters.Add("@usertype", usertype);
                    // The time is stored as DateTime.Now.ToString(), so its text format follows
                    // the server's current culture.
                    parameters.Add("@indate", DateTime.Now.ToString());
                    res = DapperHelper.SQL(strProcName, parameters);
                    // A row count of 0 from the update or insert is reported as "300" even though
                    // no exception occurred.
                    if (res > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "记录成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "记录失败!";
                        mes.data = null;
                    }
                }
                else
                {
                    //添加
                    strProcName = @"insert into T_Bas_Login(usercode,status,indate,origin) 
                            values(@usercode,'Y',@indate,@usertype)";
                    parameters.Add("@usercode", usercode);
                    parameters.Add("@usertype", usertype);
                    parameters.Add("@indate", DateTime.Now.ToString());
                    res = DapperHelper.SQL(strProcName, parameters);
                    if (res > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "记录成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "记录失败!";
                        mes.data = null;
                    }
                }
        }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
            }

        /// <summary>
        /// PC扫码成功 右边功能树显示
        /// </summary>
        /// <param name="usercode">工牌号</param>
        /// <param name="usertype">用户类型</param>
        public static ToMessage LoginMenu(string usercode, string usertype)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {

                // Builds the top level from the parent_id of every right the user holds through a
                // user, role and right chain. The WHERE on E.usercode drops rows where the left
                // joins found no user, so only rights reached through the user's roles count.
                // Parents are then limited to the requested Type and ordered by right_seq.
                sql = @"select distinct rt.right_code as code,rt.right_name as name,rt.right_seq,rt.is_delete as flag,imgurl from TRight rt where rt.right_code in( 
							select A.parent_id  from TRight A
							left join TRoleRightRelation B on B.right_code=A.right_code
							left join TRole C on C.role_code=B.role_code
							left join TUserRoleRelation D on D.role_code=C.role_code
							left join TUser E on E.usercode=D.user_code
							where E.usercode=@usercode)  and rt.Type=@usertype order by rt.right_seq";
                parameters.Add("@usercode", usercode);
                parameters.Add("@usertype", usertype);
                var list1 = DapperHelper.select<TreeObejct>(sql, parameters);
                // The Select lambda changes each object in place and returns it, so the list keeps
                // the same items with prefixed image paths. A null imgurl becomes fileip alone.
                list1 = list1.Select(c => { c.imgurl = fileip + c.imgurl; return c; }).ToList();
                // This runs one child query per top-level node, so the number of database calls
                // grows with the number of parent menus.
                for (int i = 0; i < list1.Count; i++)
                {
                    // Children are rights of the same type that the user holds directly through a
                    // role, under the current parent. They are ordered by right_seq, with
                    // right_code breaking ties. DISTINCT collapses a right reached through several
                    // roles into one entry.
                    sql = @"select distinct mu.right_code as code,mu.right_name as name,mu.right_seq,mu.is_delete as flag,imgurl
							from TRight mu
                            inner join TRoleRightRelation rl on mu.right_code=rl.right_code
                            inner join TUserRoleRelation ro on rl.role_code=ro.role_code
                            where mu.type=@usertype and ro.user_code=@usercode and mu.parent_id=@paent_id 
							order by mu.right_seq, mu.right_code";
                    parameters.Add("@usercode", usercode);
                    parameters.Add("@usertype", usertype);
                    // Replaces @paent_id on each pass, so every child query is filtered by the
                    // current parent's code. A parent with no granted children gets an empty
                    // children list.
                    parameters.Add("@paent_id", list1[i].code);
                    var list2 = DapperHelper.select<TreeObejctCn>(sql, parameters);
                    list2 = list2.Select(c => { c.imgurl = fileip + c.imgurl; return c; }).ToList();
                    list1[i].children = list2;
                    
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                // count is not set on success, so it keeps whatever ToMessage starts with.
                mes.data = list1;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="usercode">工号</param>
        /// <param name="username">用户名</param>
        /// <param name="password">原始密码</param>
        /// <param name="newpassword">新密码</param>
        /// <returns></returns>
        public static ToMessage UpdateUserPassword(string usercode,string username,string password,string newpassword)
        {
            string sql = "";
            ToMessage mes = new ToMessage();
            List<object> sqllist = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            // Checks the old password against usercode and username together. Unlike LoginSearch,
            // this query does not filter on is_delete. This method has no try/catch, so database
            // exceptions reach the caller.
            sql = @"select *  from [dbo].[TUser] where usercode=@usercode and username=@username and password=@password";
            parameters.Add("@usercode", usercode);
            parameters.Add("@username", username);
            parameters.Add("@password", password);
            DataTable dt = DapperHelper.selectdata(sql, parameters);
            if (dt.Rows.Count>0)
            {
                // The WHERE clause repeats the old password, so the update touches only the row
                // that the check above just matched.
                sql = @"update [dbo].[TUser] set password=@newpassword where usercode=@usercode and username=@username and password=@password";
                // Each entry is an anonymous object with str holding the SQL and parm holding its
                // values. The update comes first and the log insert second, and both go to
                // DoTransaction in that order.
                sqllist.Add(new { str = sql, parm = new { usercode = usercode, username = username, password = password, newpassword = newpassword } });
                sql = @"insert into T_Bas_User_Operlog(usercode,oper_date,oper_type,description,origin) values(@usercode,@oper_date,@oper_type,@description,@origin)";
                // The log entry records the change with oper_type and origin fixed to "PC",
                // whatever client called.
                sqllist.Add(new { str = sql, parm = new { usercode = usercode, oper_date = DateTime.Now.ToString(), oper_type = "PC", description = username + "修改了密码", origin = "PC" } });
                // The boolean from DoTransaction alone picks the success or failure message. No
                // row count is checked here.
                bool _res = DapperHelper.DoTransaction(sqllist);
                if (_res)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "修改密码成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "修改密码失败!";
                    mes.data = null;
                }
            }
            else
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = "输入的密码不正确,请重新输入！";
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// PC登出
        /// </summary>
        /// <param name="usercode">工牌号</param>
        /// <param name="usertype">用户类型</param>
        public static ToMessage LoginOut(int userid,string usercode,string username,string usertype)
        {
            ToMessage mes = new ToMessage();
            string strProcName = "";
            int res = 0;
            DynamicParameters parameters = new DynamicParameters();
            RedisHelper redisHelper = new RedisHelper();
            try
            {
                //修改
                strProcName = @"update T_Bas_Login set outdate=@outdate,status='N'  where usercode=@usercode and origin=@usertype";
                parameters.Add("@usercode", usercode);
                parameters.Add("@outdate", DateTime.Now.ToString());
                parameters.Add("@usertype", usertype);
                res = DapperHelper.SQL(strProcName, parameters);
                if (res > 0)
                {
                    //删除redis的值
                    redisHelper.Remove(Enterprise + "LoginUserID" + usertype + userid.ToString(), 0);
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "登出成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "登出失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// APP登出
        /// </summary>
        /// <param name="usercode">工牌号</param>
        /// <param name="usertype">用户类型</param>
        public static ToMessage LoginAppOut(int userid, string usercode, string username, string usertype)
        {
            ToMessage mes = new ToMessage();
            string strProcName = "";
            int res = 0;
            DynamicParameters parameters = new DynamicParameters();
            RedisHelper redisHelper = new RedisHelper();
            try
            {
                //修改
                strProcName = @"update T_Bas_Login set outdate=@outdate,status='N'  where usercode=@usercode and origin=@usertype";
                parameters.Add("@usercode", usercode);
                parameters.Add("@outdate", DateTime.Now.ToString());
                parameters.Add("@usertype", usertype);
                res = DapperHelper.SQL(strProcName, parameters);
                // Success depends only on the update's row count. A usercode and origin pair never
                // recorded by LoginBas returns "300".
                if (res > 0)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "登出成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "登出失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// APP登录暗灯消息提示
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="usercode">用户编码-工牌号</param>
        /// <param name="username">用户名</param>
        /// <param name="usertype">类型</param>
        /// <returns></returns>
        public static ToMessage LoginAppAnDonMessage(int userid, string usercode, string username, string usertype)
        {
            ToMessage mes = new ToMessage();
            string strProcName = "";
            DynamicParameters parameters = new DynamicParameters();
            RedisHelper redisHelper = new RedisHelper();
            try
            {
                // Lists andon tasks still in START status that were pushed to the user as
                // responsible person. The inner joins require both a push record and its task. The
                // left joins only add the equipment, workshop and type names.
                strProcName = @"select B.eqp_code,E.name as eqp_name,B.wkshp_code,T.org_name as wkshp_name,
                        A.type as typecode,D.name as typename,B.start_user,B.start_date   
                        from TAnDnMessagePush A
                        inner join TAnDon_Task_Info B on A.m_id=B.id
                        left  join TEqpInfo E on B.eqp_code=E.code
                        left  join TOrganization T on B.wkshp_code=T.org_code 
                        left  join TAnDonType D on A.type=d.code
                        where A.resp_user=@username and B.status='START' and T.description='W'";
                // The responsible user is matched by username, not by usercode or userid. The
                // other parameters are accepted but not used in this query.
                parameters.Add("@username", username);
                DataTable dt = DapperHelper.selectdata(strProcName, parameters);
                mes.code = "200";
                mes.count = 0;
                mes.Message = "查询成功!";
                // The raw DataTable is returned as data, so an empty table still gives code "200"
                // with no rows. count stays 0 and does not reflect the number of rows.
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
    }
}
