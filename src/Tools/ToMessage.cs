/*
 * Common reply envelope made of a status code string, a count, a message and an arbitrary data
 * payload, with two ways to turn it into an HTTP response.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Text;

namespace VueWebApi.Tools
{
    public class ToMessage
    {
        public string code { get; set; }
        public int count { get; set; }
        public string Message { get; set; }
        public object data { get; set; }

        /// <summary>
        /// Serializes the argument rather than this instance, using default Json.NET settings.
        /// StringContent built this way is text/plain, and the status is 200 whatever code holds.
        /// </summary>
        public HttpResponseMessage ResponseMess(ToMessage mes)
        {
            HttpResponseMessage response = new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent(JsonConvert.SerializeObject(mes), Encoding.UTF8)
            };
            return response;
        }

        /// <summary>
        /// 以JSON返回本实例
        /// </summary>
        public HttpResponseMessage toJson()
        {
            // Unlike ResponseMess, this goes through TJson, so the body is indented, typed
            // application/json and uses the fixed date format.
            return TJson.toJson(this);
        }
    }
}
