/*
 * Sends Chanjet-style messages to api/Message/Receive, encrypted the way that endpoint expects,
 * and checks the reply to each message type, plus the echo of the OAuth code. Encrypt turns JSON
 * text into Base64 of AES in ECB mode with PKCS7 padding. Receive wraps a message type and its
 * body in the envelope before encrypting it.
 */
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>Chanjet messages (api/Message).</summary>
public class MessageTests
{
    private readonly Api api = new();

    private static string Encrypt(string text)
    {
        using var aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes("YOUR_AES_KEY_16B"); // Util/config.Key_encryptKey
        var bytes = Encoding.UTF8.GetBytes(text);
        // ECB takes no IV, so the same text always encrypts to the same Base64 string, and PKCS7
        // pads it to whole 16-byte blocks.
        return Convert.ToBase64String(aes.EncryptEcb(bytes, PaddingMode.PKCS7));
    }

    private async Task<string> Receive(string msgType, object bizContent)
    {
        var message = new JObject { ["id"] = "1", ["appKey"] = "k", ["msgType"] = msgType, ["time"] = "0", ["bizContent"] = JToken.FromObject(bizContent) };
        return (string)await api.Post("api/Message/Receive", new { encryptMsg = Encrypt(message.ToString()) });
    }

    [Fact]
    public async Task OAuthAnswersTheCode()
    {
        Assert.Equal("c-123", (string)await api.Get("api/Message/OAuth?code=c-123&state=s"));
    }

    [Fact]
    public async Task ReceiveDecryptsAndAnswersEachMessageType()
    {
        // Of these four types, only APP_TEST is answered with JSON; the other three answer a plain
        // string made of a prefix and the value sent.
        Assert.Equal("success", (string)JObject.Parse(await Receive("APP_TEST", new { message = "m" }))["result"]);
        Assert.Equal("AppTicket:T-9", await Receive("APP_TICKET", new { appTicket = "T-9" }));
        Assert.Equal("OrgTempAuthCode:A-7", await Receive("TEMP_AUTH_CODE", new { tempAuthCode = "A-7", state = "s" }));
        Assert.Equal("OrderNo:PO-5", await Receive("PAY_ORDER_SUCCESS", new { orderNo = "PO-5", orgId = "g" }));
    }
}
