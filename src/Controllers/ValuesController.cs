/*
 * Test endpoints under api/loaddata: a GET returns user data from UserDataBLL wrapped in a
 * ToMessage, and a POST to the same route returns an empty default response.
 */
using System.Web.Http;
using Newtonsoft.Json.Linq;
using VueWebApi.DLL.BLL;
using VueWebApi.Tools;
using System.Data;
using VueWebApi.server;
using System.Net.Http;
using VueWebApi.AuthorizeAttribute;

namespace VueWebApi.Controllers
{
    [RoutePrefix("api/loaddata")]//指定控制器的自定义路由前缀
    [ControllerGroup("接口格式", "测试专用")]
    public class ValuesController : ApiController
    {
        private ToMessage mes = new ToMessage();

        /// <summary>
        /// Only this action carries the channel filter, and its result goes through
        /// ToMessage.ResponseMess rather than TJson.
        /// </summary>
        [ChannelActionFilter]//使用自定义身份验证
        [Route("UserData")]
        [HttpGet]
        public HttpResponseMessage UserData()
        {           
            DataTable table = UserDataBLL.UserData();
            mes.code = "200";           
            mes.Message = "查询数据成功!";
            mes.data = table;                     
            return mes.ResponseMess(mes);
        }


        /// <summary>
        /// Shares the UserData route with the GET above and is told apart by the HTTP method.
        /// </summary>
        [Route("UserData")]
        [HttpPost]
        public HttpResponseMessage AddUserData()
        {
            //new 默认处理方式
            HttpResponseMessage response = Request.CreateResponse();
            // 返回
            return response;
        }

        /// <summary>
        /// 保存接受数据
        /// </summary>
        public HttpResponseMessage UpdateUserData()
        {
            //new 默认处理方式
            HttpResponseMessage response = Request.CreateResponse();
            // 返回
            return response;
        }
    }
}
