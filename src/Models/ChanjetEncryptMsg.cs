/*
 * DTO that Web API binds from the JSON request body of Receive.
 */
namespace VueWebApi.Models
{
    public class ChanjetEncryptMsg
    {
        /// <summary>
        /// Base64 AES ciphertext of the whole message envelope.
        /// </summary>
        public string encryptMsg { get; set; }

        public string GetEncryptMsg()
        {
            return encryptMsg;
        }
    }
}
