/*
 * The ERP sync tests write rows straight into the T8ERP_* tables with Api.Sql, run the ErpSyncMes
 * routes, and read the copied records back through the MES list endpoints. The print tests build a
 * work order with Make, then check the print data and the Print/Rework.txt file that PrintOrder
 * writes. The database and that print file are shared state, so each test keeps its records apart
 * with a prefix from Api.Unique.
 */
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>ERP sync (api/ErpSyncMes) and order print data and printing (api/GridReport).</summary>
public class ErpSyncGridReportTests
{
    /// <summary>
    /// SyncAll calls these sync routes one after another in this order.
    /// </summary>
    private static readonly string[] Syncs =
        { "SeaveSearchUnit", "SeaveSearchInventoryClass", "SeaveSearchInventory", "SeaveSearchWhareHouseLocation", "SeaveSearchPartner", "SeaveSearchErpOrder" };

    private static Task<JToken> Sync(Api api, string route) => api.Post("api/ErpSyncMes/" + route);

    /// <summary>
    /// The loop stops at the first failing route, and the route name is put in front of the
    /// server's message.
    /// </summary>
    private static async Task SyncAll(Api api)
    {
        foreach (var route in Syncs)
        {
            var answer = await Sync(api, route);
            Assert.True((string)answer["code"] == "200", route + ": " + answer["Message"]);
        }
    }

    /// <summary>
    /// The paging parameters are added with "&amp;", so every path must already contain a query,
    /// which is why the unit search passes "?x=".
    /// </summary>
    private static async Task<JArray> List(Api api, string path, string prop) =>
        (JArray)(await api.Get(path + "&page=1&rows=100000&prop=" + prop + "&order=asc"))["data"];

    /// <summary>
    /// An ERP order is written straight into its table with fixed dates and a blank department.
    /// </summary>
    private static void ErpMo(string mo, string part, decimal qty, string wh) =>
        Api.Sql("insert into T8ERP_MO (mo_code, inv_code, mo_qty, dept_code, wh_code, plan_start_date, plan_end_date, maker, create_date) values (@mo, @part, @qty, '', @wh, '2024-03-01', '2024-03-10', 'erp', '2024-02-28')",
            new { mo, part, qty, wh });

    [Fact]
    public async Task ErpSyncCopiesTheErpRecordsIntoTheMesAndASecondSyncUpdatesWithoutDuplicates()
    {
        var api = await Api.Admin();
        var p = Api.Unique("e");
        // Each run makes two of every record. Record 1 and record 2 differ in class type (YCL or
        // CP) and partner flags.
        foreach (var i in new[] { 1, 2 })
        {
            Api.Sql("insert into T8ERP_Unit values (@c, @n, @i, '四舍五入')", new { c = p + "U" + i, n = "单位" + i, i });
            Api.Sql("insert into T8ERP_InventoryClass values (@c, @n, @t)", new { c = p + "C" + i, n = "分类" + i, t = i == 1 ? "YCL" : "CP" });
            Api.Sql("insert into T8ERP_Inventory values (@c, @n, 'S', @u, 'YCL', @k, @w, 100, 10)", new { c = p + "P" + i, n = "物料" + i, u = p + "U" + i, k = p + "C" + i, w = p + "W" + i });
            Api.Sql("insert into T8ERP_Warehouse values (@c, @n, '')", new { c = p + "W" + i, n = "仓库" + i });
            Api.Sql("insert into T8ERP_Position values (@c, @n, '', @w)", new { c = p + "L" + i, n = "库位" + i, w = p + "W" + i });
            // The flags s and o map to the partner types. Record 1 (s=1, o=0) reads back as
            // "WG::", and record 2 (s=0, o=1) as ":WX:KH".
            Api.Sql("insert into T8ERP_Partner values (@c, @n, @s, @o, @o, '张三', '123', '地址')", new { c = p + "B" + i, n = "伙伴" + i, s = i == 1 ? 1 : 0, o = i == 1 ? 0 : 1 });
            ErpMo(p + "MO" + i, p + "P" + i, 10 * i, p + "W" + i);
        }
        // An Api that has not logged in gets the authentication failure message.
        Assert.Equal("身份验证失败,请重新登录!", (string)(await Sync(new Api(), "SeaveSearchUnit"))["Message"]);

        // The ERP rows are changed between two syncs. The lists must then show the new names and
        // still hold exactly two rows per prefix.
        await SyncAll(api);
        Api.Sql("update T8ERP_Unit set unit_name = '千克' where unit_code = @c", new { c = p + "U2" });
        Api.Sql("update T8ERP_Partner set partner_name = '新伙伴' where partner_code = @c", new { c = p + "B2" });
        await SyncAll(api);

        // The unit search has no code filter here, so rows are filtered by prefix in the test.
        var units = (await List(api, "api/ProductModel/UomSearch?x=", "code")).Where(u => ((string)u["code"]).StartsWith(p)).ToList();
        Assert.Equal(new[] { "单位1", "千克" }, units.Select(u => (string)u["name"]));
        var types = await List(api, "api/ProductModel/MaterialTypeSearch?materialtypecode=" + p, "code");
        Assert.Equal(new[] { "原材料:分类1", "成品:分类2" }, types.Select(t => t["stockname"] + ":" + t["name"]));
        var parts = await List(api, "api/ProductModel/InventoryFileSelect?partcode=" + p, "partcode");
        Assert.Equal(new[] { "物料1:单位1:分类1:仓库1", "物料2:千克:分类2:仓库2" },
            parts.Select(m => $"{m["partname"]}:{m["uom_name"]}:{m["materialtypename"]}:{m["stck_name"]}"));
        Assert.Equal(2, (await List(api, "api/MaterialManager/WareHouseDefSearch?warehousecode=" + p, "code")).Count);
        var locations = await List(api, "api/MaterialManager/StorageDefSearch?storagecode=" + p, "code");
        Assert.Equal(new[] { "库位1:仓库1", "库位2:仓库2" }, locations.Select(l => l["name"] + ":" + l["stock_name"]));
        var partners = await List(api, "api/BasicSetting/CurrentUnitSearch?cuntUnitCode=" + p, "code");
        Assert.Equal(new[] { "伙伴1:WG::", "新伙伴::WX:KH" }, partners.Select(c => $"{c["name"]}:{c["mtype"]}:{c["btype"]}:{c["htype"]}"));
        var orders = await List(api, "api/ProductionManagement/ErpOrderSearch?erpordercode=" + p, "wo");
        Assert.Equal(new[] { "NEW:物料1:10:仓库1", "NEW:物料2:20:仓库2" },
            orders.Select(o => $"{o["status"]}:{o["partname"]}:{(decimal)o["qty"]:0}:{o["stck_name"]}"));
    }

    /// <summary>
    /// The second sync refreshes order 1 from the ERP, while order 2 keeps its values because 4
    /// were released from it.
    /// </summary>
    [Fact]
    public async Task ErpOrderSyncRefreshesOnlyOrdersNothingWasReleasedFrom()
    {
        var api = await Api.Admin();
        var p = Api.Unique("o");
        ErpMo(p + "1", "A", 10, "W");
        ErpMo(p + "2", "A", 10, "W");
        Assert.Equal("200", (string)(await Sync(api, "SeaveSearchErpOrder"))["code"]);
        // The release from order 2 is what protects it from the refresh.
        await Make.Release(await Api.Admin(), p + "2", "A", "", 4);
        Api.Sql("update T8ERP_MO set mo_qty = 30 where mo_code like @p", new { p = p + "%" });
        Assert.Equal("200", (string)(await Sync(api, "SeaveSearchErpOrder"))["code"]);

        var orders = await List(api, "api/ProductionManagement/ErpOrderSearch?erpordercode=" + p, "wo");
        // Order 1 takes the new quantity 30 with status NEW, while order 2 keeps 10 and its
        // released 4.
        Assert.Equal(new[] { "NEW:30:0", "CREATING:10:4" }, orders.Select(o => $"{o["status"]}:{(decimal)o["qty"]:0}:{(decimal)o["relse_qty"]:0}"));
    }

    /// <summary>A work order of 30 on a route of two steps (api/ProductModel, api/ProductionManagement), returns its code.</summary>
    private static async Task<string> NewOrder()
    {
        // Every code comes from one prefix p. The order code is p itself, and the ERP order is
        // p+"MO".
        var api = await Api.Admin(); var p = Api.Unique("g");
        await Make.Part(api, p + "P", "齿轮", "G-1");
        await Make.Step(api, p + "S1", "下料", "Z"); await Make.Step(api, p + "S2", "车削", "Z");
        await Make.Route(api, p + "R", "齿轮路线", null, p + "S1", p + "S2");
        Dev.Ok(await Make.Order(api, p, p + "P", 30, p + "R", "", p + "MO"));
        return p;
    }

    [Fact]
    public async Task OrderPrintDataListsTheOrdersStepsWithItsMaterialAndRoute()
    {
        // The print endpoints are called without logging in, and the user name travels in the
        // request.
        var api = new Api();
        var wo = await NewOrder();
        var byQuery = await api.Post("api/GridReport/MesOrderPrintSearch?" + Api.Query(("username", "admin"), ("mesordercode", wo)));
        var byBody = await api.Post("api/GridReport/MesOrderPrintSearch1", new { username = "张三", mesordercode = wo });
        // The query form and the body form must give the same rows, each tagged with the user name
        // that was passed in.
        foreach (var (answer, user) in new[] { (byQuery, "admin"), (byBody, "张三") })
        {
            Assert.Equal("200", (string)answer["code"]);
            var rows = (JArray)answer["data"]["recordset"];
            // Each step's QR value is the order code and the step code joined by ";".
            Assert.Equal(new[] { $"1:{wo}S1:下料:{wo};{wo}S1", $"2:{wo}S2:车削:{wo};{wo}S2" },
                rows.OrderBy(r => (int)r["seq"]).Select(r => $"{r["seq"]}:{r["stepcode"]}:{r["stepname"]}:{r["stepqrcode"]}"));
            Assert.All(rows, r => Assert.Equal($"{wo}MO:{wo}P:齿轮:齿轮路线:30:{user}",
                $"{r["m_po"]}:{r["partcode"]}:{r["partname"]}:{r["routename"]}:{(decimal)r["orderqty"]:0}:{r["lm_user"]}"));
        }
        var unknown = await api.Post("api/GridReport/MesOrderPrintSearch1", new { username = "admin", mesordercode = wo + "x" });
        Assert.Equal("300", (string)unknown["code"]);
        Assert.Equal("无生产任务数据！", (string)unknown["Message"]);
    }

    [Fact]
    public async Task PrintOrderPrintsTheOrderWithRework_frxAndAnUnknownOrderPrintsNothing()
    {
        var api = new Api();
        var wo = await NewOrder();
        // A raw HttpClient call is used so the status code can be checked. PrintOrder writes
        // Print/Rework.txt, which is then fetched.
        var print = await api.Http.PostAsync("api/GridReport/PrintOrder",
            new StringContent(new JObject { ["username"] = "admin", ["mesordercode"] = wo }.ToString(), System.Text.Encoding.UTF8, "application/json"));
        Assert.True(print.IsSuccessStatusCode);
        // The file is split on "\n" with "\r" trimmed. It must hold four lines: a title, the
        // column headers and the two steps.
        var lines = (await api.Http.GetStringAsync("Print/Rework.txt")).TrimEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        Assert.Equal(4, lines.Length);
        Assert.StartsWith($"生产任务单\t工单号：{wo}\t工艺路线：齿轮路线\t工单数量：30.0000\t产品编码：{wo}P\t产品名称：齿轮\t产品规格：G-1\t打印人：admin\t", lines[0]);
        Assert.Equal("序号\t工序编码\t工序名称\t计划数量\t良品数量\t不良数量\t工序二维码", lines[1]);
        // The step lines are compared after an ordinal sort, so their order in the file is not
        // checked. Good and bad quantities are empty.
        Assert.Equal(new[] { $"1\t{wo}S1\t下料\t30.0000\t\t\t{wo};{wo}S1", $"2\t{wo}S2\t车削\t30.0000\t\t\t{wo};{wo}S2" }, lines[2..].OrderBy(l => l, StringComparer.Ordinal));

        var unknown = await api.Http.PostAsync("api/GridReport/PrintOrder",
            new StringContent(new JObject { ["username"] = "admin", ["mesordercode"] = wo + "x" }.ToString(), System.Text.Encoding.UTF8, "application/json"));
        // An unknown order fails, and the file still holds the earlier print for this order, so
        // nothing new was written.
        Assert.False(unknown.IsSuccessStatusCode);
        Assert.Contains($"工单号：{wo}\t", await api.Http.GetStringAsync("Print/Rework.txt"));
    }
}
