/*
 * Drives ChatHub over HTTP: signalr/connect opens a connection, signalr/send calls a hub method
 * with its arguments as a JSON array, and signalr/poll reads back what the hub pushed to that
 * connection. Clients log in under fresh names first; the tests then check that presence lists
 * reach every client and that direct, group and andon-call messages reach only the users named.
 */
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>Hubs/ChatHub through the SignalR stand-in's /signalr endpoint.</summary>
public class ChatHubTests
{
    /// <summary>
    /// One client serves all the connections of a test; the connections differ only by their id.
    /// </summary>
    private readonly Api api = new();

    private async Task<string> Connect() => (string)(await api.Post("signalr/connect"))["connectionId"];

    /// <summary>
    /// The arguments are serialized as a JSON array and sent as the body; the hub is always
    /// ChatHub.
    /// </summary>
    private Task<JToken> Call(string connectionId, string method, params object[] args) =>
        api.Post("signalr/send?" + Api.Query(("connectionId", connectionId), ("hub", "ChatHub"), ("method", method)), JArray.FromObject(args).ToString());

    /// <summary>What the hub sent this client so far (waits up to a second for the first message).</summary>
    private async Task<JArray> Received(string connectionId) =>
        (JArray)await api.Get("signalr/poll?" + Api.Query(("connectionId", connectionId), ("timeout", 1)));

    /// <summary>
    /// Picks out the messages for one client method and returns each one's first argument as text.
    /// </summary>
    private static IEnumerable<string> Texts(JArray messages, string method) =>
        messages.Where(m => (string)m["method"] == method).Select(m => m["args"][0].ToString());

    [Fact]
    public async Task PresenceTellsEveryClientWhoIsLoggedIn()
    {
        string a = await Connect(), b = await Connect();
        string nameA = Api.Unique("甲"), nameB = Api.Unique("乙");
        await Call(a, "SendLogin", nameA);
        await Call(b, "SendLogin", nameB);
        foreach (var id in new[] { a, b })
        {
            // The last loginUser list a client received holds both names, so presence goes to
            // every client, not just the one that logged in.
            var last = (JArray)(await Received(id)).Last(m => (string)m["method"] == "loginUser")["args"][0];
            Assert.Contains(nameA, last.Values<string>());
            Assert.Contains(nameB, last.Values<string>());
        }

        // SendLogins looks the users up in TUser by their codes and logs in their names
        string name1 = Api.Unique("名"), name2 = Api.Unique("名");
        var (code1, _) = await Api.NewUser(name1, "x");
        var (code2, _) = await Api.NewUser(name2, "x");
        var c = await Connect();
        // The codes are comma-separated; an unknown code such as "nobody" adds no name.
        await Call(c, "SendLogins", code1 + "," + code2 + ",nobody");
        var users = (JArray)(await Received(c)).Last()["args"][0];
        Assert.Contains(name1, users.Values<string>());
        Assert.Contains(name2, users.Values<string>());
        Assert.DoesNotContain("nobody", users.Values<string>());
    }

    [Fact]
    public async Task DirectMessageReachesOnlyTheNamedUser()
    {
        string a = await Connect(), b = await Connect(), c = await Connect();
        string nameA = Api.Unique("a"), nameB = Api.Unique("b"), nameC = Api.Unique("c");
        await Call(a, "SendLogin", nameA);
        await Call(b, "SendLogin", nameB);
        await Call(c, "SendLogin", nameC);
        // Reads off the login notices so the checks below see only the messages that follow.
        await Task.WhenAll(Received(a), Received(b), Received(c));

        await Call(a, "SendByGroup", nameA, nameB, "你好");
        // The text names the sender and then the content.
        Assert.Contains(Texts(await Received(b), "SendMessage"), t => t.StartsWith("来自用户:" + nameA + " 内容：你好"));
        Assert.Empty(Texts(await Received(c), "SendMessage"));
        // The sender gets no copy of its own message.
        Assert.Empty(Texts(await Received(a), "SendMessage"));
    }

    [Fact]
    public async Task GroupMessagesReachTheListedUsersAndNobodyElse()
    {
        var ids = new List<string>(); var names = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            ids.Add(await Connect()); names.Add(Api.Unique("g"));
            await Call(ids[i], "SendLogin", names[i]);
        }
        foreach (var id in ids) await Received(id);

        // The recipients are given as objects with a name each.
        await Call(ids[0], "SendByGroups", names[0], new[] { new { name = names[1] }, new { name = names[2] } }, "开会");
        Assert.Single(Texts(await Received(ids[1]), "SendMessage"));
        Assert.Single(Texts(await Received(ids[2]), "SendMessage"));
        Assert.Empty(Texts(await Received(ids[0]), "SendMessage"));

        // A call type with the users who respond to it, matched by username.
        var calls = new[] { new { code = "T1", name = "缺料", children = new[] { new { usercode = "u", username = names[0] } } } };
        await Call(ids[2], "SendByGroupList", names[2], "W01", "EQ01", calls);
        // The text names the workshop, then the equipment, then the call type; the user named in
        // the call list receives it.
        Assert.Contains(Texts(await Received(ids[0]), "SendMessage"), t => t.Contains("W01对应设备EQ01缺料"));
        // The user not in the call list receives nothing.
        Assert.Empty(Texts(await Received(ids[1]), "SendMessage"));
    }
}
