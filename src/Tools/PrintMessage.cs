/*
 * Wraps a ToMessage object as a JSON HTTP response for Web API actions. ResponseMess serializes
 * only its argument, never the code, Message or data properties of this instance.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Text;

namespace VueWebApi.Tools
{
    public class PrintMessage
    {
        public string code { get; set; }
        public string Message { get; set; }
        public System.Data.DataTable data { get; set; }
        /// <param name="mes"></param>
        /// <returns></returns>
        public HttpResponseMessage ResponseMess(ToMessage mes)
        {
            HttpResponseMessage respMess = new HttpResponseMessage();
            respMess.StatusCode = HttpStatusCode.OK;
            // Always returns status 200 with UTF-8 text, so callers must read any error from the
            // serialized body.
            respMess.Content = new StringContent(JsonConvert.SerializeObject(mes), Encoding.UTF8);

            return respMess;

        }
    }
}
