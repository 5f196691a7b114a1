/*
 * Endpoint constants for the platform's open API: one server base URL, the relative paths to join
 * onto it, and the AES key used to decrypt callbacks.
 */
using System.Web;

namespace VueWebApi.Util
{
    public class config
    {
        /// <summary>
        /// As const fields, these values are copied into calling code at compile time.
        /// Key_encryptKey must meet the AES key-length rule in OpenapiHelper.
        /// </summary>
        public const string
            Url_Server = "https://openapi.chanjet.com",
            Key_encryptKey = "YOUR_AES_KEY_16B",
            Url_getTokenbyTempCode = "/auth/getToken",
            Url_getTokenbyPemCode = "/auth/token/getTokenByPermanentCode",
            Url_getAppAccessToken = "/auth/appAuth/getAppAccessToken",
            Url_getOrgPemAuthCode = "/auth/orgAuth/getPermanentAuthCode",
            Url_getOrgAccessToken = "/auth/orgAuth/getOrgAccessToken",
            Url_getAppTicket = "/auth/appTicket/resend";
    }
}
