/*
 * Handles web and app login for users checked by LoginBLL. LoginSave builds a User from the
 * matching row and records one web login per user type and user id in Redis, under the key
 * Enterprise + LoginUserID + usertype + userid. If that key already holds the same usercode and
 * usertype, the login answers 302 so the client can call ForcedOffline, which deletes the key.
 * LoginAppSave only checks credentials and writes neither Redis nor the session. Replies that
 * carry the user pass it through WithoutPassword.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.ModelBinding;
using VueWebApi.DLL.BLL;
using VueWebApi.Models;
using VueWebApi.Tools;



namespace VueWebApi.Controllers
{
    #region 系统登录模块

    [RoutePrefix("api/Login")]
    [ControllerGroup("系统设置", "在线接口")]
    public class LoginController : ApiController
    {
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();

        /// <summary>
        /// Read once per app domain and prefixed to every login key, so entries made under
        /// different Enterprise settings do not collide.
        /// </summary>
        private static readonly string Enterprise = ConfigurationManager.AppSettings["Enterprise"];

        /// <summary>
        /// Copies the user through a JSON round trip and clears password on the copy only. The User
        /// stored in Redis and the session keeps its password, while the copy sent to the client
        /// has password null.
        /// </summary>
        private static User WithoutPassword(User user)
        {
            User copy = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(user));
            copy.password = null;
            return copy;
        }

        #region 接口方法
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        [Route("LoginSave")]
        [HttpGet]
        public HttpResponseMessage LoginSave(string username,string password,string usertype)
        {
            try
            {
                // Any returned row counts as a match, and only the first row's ID, USERCODE,
                // USERNAME and PASSWORD are used. A non-numeric ID makes Convert.ToInt32 throw,
                // which ends as a 300 reply.
                DataTable dt = LoginBLL.LoginSearch(username, password);

                if (dt.Rows.Count > 0)
                {
                    List<User> userlist = new List<User>();
                    User user = new User();
                    // guid joins the user name with a fresh Guid, so each successful login gets a
                    // different value.
                    user.guid = username + System.Guid.NewGuid().ToString();
                    user.userid = Convert.ToInt32(dt.Rows[0]["ID"].ToString());
                    user.usercode = dt.Rows[0]["USERCODE"].ToString();
                    user.username = dt.Rows[0]["USERNAME"].ToString();
                    user.password = dt.Rows[0]["PASSWORD"].ToString();
                    user.usertype = usertype;
                    // For example, Enterprise A, usertype PC and userid 7 give the key
                    // ALoginUserIDPC7.
                    user.rediskey = Enterprise + "LoginUserID" + user.usertype + user.userid.ToString();
                    userlist.Add(user);
                    // The session is cleared before the new User is stored, so nothing from an
                    // earlier login in this session survives.
                    HttpContext.Current.Session.Clear();

                    User UserNew = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(user));

                    // With no cached entry, the user is stored with redis.secondsTimeOut as its
                    // expiry and put in the session. LoginBas then builds the reply, and its code,
                    // Message and data are overwritten.
                    if (redis.Get<User>(Enterprise + "LoginUserID" + user.usertype + user.userid.ToString()) == null)
                    {
                        redis.Set(Enterprise + "LoginUserID" + user.usertype + user.userid.ToString(), user, redis.secondsTimeOut);
                        HttpContext.Current.Session["User"] = JsonConvert.SerializeObject(user);
                        mes = LoginBLL.LoginBas(user.usercode, user.usertype);
                        mes.code = "200";
                        mes.Message = "登录成功!";
                        mes.data = WithoutPassword(user);
                    }
                    else
                    {
                        User userForLogin = redis.Get<User>(Enterprise + "LoginUserID" + user.usertype + user.userid.ToString());
                        // The key already encodes usertype and userid, so this compares the cached
                        // usercode and usertype with the new ones. A match returns 302 without
                        // changing Redis or the session.
                        if ((userForLogin.usercode + userForLogin.usertype).Equals(UserNew.usercode + UserNew.usertype))
                        {
                            mes.data = WithoutPassword(user);
                            mes.code = "302";
                            mes.Message = "当前账号已登录,是否强制下线!";
                        }
                        else {
                            // A different usercode under the same key replaces the cached entry
                            // with UserNew, and the login then proceeds as in the first branch.
                            redis.Set(Enterprise + "LoginUserID" + user.usertype + UserNew.userid.ToString(), UserNew, redis.secondsTimeOut);
                            HttpContext.Current.Session["User"] = JsonConvert.SerializeObject(user);
                            mes = LoginBLL.LoginBas(user.usercode, user.usertype);
                            mes.data = WithoutPassword(user);
                            mes.code = "200";
                            mes.Message = "登录成功!";
                        }
                    }
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "账号或密码不正确!";
                }
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.Message = ex.Message;
            }
            return mes.ResponseMess(mes);
        }
        [Route("ForcedOffline")]
        [HttpPost]
        public HttpResponseMessage ForcedOffline(int userid,string usercode, string username, string usertype)
        {
            try
            {
                // Removing the key lets the next LoginSave for this usertype and userid take the
                // first branch again.
                redis.Remove(Enterprise + "LoginUserID" + usertype + userid.ToString());
                mes.code = "200";
                mes.count = 0;
                mes.Message = "强制下线成功!";
                mes.data = null;
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes.ResponseMess(mes);
        }
        /// <summary>
        /// 菜单栏赋值
        /// </summary>
        /// <returns></returns>
        [Route("LoginMenu")]
        [HttpGet]
        public HttpResponseMessage LoginMenu(string usertype,string usercode)
        {
            try
            {
                // LoginBLL.LoginMenu takes usercode first, the reverse of this action's parameter
                // order.
                mes = LoginBLL.LoginMenu(usercode, usertype);
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.Message = ex.Message;
            }
            return TJson.toJson(mes);
        }

        [ChannelActionFilter]

        [Route("UpdateUserPassword")]
        [HttpPost]
        public HttpResponseMessage UpdateUserPassword(string usercode,string username,string password,string newpassword)
        {
            mes = LoginBLL.UpdateUserPassword(usercode,username,password,newpassword);
            return mes.ResponseMess(mes);
        }

        [Route("LoginOut")]
        [HttpPost]
        [ChannelActionFilter]
        public HttpResponseMessage LoginOut(int userid, string usercode,string username,string usertype)
        {
            mes = LoginBLL.LoginOut(userid,usercode,username,usertype);
            return mes.ResponseMess(mes);
        }


        [Route("LoginAppSave")]
        [HttpGet]
        public HttpResponseMessage LoginAppSave(string username, string password, string usertype)
        {
            try
            {
                // Same credential check and User construction as LoginSave, but no rediskey, Redis
                // entry or session is written, so app logins never receive the 302
                // already-logged-in reply.
                DataTable dt = LoginBLL.LoginSearch(username, password);

                if (dt.Rows.Count > 0)
                {
                    List<User> userlist = new List<User>();
                    User user = new User();
                    user.guid = username + System.Guid.NewGuid().ToString();
                    user.userid = Convert.ToInt32(dt.Rows[0]["ID"].ToString());
                    user.usercode = dt.Rows[0]["USERCODE"].ToString();
                    user.username = dt.Rows[0]["USERNAME"].ToString();
                    user.password = dt.Rows[0]["PASSWORD"].ToString();
                    user.usertype = usertype;
                    userlist.Add(user);
                    

                    mes.code = "200";
                    mes.Message = "登录成功!";
                    mes.data = WithoutPassword(user);
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "账号或密码不正确!";
                }
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.Message = ex.Message;
            }
            return mes.ResponseMess(mes);
        }

        [Route("LoginAppOut")]
        [HttpPost]
        public HttpResponseMessage LoginAppOut(int userid, string usercode, string username, string usertype)
        {
            mes = LoginBLL.LoginAppOut(userid, usercode, username, usertype);
            return mes.ResponseMess(mes);
        }

        [Route("LoginAppAnDonMessage")]
        [HttpPost]
        public HttpResponseMessage LoginAppAnDonMessage(int userid, string usercode, string username, string usertype)
        {
            mes = LoginBLL.LoginAppAnDonMessage(userid, usercode, username, usertype);
            return TJson.toJson(mes);
        }

        #endregion
    }
    #endregion
}
