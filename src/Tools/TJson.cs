/*
 * Wraps an object in an HttpResponseMessage with application/json content in UTF-8. Strings and
 * chars are sent as they are, so a string holding JSON is not quoted again. Any other value is
 * serialized by Json.NET, indented, with dates written as yyyy-MM-dd HH:mm:ss.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Net.Http;
using System.Text;

namespace VueWebApi.Tools
{
    public class TJson
    {
        #region 
        public static HttpResponseMessage toJson(Object obj)
        {
            string str;
            // A null obj fails both tests and is serialized, giving the body text null.
            if (obj is string || obj is char)
            {
                str = obj.ToString();
            }
            else
            {
                var timeConvert = new Newtonsoft.Json.Converters.IsoDateTimeConverter();//创建Json格式对象
                timeConvert.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                str = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, timeConvert);
            }
            var result = new HttpResponseMessage { Content = new StringContent(str, Encoding.GetEncoding("UTF-8"), "application/json") };
            return result;
        }
        #endregion
    }
}
