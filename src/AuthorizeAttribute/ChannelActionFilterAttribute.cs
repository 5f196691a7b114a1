/*
 * Checks each Web API request before its action runs, and lets it through only if its token header
 * names a login record still present in Redis. Setting Response stops the action and returns a
 * code 300 message instead.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi
{
    /// <summary>
    /// 自定义身份验证:请求头token须为登录时存入Redis的键(User.rediskey),
    /// 登出或强制下线后该键被删除,请求被拒绝
    /// </summary>
    public class ChannelActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            string token = null;
            if (actionContext.Request.Headers.TryGetValues("token", out var values))
            {
                token = values.FirstOrDefault();
            }
            // Only the first token header value is checked, and every request does a Redis lookup
            // in database 0.
            if (string.IsNullOrEmpty(token) || new RedisHelper().Get<User>(token) == null)
            {
                ToMessage mes = new ToMessage();
                mes.code = "300";
                mes.Message = "身份验证失败,请重新登录!";
                actionContext.Response = mes.ResponseMess(mes);
            }
        }
    }
}

namespace VueWebApi.AuthorizeAttribute
{
}
