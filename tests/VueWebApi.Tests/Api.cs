using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>HTTP client for the started program (VUEWEBAPI_URL, default http://127.0.0.1:8080).</summary>
public class Api
{
    public static readonly string BaseUrl =
        Environment.GetEnvironmentVariable("VUEWEBAPI_URL") ?? "http://127.0.0.1:8080";

    public readonly HttpClient Http = new(new HttpClientHandler { UseCookies = true })
    {
        BaseAddress = new Uri(BaseUrl),
        Timeout = TimeSpan.FromMinutes(3)
    };

    /// <summary>The token header that [ChannelActionFilter] routes check.</summary>
    public string Token
    {
        set
        {
            Http.DefaultRequestHeaders.Remove("token");
            if (value != null) Http.DefaultRequestHeaders.Add("token", value);
        }
    }

    public static string Query(params (string, object)[] args) =>
        string.Join("&", args.Select(a => a.Item1 + "=" + Uri.EscapeDataString(a.Item2?.ToString() ?? "")));

    public async Task<string> Text(HttpResponseMessage response)
    {
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    public async Task<JToken> Get(string path) => JToken.Parse(await Text(await Http.GetAsync(path)));

    public async Task<JToken> Post(string path, object body = null)
    {
        var content = new StringContent(body == null ? "" : body is string s ? s : JToken.FromObject(body).ToString(),
            Encoding.UTF8, "application/json");
        return JToken.Parse(await Text(await Http.PostAsync(path, content)));
    }

    public async Task<JToken> PostFile(string path, string field, string fileName, byte[] bytes, params (string, string)[] fields)
    {
        var form = new MultipartFormDataContent();
        foreach (var (k, v) in fields) form.Add(new StringContent(v), k);
        var file = new ByteArrayContent(bytes);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        form.Add(file, field, fileName);
        return JToken.Parse(await Text(await Http.PostAsync(path, form)));
    }
}
