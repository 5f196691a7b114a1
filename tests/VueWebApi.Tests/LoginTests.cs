/*
 * Tests of PC and app login, logout, forced offline, password change, the login menu and the
 * token-guarded user list, each using a fresh user from Api.NewUser. A PC login's data.rediskey
 * becomes the token for later calls. T_Bas_Login's status per user and origin is read directly
 * with SQL: Y while logged in, N after logout. A second login while one is active is refused until
 * the user logs out or is forced offline.
 */
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>PC and app login (api/Login) and api/loaddata/UserData.</summary>
public class LoginTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with its own Api and no
    /// token.
    /// </summary>
    private readonly Api api = new();

    private static Task<(string code, int id)> NewUser(string password) => Api.NewUser(null, password);

    private Task<JToken> Login(string code, string password, string usertype = "PC") =>
        api.Get("api/Login/LoginSave?" + Api.Query(("username", code), ("password", password), ("usertype", usertype)));

    /// <summary>
    /// Rows[0] throws when the user has no login record for that origin.
    /// </summary>
    private static string LoginStatus(string code, string origin) =>
        (string)Api.Sql("select status from T_Bas_Login where usercode=@code and origin=@origin", new { code, origin }).Rows[0]["status"];

    [Fact]
    public async Task PcLoginKeepsTheLoginChangesThePasswordAndLogsOut()
    {
        var (code, id) = await NewUser("pw1");
        // Goes through the raw HttpClient so the response headers can be read.
        var response = await api.Http.GetAsync("api/Login/LoginSave?" + Api.Query(("username", code), ("password", "pw1"), ("usertype", "PC")));
        var login = JToken.Parse(await api.Text(response));
        Assert.Equal("200", (string)login["code"]);
        // The key is a fixed prefix, then the user type, then the numeric user id.
        Assert.Equal("VueWebApiLoginUserIDPC" + id, (string)login["data"]["rediskey"]);
        Assert.Null((string)login["data"]["password"]);
        Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith("ASP.NET_SessionId="));
        Assert.Equal("Y", LoginStatus(code, "PC"));

        // Later calls authenticate with that key.
        api.Token = (string)login["data"]["rediskey"];
        var change = await api.Post("api/Login/UpdateUserPassword?" + Api.Query(("usercode", code), ("username", "用户" + code), ("password", "pw1"), ("newpassword", "pw2")));
        Assert.Equal("200", (string)change["code"]);
        var logout = await api.Post("api/Login/LoginOut?" + Api.Query(("userid", id), ("usercode", code), ("username", "用户" + code), ("usertype", "PC")));
        Assert.Equal("200", (string)logout["code"]);
        Assert.Equal("N", LoginStatus(code, "PC"));
        // After logout, the new password is the one that works.
        Assert.Equal("200", (string)(await Login(code, "pw2"))["code"]);
    }

    [Fact]
    public async Task LoginRulesWrongPasswordSecondLoginOldPasswordAndLoggedOutToken()
    {
        var (code, id) = await NewUser("secret");
        Assert.Equal("300", (string)(await Login(code, "wrong"))["code"]);

        var first = await Login(code, "secret");
        Assert.Equal("200", (string)first["code"]);
        // A second login while the first is active answers "302".
        Assert.Equal("302", (string)(await Login(code, "secret"))["code"]);
        // Forcing the user offline ends the active login, so the next login succeeds.
        var offline = await api.Post("api/Login/ForcedOffline?" + Api.Query(("userid", id), ("usercode", code), ("username", "x"), ("usertype", "PC")));
        Assert.Equal("200", (string)offline["code"]);
        var again = await Login(code, "secret");
        Assert.Equal("200", (string)again["code"]);

        api.Token = (string)again["data"]["rediskey"];
        // A wrong old password is refused.
        var change = await api.Post("api/Login/UpdateUserPassword?" + Api.Query(("usercode", code), ("username", "用户" + code), ("password", "wrong"), ("newpassword", "new")));
        Assert.Equal("300", (string)change["code"]);
        // The result is ignored; after logout the same token is refused even with the correct old
        // password, so the password stays "secret".
        await api.Post("api/Login/LoginOut?" + Api.Query(("userid", id), ("usercode", code), ("username", "x"), ("usertype", "PC")));
        var refused = await api.Post("api/Login/UpdateUserPassword?" + Api.Query(("usercode", code), ("username", "用户" + code), ("password", "secret"), ("newpassword", "new")));
        Assert.Equal("300", (string)refused["code"]);
        Assert.Equal("200", (string)(await Login(code, "secret"))["code"]);
    }

    [Fact]
    public async Task LoginMenuIsTheTreeOfTheUsersRights()
    {
        var menu = (JArray)(await api.Get("api/Login/LoginMenu?usertype=PC&usercode=admin"))["data"];
        var basic = menu.Single(m => (string)m["name"] == "基础设置");
        Assert.Contains(basic["children"], c => (string)c["name"] == "组织架构");
        // Every top-level entry has children.
        Assert.True(menu.Count > 1 && menu.All(m => m["children"].Any()));
        Assert.Contains(((JArray)(await api.Get("api/Login/LoginMenu?usertype=APP&usercode=admin"))["data"]), m => (string)m["name"] == "设备");

        var (code, _) = await NewUser("pw");
        // A new user with no rights gets an empty menu.
        Assert.Empty((JArray)(await api.Get("api/Login/LoginMenu?usertype=PC&usercode=" + code))["data"]);
    }

    [Fact]
    public async Task AppLoginAndLogout()
    {
        var (code, id) = await NewUser("app");
        Assert.Equal("300", (string)(await api.Get("api/Login/LoginAppSave?" + Api.Query(("username", code), ("password", "bad"), ("usertype", "APP"))))["code"]);
        var login = await api.Get("api/Login/LoginAppSave?" + Api.Query(("username", code), ("password", "app"), ("usertype", "APP")));
        Assert.Equal("200", (string)login["code"]);
        Assert.Equal(id, (int)login["data"]["userid"]);
        Assert.Null((string)login["data"]["password"]);

        var args = Api.Query(("userid", id), ("usercode", code), ("username", "用户" + code), ("usertype", "APP"));
        Assert.Equal("300", (string)(await api.Post("api/Login/LoginAppOut?" + args))["code"]); // no login record yet
        // A login through LoginSave with usertype APP writes the record that LoginAppOut needs;
        // the successful LoginAppSave above did not.
        await Login(code, "app", "APP");
        Assert.Equal("200", (string)(await api.Post("api/Login/LoginAppOut?" + args))["code"]);
        Assert.Equal("N", LoginStatus(code, "APP"));

        var andon = await api.Post("api/Login/LoginAppAnDonMessage?" + args);
        Assert.Equal("200", (string)andon["code"]);
        // This user has no andon messages.
        Assert.Empty((JArray)andon["data"]);
    }

    [Fact]
    public async Task UserDataAnswersTheUsersOnlyWithTheLoginsToken()
    {
        var (code, _) = await NewUser("pw");
        // Without a token the user list is refused.
        Assert.Equal("300", (string)(await api.Get("api/loaddata/UserData"))["code"]);
        // A key in the right format for a user id with no login is still refused.
        api.Token = "VueWebApiLoginUserIDPC999999";
        Assert.Equal("300", (string)(await api.Get("api/loaddata/UserData"))["code"]);
        var admin = await Api.Admin();
        var users = (JArray)(await admin.Get("api/loaddata/UserData"))["data"];
        Assert.Contains(users, u => (string)u["usercode"] == "admin");
        Assert.Contains(users, u => (string)u["usercode"] == code);
    }
}
