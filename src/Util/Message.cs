/*
 * Json.NET targets for decrypted callback messages: an envelope plus one content type for each
 * bizContent shape. The public fields bind by name.
 */
using System;
using System.Web;

namespace VueWebApi.Util
{
    /// <summary>
    /// 接收消息基类
    /// </summary>
    public class MessageBase
    {
        /// <summary>
        /// Envelope fields; msgType selects the handler that parses bizContent.
        /// </summary>
        public string id;
        public string appKey;
        public string msgType;
        public string time;
        /// <summary>
        /// Declared as object, so Json.NET fills it with a JSON object that handlers re-parse.
        /// </summary>
        public Object bizContent;
    }

    public class AppTestContent
    {
        public string message;
    }

    public class AppTicketContent
    {
        public string appTicket;
    }

    public class OrgTempAuthContent
    {
        public string tempAuthCode;
        public string state;
    }

    public class OrderPayContent
    {
        public string orderNo;
        public string orgId;
    }
}
