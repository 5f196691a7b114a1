using System.Data;
using System.Data.SqlClient;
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

    /// <summary>
    /// A client logged in as the first administrator (admin / 123456), with its token and the cookie
    /// "admin" (the operator's user code) that the front end sends and the routes read.
    /// </summary>
    public static async Task<Api> Admin()
    {
        var api = new Api { Token = await adminToken.Value };
        api.Http.DefaultRequestHeaders.Add("Cookie", "admin=admin");
        return api;
    }

    // one login for the whole run: LoginDAL keeps its query parameters in static fields, so
    // logins at the same moment can spoil each other
    private static readonly Lazy<Task<string>> adminToken = new(async () =>
    {
        var login = await new Api().Get("api/Login/LoginSave?username=admin&password=123456&usertype=PC");
        Assert.Contains((string)login["code"], new[] { "200", "302" }); // 302: already logged in elsewhere
        return (string)login["data"]["rediskey"];
    });

    /// <summary>A user made through api/BasicSetting/AddUpdateUser; returns (usercode, id).</summary>
    public static async Task<(string code, int id)> NewUser(string name, string password)
    {
        var code = Unique("u");
        var added = await (await Admin()).Post("api/BasicSetting/AddUpdateUser", new
        {
            id = "", UserCode = code, UserName = name ?? "用户" + code, Password = password, Enable = "Y", StuOrg = "",
            groupcode = "", wagetype = "", Mobile = "", Email = "", Operator = "admin", OperType = "Add"
        });
        Assert.Equal("200", (string)added["code"]);
        var user = await new Api().Get("api/Login/LoginAppSave?" + Query(("username", code), ("password", password), ("usertype", "APP")));
        return (code, (int)user["data"]["userid"]);
    }

    /// <summary>A name no other test run uses.</summary>
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    /// <summary>The database, through the SQL Server stand-in (VUEWEBAPI_SQL), for data no route writes.</summary>
    public static DataTable Sql(string sql, object args = null)
    {
        using var conn = new SqlConnection(Environment.GetEnvironmentVariable("VUEWEBAPI_SQL")
            ?? "Data Source=127.0.0.1,1433;Initial Catalog=vuewebapi;User ID=sa;Password=sa;Encrypt=False");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        if (args != null)
            foreach (var p in args.GetType().GetProperties())
                cmd.Parameters.AddWithValue("@" + p.Name, p.GetValue(args) ?? DBNull.Value);
        var table = new DataTable();
        using (var reader = cmd.ExecuteReader()) table.Load(reader);
        return table;
    }
}
