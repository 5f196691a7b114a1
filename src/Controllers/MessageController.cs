/*
 * Receives the open platform's encrypted callback messages and exposes an OAuth redirect endpoint
 * that logs and echoes the authorization code. Receive decrypts the posted ciphertext with the AES
 * key from config, parses the plaintext into MessageBase, and switches on msgType. Each private
 * handler turns the loosely typed bizContent into its own content class and returns a short
 * string. Whatever a handler returns becomes the HTTP response.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using VueWebApi.Models;
using VueWebApi.Tools;
using VueWebApi.Util;

namespace VueWebApi.Controllers
{
    [ControllerGroup("T8授权管理", "在线接口")]
    [RoutePrefix("api/Message")]
    public partial class MessageController : ApiController
    {
        /// <summary>
        /// Bound from the query string on a GET redirect. The code is logged and returned as it
        /// arrived, without being exchanged for a token.
        /// </summary>
        [Route("OAuth")]
        [HttpGet]
        public string OAuth(string code, string state)
        {
            Console.WriteLine("Code:" + code);
            LogHelper.WriteLogData("code:" + code);
            return code;
        }

        [Route("Receive")]
        [HttpPost]
        public dynamic Receive([FromBody] ChanjetEncryptMsg encryptMsg)
        {
            string enMsg = encryptMsg.GetEncryptMsg();
            LogHelper.WriteLogData("解密前的消息enMsg:" + enMsg);
            Console.WriteLine("解密前的消息" + enMsg);
            // The ciphertext must be Base64 produced with the same key, ECB mode and PKCS7
            // padding; otherwise decryption throws. An empty encryptMsg yields null.
            var demsg = OpenapiHelper.AesDecrypt(enMsg, config.Key_encryptKey);
            LogHelper.WriteLogData2("解密后消息长度:" + (demsg == null ? 0 : demsg.Length));
            Console.WriteLine("解密后消息" + demsg);

            // Only the envelope fields are typed here; bizContent stays an untyped JSON object
            // until a handler converts it.
            var message = Newtonsoft.Json.JsonConvert.DeserializeObject<MessageBase>(demsg);
            dynamic controlMsg = null;
            try
            {
                // A msgType that matches no case leaves controlMsg null, so null is returned as
                // the response body.
                switch (message.msgType)
                {
                    case "APP_TEST":
                        LogHelper.WriteLogData("消息类型msgType:" + message.msgType);
                        controlMsg = DealTestMsg(message);
                        break;
                    case "APP_TICKET":
                        LogHelper.WriteLogData("消息类型msgType:" + message.msgType);
                        controlMsg = DealTicketMsg(message);
                        break;
                    case "TEMP_AUTH_CODE":
                        LogHelper.WriteLogData("消息类型msgType:" + message.msgType);
                        controlMsg = DealOrgTempAuthMsg(message);
                        break;
                    case "PAY_ORDER_SUCCESS":
                        LogHelper.WriteLogData("消息类型msgType:" + message.msgType);
                        controlMsg = DealOrderPayMsg(message);
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return controlMsg;
        }

        private dynamic DealOrgTempAuthMsg(MessageBase message)
        {
            LogHelper.WriteLogData("开始OrgTempAuthContent");
            // bizContent is turned back into JSON text with ToString and parsed again into the
            // typed class, so field names must match the payload keys.
            var orgTempAuthContent = Newtonsoft.Json.JsonConvert.DeserializeObject<OrgTempAuthContent>(message.bizContent.ToString());
            Console.WriteLine("OrgTempAuthCode:" + orgTempAuthContent.tempAuthCode);
            LogHelper.WriteLogData("结束OrgTempAuthContent");
            return "OrgTempAuthCode:" + orgTempAuthContent.tempAuthCode;
        }

        private dynamic DealTicketMsg(MessageBase message)
        {
            LogHelper.WriteLogData("开始AppTicket");
            // The appTicket value is only logged and echoed; nothing here stores it.
            var appTicketContent = Newtonsoft.Json.JsonConvert.DeserializeObject<AppTicketContent>(message.bizContent.ToString());
            Console.WriteLine("AppTicket:" + appTicketContent.appTicket);
            LogHelper.WriteLogData("结束AppTicket");
            return "AppTicket:" + appTicketContent.appTicket;
        }

        /// <summary>
        /// Answers the platform's test message with the text {"result":"success"}, which is already
        /// serialized JSON.
        /// </summary>
        private dynamic DealTestMsg(MessageBase message)
        {
            Dictionary<string, string> response = new Dictionary<string, string>
            {
                ["result"] = "success"
            };
            LogHelper.WriteLogData1(Newtonsoft.Json.JsonConvert.SerializeObject(response));
            return Newtonsoft.Json.JsonConvert.SerializeObject(response);
        }

        private dynamic DealOrderPayMsg(MessageBase message)
        {
            LogHelper.WriteLogData("开始OrderPay");
            // A payload without orderNo leaves the field null, and the result is just "OrderNo:".
            var orderPayContent = Newtonsoft.Json.JsonConvert.DeserializeObject<OrderPayContent>(message.bizContent.ToString());
            Console.WriteLine("OrderNo:" + orderPayContent.orderNo);
            LogHelper.WriteLogData("结束OrderPay");
            return "OrderNo:" + orderPayContent.orderNo;
        }
    }
}
