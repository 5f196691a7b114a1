/*
 * Tests the phone app's device routes over HTTP, logged in as the administrator. Each test makes
 * its own workshop, devices, standards and andon types, so runs do not share data. A test then
 * scans a device, saves a job and reads the outcome back through the PC search routes or, for the
 * andon task row, straight from the database. The steps in a test depend on each other: the code
 * rules come before any save, and a repair request comes before its repair and its verification.
 * The "Devices" collection keeps these tests from running in parallel with each other under xUnit.
 */
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>api/AppDeviceManage: the phone app's check, maintenance, repair and andon jobs.</summary>
[Collection("Devices")]
public class AppDeviceManageTests
{
    /// <summary>
    /// The device code is appended without escaping, unlike Api.Query, so this only works for codes
    /// that have no reserved URL characters.
    /// </summary>
    private static Task<JToken> App(Api api, string route, string device) => api.Get("api/AppDeviceManage/" + route + "?eqpcode=" + device);

    /// <summary>Two andon types (api/BasicSetting), each open in the workshop with a responder of its own; returns (type, responder's name) pairs.</summary>
    private static async Task<(string type, string responder)[]> Andon(Api api, string ws)
    {
        var result = new List<(string, string)>();
        // Two types are made so that the tests can show that calling, refusing or responding to
        // one type leaves the other type as it was.
        for (int i = 0; i < 2; i++)
        {
            // Fresh codes keep repeated runs apart, and the responder's name is what Messages
            // later looks up by username.
            string type = Api.Unique("ad"), user = Api.Unique("u"), name = "响应" + user;
            // The name "安灯" plus the code is the typename that the message and response assertions
            // expect.
            Dev.Ok(await api.Post("api/BasicSetting/AddUpdateAnDengType", new[] { new { code = type, name = "安灯" + type } }));
            // StuOrg = ws places the responder in the workshop that the andon binding below uses.
            Dev.Ok(await api.Post("api/BasicSetting/AddUpdateUser", new
            {
                id = "", UserCode = user, UserName = name, Password = "x", Enable = "Y", StuOrg = ws, groupcode = "", wagetype = "",
                Mobile = "", Email = "", Operator = "admin", OperType = "Add"
            }));
            // Binds this one user as the responder for the type in this workshop. The body is a
            // list of user codes.
            Dev.Ok(await api.Post("api/BasicSetting/AnDengDigoResponUserSeave?" + Api.Query(("wkshopcode", ws), ("calltypecode", type), ("enable", "Y")), new[] { new { code = user } }));
            // Reads the binding back and requires exactly this user before any call relies on it.
            Assert.Equal(new[] { user }, Dev.Codes(Dev.Ok(await api.Get("api/BasicSetting/AnDengResponUserSearch?" + Api.Query(("wkshopcode", ws), ("calltypecode", type)))), "usercode"));
            // The name is returned rather than the code, because the message route in Messages
            // filters on username.
            result.Add((type, name));
        }
        return result.ToArray();
    }

    /// <summary>
    /// Each returned item has a code, a flag that turns to "Y" once that type is called, and
    /// children that list the responders, as the andon test checks.
    /// </summary>
    private static async Task<JToken> AndonItems(Api api, string device, string ws) =>
        Dev.Ok(await api.Post("api/AppDeviceManage/AppDeviceAnDengCallItemSearch?" + Api.Query(("eqpcode", device), ("wkshpcode", ws))));

    /// <summary>An andon call of the device for the given types, with the responders the app was shown.</summary>
    private static async Task<JToken> Call(Api api, string device, string ws, params string[] types) =>
        await api.Post("api/AppDeviceManage/AppDeviceAnDengCallSave?" + Api.Query(("username", "操作员"), ("eqpcode", device), ("wkshpcode", ws)),
            (await AndonItems(api, device, ws)).Where(t => types.Contains((string)t["code"])));

    /// <summary>The andon messages that the app shows a responder for a device.</summary>
    private static async Task<JToken[]> Messages(Api api, string responder, string device) =>
        Dev.Ok(await api.Post("api/Login/LoginAppAnDonMessage?" + Api.Query(("userid", 0), ("usercode", "x"), ("username", responder), ("usertype", "APP"))))
            .Where(m => (string)m["eqp_code"] == device).ToArray();

    /// <summary>
    /// Only the type codes matter here, so name is sent empty. The username "响应人" is what resp_user
    /// later holds in the task row.
    /// </summary>
    private static Task<JToken> Respond(Api api, string device, string ws, params string[] types) =>
        api.Post("api/AppDeviceManage/AppDeviceAnDengLampResponseSave?" + Api.Query(("username", "响应人"), ("eqpcode", device), ("wkshpcode", ws)),
            types.Select(t => new { code = t, name = "" }));

    [Fact]
    public async Task CheckByScanShowsTheStandardsItemsAndSavesTheCheck()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        // true selects a check standard here, and the maintenance test passes false for its own
        // kind. Only devices[0] gets a standard, which leaves devices[1] without one.
        var (std, items) = await Dev.Standard(api, true, devices[0]);
        // Single fails unless the scan returns exactly one row for the device.
        var scan = ((JArray)Dev.Ok(await App(api, "CheckScanDeviceQrCodeData", devices[0]))).Single();
        Assert.Equal((ws, std), ((string)scan["wksp_code"], (string)scan["eqpchkmain_code"]));
        Dev.Refused(await App(api, "CheckScanDeviceQrCodeData", Api.Unique("none")), "不存在或异常");
        var found = Dev.Ok(await App(api, "SelectScanDeviceQrCodeItem", devices[0]));
        Assert.Equal(items, Dev.Codes(found));
        Assert.Equal("部位" + items[1], (string)found[1]["chkdesc"]);
        // devices[1] was given no standard, so its item lookup is refused.
        Dev.Refused(await App(api, "SelectScanDeviceQrCodeItem", devices[1]), "未设置点检标准");

        // Set up before any save, as in every test here that saves a job.
        await Dev.CodeRules(api);
        // A save with no items is refused before any record is written.
        Dev.Refused(await Dev.AppSave(api, true, devices[0], std, "OK", new string[0]), "点检项信息不能为空");
        Dev.Ok(await Dev.AppSave(api, true, devices[0], std, "NG", items));
        // Single shows that the refused save above left no record, so only the NG save counts.
        var record = (await Dev.Page(api, "DeviceCheckTakeSearch", "djwo", ("eqpcode", devices[0]))).Single();
        Assert.Equal(("NG", "点检员", std), ((string)record["chk_result"], (string)record["chk_user"], (string)record["stanedcode"]));
        // The sub rows of the check are fetched by the record's djwo number.
        var sub = Dev.Ok(await api.Get("api/DeviceManager/DeviceCheckSubTakeSearch?djwo=" + record["djwo"]));
        Assert.Equal(new[] { "7", "8" }, Dev.Codes(sub, "chk_value"));
    }

    [Fact]
    public async Task MaintenanceByScanShowsTheStandardsItemsAndSavesTheMaintenance()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        var (std, items) = await Dev.Standard(api, false, devices[0]);
        var scan = ((JArray)Dev.Ok(await App(api, "RepairScanDeviceQrCodeData", devices[0]))).Single();
        // The maintenance scan also carries the standard's cycle, which comes back as "month" and
        // is saved into maint_cyc.
        Assert.Equal((ws, std, "month"), ((string)scan["wksp_code"], (string)scan["eapmai_code"], (string)scan["main_cycle"]));
        Dev.Refused(await App(api, "RepairScanDeviceQrCodeData", Api.Unique("none")), "当前设备异常");
        var found = Dev.Ok(await App(api, "RepairSelectScanDeviceQrCodeItem", devices[0]));
        Assert.Equal(items, Dev.Codes(found));
        Assert.Equal("部位" + items[0], (string)found[0]["chk_desc"]);
        Dev.Refused(await App(api, "RepairSelectScanDeviceQrCodeItem", devices[1]), "未设置");

        await Dev.CodeRules(api);
        Dev.Refused(await Dev.AppSave(api, false, devices[0], std, "OK", new string[0]), "保养项信息不能为空");
        Dev.Ok(await Dev.AppSave(api, false, devices[0], std, "OK", items));
        var record = (await Dev.Page(api, "DeviceRepairTakeSearch", "bywo", ("eqpcode", devices[0]))).Single();
        Assert.Equal(("OK", "month", std), ((string)record["maint_result"], (string)record["maint_cyc"], (string)record["stanedcode"]));
        Assert.Equal(items, Dev.Codes(Dev.Ok(await api.Get("api/DeviceManager/DeviceRepairSubTakeSearch?bywo=" + record["bywo"])), "itemcode"));
    }

    [Fact]
    public async Task ChecksAndMaintenancesGetANewNumberEachTime()
    {
        var api = await Api.Admin();
        // One device only; the whole array is passed to Standard, so both standards cover it.
        var (_, devices) = await Dev.Devices(api, 1);
        var (check, checkItems) = await Dev.Standard(api, true, devices);
        var (maint, maintItems) = await Dev.Standard(api, false, devices);
        await Dev.CodeRules(api);
        // Three rounds of one check and one maintenance each should give three check numbers and
        // three maintenance numbers.
        for (int i = 0; i < 3; i++)
        {
            Dev.Ok(await Dev.AppSave(api, true, devices[0], check, "OK", checkItems));
            Dev.Ok(await Dev.AppSave(api, false, devices[0], maint, "OK", maintItems));
        }
        Assert.Equal(3, Dev.Codes(await Dev.Page(api, "DeviceCheckTakeSearch", "djwo", ("eqpcode", devices[0])), "djwo").Distinct().Count());
        Assert.Equal(3, Dev.Codes(await Dev.Page(api, "DeviceRepairTakeSearch", "bywo", ("eqpcode", devices[0])), "bywo").Distinct().Count());
        // the counter of the last number is kept under the PC rule of its records too: 1027 点检记录, 1028 保养记录
        foreach (var (right, page, no) in new[] { ("1027", "DeviceCheckTakeSearch", "djwo"), ("1028", "DeviceRepairTakeSearch", "bywo") })
        {
            // The last four characters are the counter. Max compares strings, so it finds the
            // highest counter only while the numbers share a prefix and width.
            var last = Dev.Codes(await Dev.Page(api, page, no, ("eqpcode", devices[0])), no).Max()[^4..];
            var next = (string)Dev.Ok(await api.Get("api/SystemSetting/NewEncodingRules?rightcode=" + right))[0];
            // Worked example: a last number ending "0005" gives 5 + 1 = 6, formatted with D4 as
            // "0006", which the next number must end with.
            Assert.Equal((int.Parse(last) + 1).ToString("D4"), next[^4..]);
        }
    }

    [Fact]
    public async Task RepairRequestIsTakenOncePerDevice()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        await Dev.CodeRules(api);
        foreach (var d in devices)
        {
            // Before any request, the scan is accepted and reports the device's workshop.
            Assert.Equal(ws, (string)Dev.Ok(await App(api, "MaintainScanDeviceApplyQrCodeData", d))[0]["wksp_code"]);
            Dev.Ok(await Dev.RepairRequest(api, d, ws, "漏油" + d));
        }
        // Once a device has a request, scanning it again is refused.
        Dev.Refused(await App(api, "MaintainScanDeviceApplyQrCodeData", devices[0]), "已申请,待维修");
        Dev.Refused(await App(api, "MaintainScanDeviceApplyQrCodeData", Api.Unique("none")), "不存在或异常");
        foreach (var d in devices)
        {
            // Each device must have exactly one request, with its own failure text.
            var request = (await Dev.Requests(api, d)).Single();
            Assert.Equal(("漏油" + d, "点检", "报修员", "组织" + ws), ((string)request["failure_descript"], (string)request["source"], (string)request["request_person"], (string)request["wksp_name"]));
        }
    }

    [Fact]
    public async Task RepairClosesTheRequestAndAwaitsVerification()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        await Dev.CodeRules(api);
        foreach (var d in devices)
        {
            Dev.Ok(await Dev.RepairRequest(api, d, ws, "漏油"));
            // The repair takes the request's docu_code from the request list.
            Dev.Ok(await Dev.Repair(api, (string)(await Dev.Requests(api, d)).Single()["docu_code"], d, ws));
            // After the repair, the device has no open request left.
            Assert.Empty(await Dev.Requests(api, d));
            var repair = (await Dev.Repairs(api, d)).Single();
            Assert.Equal(("维修员", "N", "漏油"), ((string)repair["repair_person"], (string)repair["is_shutdown"], (string)repair["failure_descript"]));
        }
        // A repaired device cannot be scanned for a new request until the repair is verified.
        Dev.Refused(await App(api, "MaintainScanDeviceApplyQrCodeData", devices[1]), "已维修,待确认验证");
    }

    [Fact]
    public async Task VerificationShowsTheRepairAndClosesIt()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        await Dev.CodeRules(api);
        foreach (var d in devices)
        {
            Dev.Ok(await Dev.RepairRequest(api, d, ws, "漏油"));
            Dev.Ok(await Dev.Repair(api, (string)(await Dev.Requests(api, d)).Single()["docu_code"], d, ws));
        }
        var repair = (string)(await Dev.Repairs(api, devices[0])).Single()["repair_code"];
        var args = "&" + Api.Query(("repair_code", repair), ("eqpcode", devices[0]));
        // The same repair looked up under another workshop has no record.
        Dev.Refused(await api.Get("api/AppDeviceManage/RepairVerificationScanDeviceDataSub?wkshpcode=" + Api.Unique("ws") + args), "暂无维修记录");
        var sub = Dev.Ok(await api.Get("api/AppDeviceManage/RepairVerificationScanDeviceDataSub?wkshpcode=" + ws + args));
        Assert.Equal(("漏油", "换密封圈", "密封圈"), ((string)sub["failure_descript"], (string)sub["repair_content"], (string)sub["repair_part"]));
        // The image saved with the repair is served under /DeviceImage/image2/, and its bytes must
        // equal the uploaded image.
        var image = (string)sub["repair_partimage"].Single()["img2url"];
        Assert.StartsWith("/DeviceImage/image2/", image);
        Assert.Equal(Dev.Image, await api.Http.GetByteArrayAsync(image));

        // An NG verification still closes the repair, and the result is stored as "不通过".
        Dev.Ok(await Dev.Verify(api, repair, devices[0], ws, "NG"));
        Assert.Empty(await Dev.Repairs(api, devices[0]));
        // Verifying devices[0] leaves the repair of devices[1] open.
        Assert.Single(await Dev.Repairs(api, devices[1]));
        Assert.Equal("不通过", (string)(await Dev.Page(api, "DeviceUpdateSearch", "repair_code", ("eqpcode", devices[0]))).Single()["verify_result"]);
        // After verification, devices[0] accepts a repair request scan again.
        Dev.Ok(await App(api, "MaintainScanDeviceApplyQrCodeData", devices[0]));
    }

    [Fact]
    public async Task AndonCallIsRefusedTwiceForOneTypeAndReachesTheResponder()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        var andon = await Andon(api, ws);
        string t1 = andon[0].type, t2 = andon[1].type;
        Assert.Equal(ws, (string)Dev.Ok(await api.Post("api/AppDeviceManage/AppDeviceAnDengCallScanSearch?eqpcode=" + devices[0]))[0]["wksp_code"]);
        var items = await AndonItems(api, devices[0], ws);
        // OrderBy(t => t == t2) puts t1 first (false sorts before true), so the check holds
        // whatever order the route returns.
        Assert.Equal(new[] { t1, t2 }, Dev.Codes(items).OrderBy(t => t == t2));
        Assert.Contains(andon[1].responder, Dev.Codes(items.Single(t => (string)t["code"] == t2)["children"], "username"));
        // Neither type is flagged before the first call.
        Assert.Equal(new[] { "N", "N" }, Dev.Codes(items, "flag"));

        Dev.Ok(await Call(api, devices[0], ws, t1));
        var flags = (await AndonItems(api, devices[0], ws)).ToDictionary(t => (string)t["code"], t => (string)t["flag"]);
        // Calling t1 flags only t1, and the list still has exactly the two types.
        Assert.Equal(("Y", "N", 2), (flags[t1], flags[t2], flags.Count));
        // A call that includes an already open type is refused as a whole, as the next line shows:
        // t2 stays unflagged even though it was in the same request.
        Dev.Refused(await Call(api, devices[0], ws, t2, t1), "已经呼叫【安灯" + t1 + "】");
        Assert.Equal("N", (string)(await AndonItems(api, devices[0], ws)).Single(t => (string)t["code"] == t2)["flag"]);
        // Flags are kept per device, so devices[1] is not affected by the calls on devices[0].
        Assert.Equal(new[] { "N", "N" }, Dev.Codes(await AndonItems(api, devices[1], ws), "flag"));

        Dev.Ok(await Call(api, devices[0], ws, t2));
        foreach (var (type, responder) in andon)
        {
            // Each responder gets exactly one message for the device, with its own type, the
            // caller's name and the workshop's name.
            var message = (await Messages(api, responder, devices[0])).Single();
            Assert.Equal((type, "安灯" + type, "操作员", "组织" + ws), ((string)message["typecode"], (string)message["typename"], (string)message["start_user"], (string)message["wkshp_name"]));
        }
    }

    [Fact]
    public async Task AndonResponseClosesTheCallAndRecordsHowLongItTook()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api, 1);
        var andon = await Andon(api, ws);
        string d = devices[0], t1 = andon[0].type, t2 = andon[1].type;
        Dev.Ok(await Call(api, d, ws, t1, t2));
        // Each responder sees only the type that it is bound to, even though one call covered both
        // types.
        foreach (var (type, responder) in andon) Assert.Equal(new[] { type }, Dev.Codes(await Messages(api, responder, d), "typecode"));
        var open = Dev.Ok(await api.Post("api/AppDeviceManage/AppDeviceAnDengLampResponseScanSearch?eqpcode=" + d));
        Assert.Equal(new[] { t1, t2 }, Dev.Codes(open, "typecode").OrderBy(t => t == t2));
        Assert.Equal("安灯" + t1, (string)open.Single(o => (string)o["typecode"] == t1)["typename"]);

        // Waiting more than one second makes the recorded duration at least 1 second, which the
        // regex on taking requires.
        await Task.Delay(1100);
        Dev.Ok(await Respond(api, d, ws, t1));
        // Responding to t1 leaves only t2 open for the device.
        Assert.Equal(new[] { t2 }, Dev.Codes(Dev.Ok(await api.Post("api/AppDeviceManage/AppDeviceAnDengLampResponseScanSearch?eqpcode=" + d)), "typecode"));
        // The anonymous object's properties d and t1 become the parameters @d and @t1 in Api.Sql.
        var task = Api.Sql("select status, resp_user, taking from TAnDon_Task_Info where eqp_code=@d and type=@t1", new { d, t1 }).Rows[0];
        Assert.Equal(("CLOSED", "响应人"), ((string)task["status"], (string)task["resp_user"]));
        Assert.Matches(@"^0天0小时0分[1-9]\d*秒$", (string)task["taking"]);
        Assert.DoesNotContain(await Messages(api, andon[1].responder, d), m => (string)m["typecode"] == t1);

        Dev.Ok(await Call(api, d, ws, t1));
        // A second t1 call is accepted once the first one is closed. Responding to both types then
        // leaves nothing open, and the open-call scan is refused.
        Dev.Ok(await Respond(api, d, ws, t1, t2));
        Dev.Refused(await api.Post("api/AppDeviceManage/AppDeviceAnDengLampResponseScanSearch?eqpcode=" + d), "未安灯呼叫");
    }
}
