/*
 * Helper methods in Dev create device test data through HTTP calls, and the DeviceManagerTests
 * facts check how the device endpoints answer. Most setup chains build on earlier steps: Workshop
 * and TypeWithGroups come before SaveDevice, Items come before a standard, and Standard then links
 * that standard to devices. CodeRules must run before any app save or repair call that gets a
 * document number. Ok and Refused read the shared answer envelope, where code "200" means success
 * with data and code "300" means a refusal with a Message. Workbook downloads an export link and
 * reads it back as rows of text.
 */
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;

namespace VueWebApi.Tests;

/// <summary>Devices and their data, made through api/DeviceManager, api/BasicSetting and api/AppDeviceManage.</summary>
public static class Dev
{
    /// <summary>
    /// Fails with the server's own Message when code is not "200", so a broken setup step shows why
    /// it was rejected. It returns the data field so that calls can be nested, as in Ok(await
    /// api.Get(...)).
    /// </summary>
    public static JToken Ok(JToken r)
    {
        Assert.True((string)r["code"] == "200", (string)r["Message"]);
        return r["data"];
    }

    /// <summary>
    /// A rejected business rule answers with code "300". Only a fragment of the message is checked,
    /// so the test still passes if extra wording is added around it.
    /// </summary>
    public static void Refused(JToken r, string message)
    {
        Assert.Equal("300", (string)r["code"]);
        Assert.Contains(message, (string)r["Message"]);
    }

    /// <summary>
    /// Projects one field of each row as a string, so sequences can be compared with Assert.Equal.
    /// The field defaults to "code", and a row without that field gives a null entry.
    /// </summary>
    public static string[] Codes(IEnumerable<JToken> rows, string field = "code") => rows.Select(r => (string)r[field]).ToArray();

    /// <summary>Rows of a paged search, all on one page.</summary>
    public static async Task<JArray> Page(Api api, string route, string prop, params (string, object)[] args) =>
        (JArray)Ok(await api.Get("api/DeviceManager/" + route + "?" +
            Api.Query(args.Concat(new (string, object)[] { ("page", 1), ("rows", 100000), ("prop", prop), ("order", "asc") }).ToArray())));

    /// <summary>A workshop (TOrganization 'W') with two lines under it.</summary>
    public static async Task<(string ws, string[] lines)> Workshop(Api api)
    {
        // Every code comes from one prefix: for a prefix P, the lines are P+"L1" and P+"L2". Lines
        // stay in that order in the result, and WorkshopsAndTheirLines relies on that order.
        string ws = Api.Unique("ws"), l1 = ws + "L1", l2 = ws + "L2";
        // The workshop is added with type "W" and parent 0.
        Ok(await Org(api, "W", ws, 0));
        // The add call does not return the new id, so the workshop is looked up by code in the
        // PrentOrganization list. Single fails if the code appears there zero times or more than
        // once.
        int id = (int)((JArray)Ok(await api.Get("api/BasicSetting/PrentOrganization?orgcode=K"))).Single(o => (string)o["org_code"] == ws)["id"];
        // Lines are type "K" organisations whose SupUnit is the workshop's id. That link is what
        // WorkShopSelectLine later follows.
        Ok(await Org(api, "K", l1, id));
        Ok(await Org(api, "K", l2, id));
        return (ws, new[] { l1, l2 });
    }

    /// <summary>
    /// Every organisation is named "组织"+code. The tests rebuild that name to check the wksp_name,
    /// Line_name and export workshop columns.
    /// </summary>
    static Task<JToken> Org(Api api, string type, string code, int parent) => api.Post("api/BasicSetting/AddUpdateOrganization", new
    {
        OrganType = type, OrganCode = code, OrganName = "组织" + code, Operator = "admin", SupUnit = parent, RightCode = "", numvalue = "", OperType = "Add"
    });

    /// <summary>A device type with two groups.</summary>
    public static async Task<(string type, string[] groups)> TypeWithGroups(Api api)
    {
        // Group codes add "G1" and "G2" to the type code, so sorting them by code keeps g1 before
        // g2.
        string type = Api.Unique("dt"), g1 = type + "G1", g2 = type + "G2";
        // AddUpdateDeviceType takes an array. This call sends a single type.
        Ok(await api.Post("api/DeviceManager/AddUpdateDeviceType", new[] { new { code = type, name = "类型" + type, description = "" } }));
        // Both groups go in one array, and the group field carries the type code that ties them to
        // the type. Deleting the type is refused while they exist.
        Ok(await api.Post("api/DeviceManager/AddUpdateDeviceGroup", new[] { g1, g2 }.Select(g => new { code = g, name = "组" + g, group = type, description = "说明" + g })));
        return (type, new[] { g1, g2 });
    }

    /// <summary>
    /// id defaults to 0 for "Add". An "Update" needs the row id from a search. The ratio is sent as
    /// the text "0.85", and the device search returns it as operation_ration 0.85.
    /// </summary>
    public static Task<JToken> SaveDevice(Api api, string oper, string code, string ws, string line, string type, string group, string status = "Y", int id = 0) =>
        api.Post("api/DeviceManager/AddUpdateDeviceManger", new
        {
            id = id.ToString(), devicecode = code, devicename = "设备" + code, devicetypecode = type, devicegroupcode = group,
            importdate = "2024-03-05", workshopcode = ws, linecode = line, status, ratio = "0.85", OperType = oper
        });

    /// <summary>Devices (enabled) in one new workshop.</summary>
    public static async Task<(string ws, string[] devices)> Devices(Api api, int count = 2)
    {
        // Each call makes its own workshop, type and groups, so tests can filter by the workshop
        // code without seeing other tests' devices.
        var (ws, lines) = await Workshop(api);
        var (type, groups) = await TypeWithGroups(api);
        // The range only sets how many codes are made: count 2 calls Api.Unique twice and ignores
        // the index.
        var devices = Enumerable.Range(1, count).Select(i => Api.Unique("eq")).ToArray();
        // Every device is enabled and placed on the first line and the first group.
        foreach (var d in devices) Ok(await SaveDevice(api, "Add", d, ws, lines[0], type, groups[0]));
        return (ws, devices);
    }

    /// <summary>Two check items (cycle day) or two maintenance items.</summary>
    public static async Task<string[]> Items(Api api, bool check)
    {
        // Both codes share one prefix and end in "a" and "b". A search by prefix, such as
        // items[0][..^1], which drops the final "a", finds both.
        var prefix = Api.Unique("it");
        var codes = new[] { prefix + "a", prefix + "b" };
        // The flag chooses the endpoint: check items also send a cycle of "day", and maintenance
        // items have no cycle field.
        foreach (var c in codes)
            Ok(check
                ? await api.Post("api/DeviceManager/AddUpdateDeviceCheckItem", new { id = "", checkitemcode = c, checkitemname = "检" + c, checkitemdescr = "看" + c, cycle = "day", isqrcode = "Y", OperType = "Add" })
                : await api.Post("api/DeviceManager/AddUpdateDeviceMaiItem", new { id = "", maiitemcode = c, maiitemname = "养" + c, maiitemdescr = "擦" + c, isqrcode = "Y", OperType = "Add" }));
        return codes;
    }

    /// <summary>
    /// The operation goes in the query string and the standard in the body. Data numbers the items
    /// from 1 in the given order and sets each description to "部位"+code. An "Update" with fewer
    /// items leaves only those items, as the check standard test shows.
    /// </summary>
    public static Task<JToken> SaveCheckStandard(Api api, string oper, string code, params string[] items) =>
        api.Post("api/DeviceManager/AddUpdateDeviceCheckStandArd?opertype=" + oper, new
        {
            code, name = "点检标准" + code, enable = "Y", description = "说明",
            Data = items.Select((c, i) => new { checkitem_seq = i + 1, checkitem_code = c, checkitem_name = "检" + c, cycle = "day", checkitem_descr = "部位" + c, isscan = "Y" })
        });

    /// <summary>
    /// This matches SaveCheckStandard, except that the maintenance cycle is set for the whole
    /// standard rather than per item, and every item has isscan "N".
    /// </summary>
    public static Task<JToken> SaveRepairStandard(Api api, string oper, string code, string cycle, params string[] items) =>
        api.Post("api/DeviceManager/AddUpdateDeviceRepairStandArd?opertype=" + oper, new
        {
            code, name = "保养标准" + code, repaircycle = cycle, description = "说明",
            Data = items.Select((c, i) => new { repairitem_seq = i + 1, repairitem_code = c, repairitem_name = "养" + c, repairitem_descr = "部位" + c, isscan = "N" })
        });

    /// <summary>A check (or maintenance) standard of two new items, linked to the devices; returns (standard, items).</summary>
    public static async Task<(string std, string[] items)> Standard(Api api, bool check, params string[] devices)
    {
        // The order is fixed: items first, then a standard that lists them, then the device links.
        // With no devices, the association call still runs, with an empty list.
        var items = await Items(api, check);
        var std = Api.Unique("sd");
        Ok(check ? await SaveCheckStandard(api, "Add", std, items) : await SaveRepairStandard(api, "Add", std, "month", items));
        // The route and its query key both follow the flag. For example, check=true gives
        // SaveDeviceCheckStanedAssociationEqp?checkstand_code=<std>.
        Ok(await api.Post($"api/DeviceManager/SaveDevice{(check ? "Check" : "Repair")}StanedAssociationEqp?{(check ? "checkstand_code" : "repairstand_code")}={std}",
            devices.Select(d => new { code = d, name = "" })));
        return (std, items);
    }

    /// <summary>The numbering rules of the app's documents (api/SystemSetting), where they are not set yet.</summary>
    public static async Task CodeRules(Api api)
    {
        // All encoding rules are read as one page of up to 100000 rows.
        var rules = Ok(await api.Get("api/SystemSetting/EncodingRules?" + Api.Query(("page", 1), ("rows", 100000), ("prop", "right_code"), ("order", "asc"))));
        // Each pair is a right code and its prefix. A rule is saved only while its prefix is JSON
        // null, so rules already set are kept and calling this again does nothing. Single fails if
        // a right code is missing from the list.
        foreach (var (right, prefix) in new[] { ("2040", "DJ"), ("2041", "BY"), ("2042", "BX"), ("2043", "WX"), ("1027", "DR"), ("1028", "BR") })
            if (rules.Single(r => (string)r["right_code"] == right)["prefix"].Type == JTokenType.Null)
                Ok(await api.Post("api/SystemSetting/SaveEncodingRules", new { rightcode = right, rightname = "设备", prefix, filingdate = "年月日", incbit = "4" }));
    }

    /// <summary>The phone app's check (or maintenance) of a device, every item with the given result.</summary>
    public static Task<JToken> AppSave(Api api, bool check, string device, string std, string result, string[] items, string user = "点检员")
    {
        // Every child repeats the header's result. Values are the index plus 7, so the second item
        // sends "8", which the check ledger test expects as chk_value.
        var body = new
        {
            code = device, name = "", standcode = std, result,
            children = items.Select((c, i) => new { seq = (i + 1).ToString(), itemcode = c, cycle = "day", value = (i + 7).ToString(), result })
        };
        // Maintenance also sends maintcyc=month in the query string. Checks send only the user
        // name.
        return check
            ? api.Post("api/AppDeviceManage/AppDeviceCheckSave?" + Api.Query(("username", user)), body)
            : api.Post("api/AppDeviceManage/AppDeviceRepairSave?" + Api.Query(("username", user), ("maintcyc", "month")), body);
    }

    /// <summary>
    /// These fixed bytes are the file body for every photo upload in Dev. The tests check only
    /// where the server stores them, not what they contain.
    /// </summary>
    public static readonly byte[] Image = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };

    /// <summary>Repair request of a device from the app, with one photo; source A 设备点检 … D 手工创建.</summary>
    public static Task<JToken> RepairRequest(Api api, string device, string ws, string fault, string source = "A") =>
        api.PostFile("api/AppDeviceManage/MaintainScanDeviceApplySave", "files", "fault.png", Image,
            ("username", "报修员"), ("eqpcode", device), ("wkshpcode", ws), ("faultsourcecode", source), ("faultdescr", fault));

    /// <summary>The open repair requests of a device.</summary>
    public static async Task<JToken[]> Requests(Api api, string device) =>
        (await api.Get("api/AppDeviceManage/RepairScanDeviceQrCodeDataList"))["data"].Where(r => (string)r["eqpcode"] == device).ToArray();

    /// <summary>
    /// docu_code ties the repair to an open request. The photo goes under the form field "files2",
    /// while a request's photo uses "files".
    /// </summary>
    public static Task<JToken> Repair(Api api, string request, string device, string ws) =>
        api.PostFile("api/AppDeviceManage/RepairScanDeviceSave", "files2", "part.png", Image,
            ("docu_code", request), ("username", "维修员"), ("eqpcode", device), ("wkshpcode", ws), ("faultdescr", "漏油"),
            ("is_stoprepair", "N"), ("repaircontent", "换密封圈"), ("replaceparts", "密封圈"));

    /// <summary>The repairs of a device waiting for verification.</summary>
    public static async Task<JToken[]> Repairs(Api api, string device) =>
        (await api.Get("api/AppDeviceManage/RepairVerificationScanDeviceData"))["data"].Where(r => (string)r["eqpcode"] == device).ToArray();

    /// <summary>
    /// All values, including the verification result, go in the query string, and no body is sent.
    /// </summary>
    public static Task<JToken> Verify(Api api, string repair, string device, string ws, string result) =>
        api.Post("api/AppDeviceManage/RepairVerificationScanDeviceSave?" + Api.Query(
            ("username", "验证员"), ("repairwo", repair), ("eqpcode", device), ("wkshpcode", ws), ("result", result)));

    /// <summary>A request, its repair and its verification; returns the repair's number.</summary>
    public static async Task<string> Repaired(Api api, string device, string ws, string source = "A")
    {
        // The request's number is not returned, so the next step finds it in the list of open
        // requests.
        Ok(await RepairRequest(api, device, ws, "漏油", source));
        // Single needs exactly one open request for the device, so each device can run through
        // this chain only once at a time.
        Ok(await Repair(api, (string)(await Requests(api, device)).Single()["docu_code"], device, ws));
        // The repair number comes from the list of repairs waiting for verification, again found
        // by device code.
        var repair = (string)(await Repairs(api, device)).Single()["repair_code"];
        Ok(await Verify(api, repair, device, ws, "OK"));
        return repair;
    }

    /// <summary>The workbook an export names, fetched from the program: its rows as text.</summary>
    public static async Task<List<string[]>> Workbook(Api api, JToken export)
    {
        // The export answer's data is a download link, and the check on "/DownLoad/" makes sure a
        // link came back rather than another value.
        var url = (string)Ok(export);
        Assert.Contains("/DownLoad/", url);
        // The link is passed as a Uri and fetched with the same HttpClient.
        var response = await api.Http.GetAsync(new Uri(url));
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        // HSSFWorkbook reads the binary .xls format. Only the first sheet is read.
        var sheet = new HSSFWorkbook(new MemoryStream(await response.Content.ReadAsByteArrayAsync())).GetSheetAt(0);
        var rows = new List<string[]>();
        // LastRowNum is the zero-based index of the last row, so "<=" includes that row. Each cell
        // is read through StringCellValue, so every value comes back as text.
        for (int i = 0; i <= sheet.LastRowNum; i++)
            rows.Add(sheet.GetRow(i).Cells.Select(c => c.StringCellValue).ToArray());
        return rows;
    }
}

/// <summary>api/DeviceManager: device types, groups, workshops and lines, devices, items, standards and ledgers.</summary>
[Collection("Devices")]
public class DeviceManagerTests
{
    /// <summary>
    /// A type that still has groups cannot be deleted, and a type without groups can.
    /// </summary>
    [Fact]
    public async Task DeviceTypesAreListedAndATypeWithGroupsIsKept()
    {
        var api = await Api.Admin();
        var (type, _) = await Dev.TypeWithGroups(api);
        var other = Api.Unique("dt");
        Dev.Ok(await api.Post("api/DeviceManager/AddUpdateDeviceType", new[] { new { code = other, name = "类型2", description = "备注2" } }));

        // The search returns the type's description in a field named remark.
        var rows = await Dev.Page(api, "DeviceTypeSearch", "code");
        Assert.Equal("备注2", (string)rows.Single(r => (string)r["code"] == other)["remark"]);
        Assert.Contains(type, Dev.Codes(rows));
        Assert.Contains(other, Dev.Codes(Dev.Ok(await api.Get("api/DeviceManager/DeviceTypeSelect"))));

        // The refusal message says that linked device groups exist.
        Dev.Refused(await api.Post("api/DeviceManager/DeleteDeviceType?devicetypecode=" + type), "已有关联设备组");
        Dev.Ok(await api.Post("api/DeviceManager/DeleteDeviceType?devicetypecode=" + other));
        var left = Dev.Codes(Dev.Ok(await api.Get("api/DeviceManager/DeviceTypeSelect")));
        Assert.Contains(type, left);
        Assert.DoesNotContain(other, left);
    }

    /// <summary>
    /// Each group shows its type's name, a group used by a device cannot be deleted, and an unused
    /// group can.
    /// </summary>
    [Fact]
    public async Task DeviceGroupsFollowTheirTypeAndAGroupWithDevicesIsKept()
    {
        var api = await Api.Admin();
        var (ws, lines) = await Dev.Workshop(api);
        var (type, groups) = await Dev.TypeWithGroups(api);
        var rows = await Dev.Page(api, "DeviceGroupSearch", "code");
        foreach (var g in groups)
            Assert.Equal("类型" + type, (string)rows.Single(r => (string)r["code"] == g)["eqptype_name"]);
        // The select's order is not part of the check, so its codes are sorted. g1 sorts before g2
        // by its suffix.
        Assert.Equal(groups, Dev.Codes(Dev.Ok(await api.Get("api/DeviceManager/DeviceTypeSelectGroup?eqptypecode=" + type))).OrderBy(g => g));

        // The device puts groups[0] in use, while groups[1] stays unused.
        Dev.Ok(await Dev.SaveDevice(api, "Add", Api.Unique("eq"), ws, lines[0], type, groups[0]));
        Dev.Refused(await api.Post("api/DeviceManager/DeleteDeviceGroup?devicegroupcode=" + groups[0]), "已有关联");
        Dev.Ok(await api.Post("api/DeviceManager/DeleteDeviceGroup?devicegroupcode=" + groups[1]));
        Assert.Equal(new[] { groups[0] }, Dev.Codes(Dev.Ok(await api.Get("api/DeviceManager/DeviceTypeSelectGroup?eqptypecode=" + type))));
    }

    /// <summary>
    /// The workshop select lists workshops and not lines, and the line select follows the SupUnit
    /// link.
    /// </summary>
    [Fact]
    public async Task WorkshopsAndTheirLines()
    {
        var api = await Api.Admin();
        var (ws, lines) = await Dev.Workshop(api);
        // A second workshop shows that the select lists more than one and that its lines are not
        // mixed in.
        var (other, _) = await Dev.Workshop(api);
        var shops = Dev.Ok(await api.Get("api/DeviceManager/WorkShopSelect"));
        Assert.Equal("组织" + ws, (string)shops.Single(s => (string)s["code"] == ws)["name"]);
        Assert.Contains(other, Dev.Codes(shops));
        Assert.DoesNotContain(lines[0], Dev.Codes(shops));

        var found = Dev.Ok(await api.Get("api/DeviceManager/WorkShopSelectLine?workshopcode=" + ws));
        // The lines are compared in order, so the endpoint must return L1 before L2.
        Assert.Equal(lines, Dev.Codes(found));
        Assert.Equal("组织" + lines[1], (string)found[1]["name"]);
        // A line code has nothing under it, so asking for its lines gives an empty list.
        Assert.Empty(Dev.Ok(await api.Get("api/DeviceManager/WorkShopSelectLine?workshopcode=" + lines[0])));
    }

    /// <summary>
    /// Devices can be searched, updated and deleted, but a device used by a step cannot be deleted.
    /// </summary>
    [Fact]
    public async Task DevicesAreSavedSearchedAndDeletedUnlessAStepUsesThem()
    {
        var api = await Api.Admin();
        var (ws, lines) = await Dev.Workshop(api);
        var (type, groups) = await Dev.TypeWithGroups(api);
        string prefix = Api.Unique("eq"), d1 = prefix + "a", d2 = prefix + "b";
        Dev.Ok(await Dev.SaveDevice(api, "Add", d1, ws, lines[0], type, groups[0]));
        Dev.Ok(await Dev.SaveDevice(api, "Add", d2, ws, lines[1], type, groups[0]));

        // The search is filtered by code prefix and workshop and sorted by code, so d1 ("a") comes
        // before d2 ("b").
        var rows = await Dev.Page(api, "DeviceMangerSearch", "code", ("DeviceCode", prefix), ("WorkShop", ws));
        Assert.Equal(new[] { d1, d2 }, Dev.Codes(rows));
        var second = rows[1];
        // One tuple compares group name, workshop name, line, line name, lm_user and the ratio.
        // The ratio sent as "0.85" is read back as the decimal 0.85.
        Assert.Equal(("组" + groups[0], "组织" + ws, lines[1], "组织" + lines[1], "管理员", 0.85m),
            ((string)second["eqpgroup_name"], (string)second["wksp_name"], (string)second["Line_code"], (string)second["Line_name"], (string)second["lm_user"], (decimal)second["operation_ration"]));

        // The update needs the id from the search row. It moves d2 to the first line and the
        // second group, and disables it with status "N".
        Dev.Ok(await Dev.SaveDevice(api, "Update", d2, ws, lines[0], type, groups[1], "N", (int)second["id"]));
        // Three filters together: the prefix, status N and the new group match only d2.
        var changed = await Dev.Page(api, "DeviceMangerSearch", "code", ("DeviceCode", prefix), ("Status", "N"), ("DeviceGroup", groups[1]));
        Assert.Equal(new[] { d2 }, Dev.Codes(changed));
        Assert.Equal(lines[0], (string)changed[0]["Line_code"]);

        // Making a step with d1 is what later blocks deleting d1.
        await Make.Step(api, Api.Unique("st"), "车削", "Z", d1);
        Dev.Refused(await api.Post("api/DeviceManager/DeleteDeviceManger?devicecode=" + d1), "已关联工序");
        Dev.Ok(await api.Post("api/DeviceManager/DeleteDeviceManger?devicecode=" + d2));
        Assert.Equal(new[] { d1 }, Dev.Codes(await Dev.Page(api, "DeviceMangerSearch", "code", ("DeviceCode", prefix))));
    }

    [Fact]
    public async Task CheckItemsAreSavedSearchedAndKeptWhileAStandardUsesThem()
    {
        var api = await Api.Admin();
        var items = await Dev.Items(api, true);
        // items[0][..^1] drops the final "a", leaving the shared prefix, so the search finds both
        // items.
        var rows = await Dev.Page(api, "DeviceCheckItemSearch", "code", ("checkitemcode", items[0][..^1]));
        Assert.Equal("看" + items[1], (string)rows.Single(r => (string)r["code"] == items[1])["description"]);

        // The id is read as a string, and the update call sends it back as a string.
        var id = (string)rows.Single(r => (string)r["code"] == items[1])["id"];
        Dev.Ok(await api.Post("api/DeviceManager/AddUpdateDeviceCheckItem", new { id, checkitemcode = items[1], checkitemname = "新名", checkitemdescr = "新述", cycle = "week", isqrcode = "N", OperType = "Update" }));
        // Only items[1] was changed to the new name, cycle "week" and isqrcode "N", so the
        // combined filters leave out items[0].
        var week = await Dev.Page(api, "DeviceCheckItemSearch", "code", ("checkitemname", "新名"), ("cycle", "week"), ("isqrcode", "N"));
        Assert.Contains(items[1], Dev.Codes(week));
        Assert.DoesNotContain(items[0], Dev.Codes(week));

        // A standard that lists items[0] is what blocks its deletion.
        Dev.Ok(await Dev.SaveCheckStandard(api, "Add", Api.Unique("sd"), items[0]));
        Dev.Refused(await api.Post("api/DeviceManager/DeleteDeviceCheckItem?checkitemcode=" + items[0]), "已关联标准");
        Dev.Ok(await api.Post("api/DeviceManager/DeleteDeviceCheckItem?checkitemcode=" + items[1]));
        var left = Dev.Codes(Dev.Ok(await api.Get("api/DeviceManager/DeviceCheckItemSelect")));
        Assert.Contains(items[0], left);
        Assert.DoesNotContain(items[1], left);
    }

    [Fact]
    public async Task MaintenanceItemsAreSavedSearchedAndKeptWhileAStandardUsesThem()
    {
        var api = await Api.Admin();
        var items = await Dev.Items(api, false);
        // The name filter "养"+prefix matches both items. Rows are sorted by code, so the
        // descriptions come back in a/b order.
        var rows = await Dev.Page(api, "DeviceMaiItemSearch", "code", ("maiitemname", "养" + items[0][..^1]));
        Assert.Equal(new[] { "擦" + items[0], "擦" + items[1] }, Dev.Codes(rows.Where(r => items.Contains((string)r["code"])), "description"));

        var id = (string)rows.Single(r => (string)r["code"] == items[1])["id"];
        Dev.Ok(await api.Post("api/DeviceManager/AddUpdateDeviceMaiItem", new { id, maiitemcode = items[1], maiitemname = "新名", maiitemdescr = "新述" + items[1], isqrcode = "N", OperType = "Update" }));
        // A description filter of "新述"+code is unique to this item, so exactly one code is
        // expected.
        Assert.Equal(new[] { items[1] }, Dev.Codes(await Dev.Page(api, "DeviceMaiItemSearch", "code", ("maidescr", "新述" + items[1]), ("isqrcode", "N"))));

        Dev.Ok(await Dev.SaveRepairStandard(api, "Add", Api.Unique("sd"), "month", items[0]));
        Dev.Refused(await api.Post("api/DeviceManager/DeleteDeviceMaiItem?maiitemcode=" + items[0]), "已关联标准");
        Dev.Ok(await api.Post("api/DeviceManager/DeleteDeviceMaiItem?maiitemcode=" + items[1]));
        var left = Dev.Codes(Dev.Ok(await api.Get("api/DeviceManager/DeviceRepairItemSelect")));
        Assert.Contains(items[0], left);
        Assert.DoesNotContain(items[1], left);
    }

    /// <summary>
    /// A check standard keeps its items and device links, and once it has a check record it cannot
    /// be deleted.
    /// </summary>
    [Fact]
    public async Task CheckStandardsHoldTheirItemsAndDevicesAndAreKeptOnceUsed()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        var items = await Dev.Items(api, true);
        var std = Api.Unique("sd");
        Dev.Ok(await Dev.SaveCheckStandard(api, "Add", std, items));
        var found = (await Dev.Page(api, "DeviceCheckStandArdSearch", "code", ("checkstandcode", std), ("checkcontr", "Y"))).Single();
        Assert.Equal("点检标准" + std, (string)found["name"]);

        // The view is a POST with the code in the query string. Data keeps the items in their
        // sequence order.
        var view = Dev.Ok(await api.Post("api/DeviceManager/ViewDeviceCheckStanedSearch?checkstand_code=" + std));
        Assert.Equal(items, Dev.Codes(view["Data"]));
        Assert.Equal("部位" + items[1], (string)view["Data"][1]["chkdesc"]);
        // An update with one item replaces the whole list.
        Dev.Ok(await Dev.SaveCheckStandard(api, "Update", std, items[1]));
        Assert.Equal(new[] { items[1] }, Dev.Codes(Dev.Ok(await api.Post("api/DeviceManager/ViewDeviceCheckStanedSearch?checkstand_code=" + std))["Data"]));

        // The association tree has one node per workshop with its devices as children. flag marks
        // what is linked: before linking, the workshop and both devices are "N".
        var tree = Dev.Ok(await api.Get("api/DeviceManager/DeviceCheckStanedAssociationEqp?checkstand_code=" + std)).Single(w => (string)w["code"] == ws);
        Assert.Equal("N", (string)tree["flag"]);
        Assert.Equal(new[] { "N", "N" }, Dev.Codes(tree["children"], "flag"));
        Dev.Ok(await api.Post("api/DeviceManager/SaveDeviceCheckStanedAssociationEqp?checkstand_code=" + std, devices.Select(d => new { code = d, name = "" })));
        tree = Dev.Ok(await api.Get("api/DeviceManager/DeviceCheckStanedAssociationEqp?checkstand_code=" + std)).Single(w => (string)w["code"] == ws);
        Assert.Equal("Y", (string)tree["flag"]);
        // The tree may also show devices from other standards, so only children flagged "Y" are
        // compared, sorted by code.
        Assert.Equal(devices.OrderBy(d => d), tree["children"].Where(c => (string)c["flag"] == "Y").Select(c => (string)c["code"]).OrderBy(d => d));
        Assert.Equal("Y", (string)(await Dev.Page(api, "DeviceCheckStandArdSearch", "code", ("checkstandcode", std))).Single()["is_checkeqp"]);

        // The app save below needs document numbering to be set up.
        await Dev.CodeRules(api);
        Dev.Ok(await Dev.AppSave(api, true, devices[0], std, "OK", new[] { items[1] }));
        // The refusal message says that check records have already been made.
        Dev.Refused(await api.Post("api/DeviceManager/DeleteDeviceCheckStaned?checkstand_code=" + std), "已生成点检记录");
        var unused = Api.Unique("sd");
        Dev.Ok(await Dev.SaveCheckStandard(api, "Add", unused, items));
        Dev.Ok(await api.Post("api/DeviceManager/DeleteDeviceCheckStaned?checkstand_code=" + unused));
        // Viewing a deleted standard is refused with a "not found" message, which confirms the
        // delete.
        Dev.Refused(await api.Post("api/DeviceManager/ViewDeviceCheckStanedSearch?checkstand_code=" + unused), "无点检标准信息");
    }

    /// <summary>
    /// This mirrors the check standard test for maintenance, including the cycle stored on the
    /// standard.
    /// </summary>
    [Fact]
    public async Task MaintenanceStandardsHoldTheirItemsAndDevicesAndAreKeptOnceUsed()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        var items = await Dev.Items(api, false);
        var std = Api.Unique("sd");
        Dev.Ok(await Dev.SaveRepairStandard(api, "Add", std, "month", items));
        // The cycle sent at save time is stored as main_cycle.
        Assert.Equal("month", (string)(await Dev.Page(api, "DeviceRepairStandArdSearch", "code", ("repairstandname", "保养标准" + std))).Single()["main_cycle"]);

        var view = Dev.Ok(await api.Post("api/DeviceManager/ViewDeviceRepairStanedSearch?repairstand_code=" + std));
        Assert.Equal(items, Dev.Codes(view["Data"]));
        Assert.Equal("部位" + items[0], (string)view["Data"][0]["chk_desc"]);
        // The update changes both the cycle and the item list, as the next three lines check.
        Dev.Ok(await Dev.SaveRepairStandard(api, "Update", std, "week", items[0]));
        view = Dev.Ok(await api.Post("api/DeviceManager/ViewDeviceRepairStanedSearch?repairstand_code=" + std));
        Assert.Equal("week", (string)view["repaircycle"]);
        Assert.Equal(new[] { items[0] }, Dev.Codes(view["Data"]));

        Dev.Ok(await api.Post("api/DeviceManager/SaveDeviceRepairStanedAssociationEqp?repairstand_code=" + std, devices.Select(d => new { code = d, name = "" })));
        var tree = Dev.Ok(await api.Get("api/DeviceManager/DeviceRepairStanedAssociationEqp?repairstand_code=" + std)).Single(w => (string)w["code"] == ws);
        Assert.Equal("Y", (string)tree["flag"]);
        // Both devices are linked at once, so both children show "Y".
        Assert.Equal(new[] { "Y", "Y" }, Dev.Codes(tree["children"], "flag"));
        Assert.Equal("Y", (string)(await Dev.Page(api, "DeviceRepairStandArdSearch", "code", ("repairstandcode", std))).Single()["is_repaireqp"]);

        await Dev.CodeRules(api);
        Dev.Ok(await Dev.AppSave(api, false, devices[1], std, "OK", new[] { items[0] }));
        Dev.Refused(await api.Post("api/DeviceManager/DeleteDeviceRepairStaned?repairstand_code=" + std), "已生成保养记录");
        var unused = Api.Unique("sd");
        Dev.Ok(await Dev.SaveRepairStandard(api, "Add", unused, "day", items));
        Dev.Ok(await api.Post("api/DeviceManager/DeleteDeviceRepairStaned?repairstand_code=" + unused));
        Dev.Refused(await api.Post("api/DeviceManager/ViewDeviceRepairStanedSearch?repairstand_code=" + unused), "无保养标准信息");
    }

    /// <summary>
    /// A device linked to one check standard is not offered to another, and saving an empty list
    /// for the first standard frees it.
    /// </summary>
    [Fact]
    public async Task ADeviceLinkedToOneStandardIsNotOfferedToAnotherAndAnEmptySaveUnlinks()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        var (first, _) = await Dev.Standard(api, true, devices[0]);
        // This second standard has no linked devices.
        var (second, _) = await Dev.Standard(api, true);
        // Only devices[1] is offered, because devices[0] already belongs to the first standard.
        var offered = Dev.Ok(await api.Get("api/DeviceManager/DeviceCheckStanedAssociationEqp?checkstand_code=" + second)).Single(w => (string)w["code"] == ws)["children"];
        Assert.Equal(new[] { devices[1] }, Dev.Codes(offered));

        // The body is the text "[]", and sending it unlinks every device from the first standard.
        Dev.Ok(await api.Post("api/DeviceManager/SaveDeviceCheckStanedAssociationEqp?checkstand_code=" + first, "[]"));
        Assert.Equal("N", (string)(await Dev.Page(api, "DeviceCheckStandArdSearch", "code", ("checkstandcode", first))).Single()["is_checkeqp"]);
        offered = Dev.Ok(await api.Get("api/DeviceManager/DeviceCheckStanedAssociationEqp?checkstand_code=" + second)).Single(w => (string)w["code"] == ws)["children"];
        // Once freed, both devices are offered again. The order is not checked, so both sides are
        // sorted.
        Assert.Equal(devices.OrderBy(d => d), Dev.Codes(offered).OrderBy(d => d));
    }

    /// <summary>
    /// App checks appear in the check ledger and its item detail, and the export can be filtered.
    /// </summary>
    [Fact]
    public async Task CheckLedgerListsTheAppsChecksWithTheirItemsAndExportsThem()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        var (std, items) = await Dev.Standard(api, true, devices);
        await Dev.CodeRules(api);
        // devices[0] is checked first, with result OK.
        Dev.Ok(await Dev.AppSave(api, true, devices[0], std, "OK", items));
        // devices[1] is checked second, with result NG by a different user, so later filters can
        // pick it out.
        Dev.Ok(await Dev.AppSave(api, true, devices[1], std, "NG", items, "检查员乙"));

        // The date range "today~today" uses the local clock, so it matches records saved during
        // this test run.
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        // Rows are sorted by djwo. Devices match the save order only because the first save gets
        // the lower document number.
        var rows = await Dev.Page(api, "DeviceCheckTakeSearch", "djwo", ("wkshopcode", ws), ("checkdate", today + "~" + today));
        Assert.Equal(devices, Dev.Codes(rows, "eqp_code"));
        Assert.Equal(("点检标准" + std, "检查员乙", "NG"), ((string)rows[1]["stanedname"], (string)rows[1]["chk_user"], (string)rows[1]["chk_result"]));
        // The user filter "乙" matches part of the name, so it finds only the second check.
        Assert.Equal(new[] { devices[1] }, Dev.Codes(await Dev.Page(api, "DeviceCheckTakeSearch", "djwo", ("wkshopcode", ws), ("checkuser", "乙")), "eqp_code"));
        // A range in the past finds nothing, which shows the date filter is applied.
        Assert.Empty(await Dev.Page(api, "DeviceCheckTakeSearch", "djwo", ("wkshopcode", ws), ("checkdate", "2000-01-01~2000-01-02")));

        var djwo = (string)rows[1]["djwo"];
        var sub = Dev.Ok(await api.Get("api/DeviceManager/DeviceCheckSubTakeSearch?djwo=" + djwo));
        Assert.Equal(items, Dev.Codes(sub, "itemcode"));
        // The second item's value is its index plus 7, so it reads "8". Its result is the header's
        // NG.
        Assert.Equal(("NG", "8"), ((string)sub[1]["result"], (string)sub[1]["chk_value"]));

        // The export is filtered to one device: one header row and one row per item, which makes 3
        // rows.
        var sheet = await Dev.Workbook(api, await api.Get("api/DeviceManager/DeviceCheckTakeOutExcel?" + Api.Query(("wkshopcode", ws), ("eqpcode", devices[1]))));
        Assert.Equal(new[] { "点检单号", "生产车间", "设备编号" }, sheet[0][..3]);
        Assert.Equal(3, sheet.Count);
        Assert.Contains(sheet, r => r[0] == djwo && r[2] == devices[1]);
        // The item code column is found by its header text instead of a fixed position.
        Assert.Equal(items, sheet.Skip(1).Select(r => r[Array.IndexOf(sheet[0], "点检部位编码")]).OrderBy(c => c));
        var both = await Dev.Workbook(api, await api.Get("api/DeviceManager/DeviceCheckTakeOutExcel?" + Api.Query(("wkshopcode", ws))));
        Assert.Equal(2, both.Count(r => r[1] == "组织" + ws)); // the one workshop, on each check
    }

    /// <summary>
    /// Maintenance saved from the app appears in the maintenance ledger, its item detail and a
    /// filtered export.
    /// </summary>
    [Fact]
    public async Task MaintenanceLedgerListsTheAppsMaintenanceWithItsItemsAndExportsIt()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        var (std, items) = await Dev.Standard(api, false, devices);
        await Dev.CodeRules(api);
        Dev.Ok(await Dev.AppSave(api, false, devices[0], std, "OK", items));
        Dev.Ok(await Dev.AppSave(api, false, devices[1], std, "NG", items));

        var today = DateTime.Now.ToString("yyyy-MM-dd");
        // Rows are sorted by bywo, so the save order matches the device order.
        var rows = await Dev.Page(api, "DeviceRepairTakeSearch", "bywo", ("wkshopcode", ws), ("repairdate", today + "~" + today));
        Assert.Equal(devices, Dev.Codes(rows, "eqp_code"));
        Assert.Equal(("保养标准" + std, "month"), ((string)rows[0]["stanedname"], (string)rows[0]["maint_cyc"]));
        // Only devices[1] was saved with result NG.
        var ng = (await Dev.Page(api, "DeviceRepairTakeSearch", "bywo", ("wkshopcode", ws), ("repairresult", "NG"))).Single();
        Assert.Equal(devices[1], (string)ng["eqp_code"]);

        var sub = Dev.Ok(await api.Get("api/DeviceManager/DeviceRepairSubTakeSearch?bywo=" + ng["bywo"]));
        Assert.Equal(items, Dev.Codes(sub, "itemcode"));
        Assert.Equal("NG", (string)sub[0]["result"]);

        var sheet = await Dev.Workbook(api, await api.Get("api/DeviceManager/DeviceRepairTakeOutExcel?" + Api.Query(("wkshopcode", ws), ("repairresult", "NG"))));
        Assert.Equal("保养单号", sheet[0][0]);
        // Column 6 of the export holds the maintenance cycle, here "month".
        Assert.Contains(sheet, r => r[0] == (string)ng["bywo"] && r[2] == devices[1] && r[6] == "month");
        // Every data row holds an item of the NG maintenance, so the item codes come back sorted.
        Assert.Equal(items, sheet.Skip(1).Select(r => r[Array.IndexOf(sheet[0], "保养部位编码")]).OrderBy(c => c));
        var both = await Dev.Workbook(api, await api.Get("api/DeviceManager/DeviceRepairTakeOutExcel?" + Api.Query(("wkshopcode", ws))));
        Assert.Equal(2, both.Count(r => r[1] == "组织" + ws)); // the one workshop, on each maintenance
    }

    /// <summary>
    /// A request, its repair and its verification each appear in the repair ledger, its detail and
    /// the export.
    /// </summary>
    [Fact]
    public async Task RepairLedgerFollowsRequestRepairAndVerificationAndExportsIt()
    {
        var api = await Api.Admin();
        var (ws, devices) = await Dev.Devices(api);
        await Dev.CodeRules(api);
        var repairs = new List<string>();
        // The first device's request has source D and the second's has source A, so the two
        // fault-source names can be told apart.
        foreach (var d in devices) repairs.Add(await Dev.Repaired(api, d, ws, d == devices[0] ? "D" : "A"));

        var today = DateTime.Now.ToString("yyyy-MM-dd");
        // Every user and date filter is set at once, and each must match the records made above.
        var rows = await Dev.Page(api, "DeviceUpdateSearch", "repair_code", ("wkshopcode", ws), ("reportuser", "报修员"), ("repairuser", "维修员"),
            ("vrifcatuser", "验证员"), ("reportdate", today + "~" + today), ("repairdate", today + "~" + today), ("vrifcatdate", today + "~" + today));
        Assert.Equal(repairs, Dev.Codes(rows, "repair_code"));
        // Verification with "OK" is shown as "通过" in verify_result.
        Assert.Equal((devices[1], "通过", "组织" + ws), ((string)rows[1]["eqp_code"], (string)rows[1]["verify_result"], (string)rows[1]["wksp_name"]));
        Assert.Empty(await Dev.Page(api, "DeviceUpdateSearch", "repair_code", ("wkshopcode", ws), ("repairdate", "2000-01-01~2000-01-02")));

        // data1 holds the reported fault, and data2 holds the repair work.
        var sub = Dev.Ok(await api.Get("api/DeviceManager/DeviceUpdateSubSearch?repair_code=" + repairs[1]));
        Assert.Equal(("设备点检", "漏油"), ((string)sub["data1"]["faultsource"], (string)sub["data1"]["faultdescr"]));
        // The request photo is stored under /DeviceImage/image1/, and the repair photo under
        // image2.
        Assert.StartsWith("/DeviceImage/image1/", (string)sub["data1"]["faultimage"].Single()["img1url"]);
        // Source D is shown as "手工创建", and source A as "设备点检".
        Assert.Equal("手工创建", (string)Dev.Ok(await api.Get("api/DeviceManager/DeviceUpdateSubSearch?repair_code=" + repairs[0]))["data1"]["faultsource"]);
        Assert.Equal(("换密封圈", "密封圈", "N"), ((string)sub["data2"]["repaircontent"], (string)sub["data2"]["repairpart"], (string)sub["data2"]["isstoprepair"]));
        Assert.StartsWith("/DeviceImage/image2/", (string)sub["data2"]["repairimage"].Single()["img2url"]);

        var sheet = await Dev.Workbook(api, await api.Get("api/DeviceManager/DeviceUpdateOutExcel?" + Api.Query(("wkshopcode", ws))));
        Assert.Equal(new[] { "维修单号", "所属车间", "设备编码" }, sheet[0][..3]);
        Assert.Equal(repairs.OrderBy(r => r), sheet.Skip(1).Select(r => r[0]).OrderBy(r => r));
        // The last column of the first data row holds the verification result.
        Assert.Equal("通过", sheet[1][^1]);
    }
}
