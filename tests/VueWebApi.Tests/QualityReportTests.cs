/*
 * Builds one shared production history once through the public API, then checks that the quality
 * pages and the reports read it back correctly. MakeShop sets up users, a supplier, a part, steps,
 * defects, a route, piece prices, inspection items and a standard. It then runs an order of 100
 * through reports, NG handling, outsourcing, inspection and verification. Every test awaits the
 * lazy shop, so the first test to run triggers that setup and later tests reuse the same records.
 * The helpers page searches, sort values, compute a date window and turn exported workbooks into
 * rows keyed by header.
 */
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>api/QualityManagement (defect codes, inspection items, standards and results) and api/ReportManager
/// (outsourcing, team and personal pay, defects, repairs), over records made through api/ProductionManagement.</summary>
public class QualityReportTests
{
    /// <summary>
    /// Route prefixes: Q is for quality management, R is for the report manager, and PM is for
    /// production management, which creates the records the reports read.
    /// </summary>
    const string Q = "api/QualityManagement/", R = "api/ReportManager/", PM = "api/ProductionManagement/";

    /// <summary>One order of 100 of part P on route S1 (in-house, first), S2 (outsourced to C), S3 (in-house, last), on device E
    /// of workshop Ws, reported by the users U1/U2 of group G with the defects D1/D2, its NG handled, inspected against
    /// standard CS of items I1/I2, and reports verified: the records the reports read.</summary>
    public sealed record Shop(string X, string Ws, string E)
    {
        /// <summary>
        /// Every code is the prefix X plus a fixed suffix, so tests can filter searches by X and
        /// match only this shop's rows.
        /// </summary>
        public string Wo => X + "WO"; public string P => X + "P"; public string Rt => X + "R"; public string S1 => X + "S1";
        public string S2 => X + "S2"; public string S3 => X + "S3"; public string C => X + "C"; public string G => X + "G";
        public string U1 => X + "U1"; public string U2 => X + "U2"; public string D1 => X + "D1"; public string D2 => X + "D2";
        public string I1 => X + "I1"; public string I2 => X + "I2"; public string CS => X + "CS";
    }

    /// <summary>
    /// Lazy is thread-safe by default, so MakeShop runs once and its Task is shared; every test
    /// that awaits shop.Value sees the same records.
    /// </summary>
    static readonly Lazy<Task<Shop>> shop = new(MakeShop);

    static async Task<Shop> MakeShop()
    {
        var api = await Api.Admin();
        // One device is requested, and it comes with its workshop; the shop keeps the workshop and
        // the first device.
        var (ws, devices) = await Dev.Devices(api, 1);
        // The prefix also goes into most names ("零件"+X and so on), which lets name filters and
        // EndsWith checks pick out this shop.
        var s = new Shop(Api.Unique("qr"), ws, devices[0]);
        // users, group and supplier (api/BasicSetting)
        await Make.Group(api, s.G, "班组" + s.X, (s.U1, "工人一" + s.X), (s.U2, "工人二" + s.X));
        await Make.Supplier(api, s.C, "外协" + s.X);
        // part, steps with their devices and defects, route, piece prices (api/ProductModel)
        await Make.Part(api, s.P, "零件" + s.X, "规格" + s.X);
        Dev.Ok(await Make.Defect(api, "Add", s.D1, "划伤" + s.X, ""));
        Dev.Ok(await Make.Defect(api, "Add", s.D2, "变形" + s.X, ""));
        // S2 is passed the supplier C where S1 and S3 are passed the device E; the type letter
        // differs to match.
        foreach (var (step, name, type, eqp) in new[] { (s.S1, "下料", "Z", s.E), (s.S2, "电镀", "W", s.C), (s.S3, "装配", "Z", s.E) })
            await Make.Step(api, step, name + s.X, type, eqp);
        // Only S1 gets the defects D1 and D2, which its first report names below.
        await Make.StepDefects(api, s.S1, s.D1, s.D2);
        await Make.Route(api, s.Rt, "路线" + s.X, s.P, s.S1, s.S2, s.S3);
        // S1 and S3 get piece prices of 1.5 and 2.5, and the pay reports multiply good quantities
        // by these. S2 has none.
        foreach (var (step, price) in new[] { (s.S1, "1.5"), (s.S3, "2.5") })
            await Make.BeatRate(api, s.P, s.Rt, step, s.E, s.Ws, "60", price);
        // inspection items and a standard (this area)
        Dev.Ok(await Make.Item(api, "Add", s.I1, "尺寸", ""));
        Dev.Ok(await Make.Item(api, "Add", s.I2, "外观", ""));
        // The standard lists I1 then I2; the inspections below send their results in that same
        // order.
        Dev.Ok(await Make.Standard(api, "Add", s.CS, "标准" + s.X, (s.I1, "量尺寸"), (s.I2, "看外观")));

        // the order, its steps reported, NG handled, outsourced and inspected (api/ProductionManagement)
        Dev.Ok(await Make.Order(api, s.Wo, s.P, 100, s.Rt, s.Ws));
        Task<JToken> Start(int seq, string step) => Make.Start(api, s.Wo, s.P, seq, step, s.E);
        Task<JToken> Report(int seq, string step, int good, int ng, string users, string bad) => Make.Report(api, s.Wo, s.P, seq, step, s.E, s.G, users, good, ng, bad);
        Dev.Ok(await Start(1, s.S1));
        // The first S1 report has 60 good and 4 NG, and both defects are named in it. The defect
        // report therefore shows D1 and D2 each with quantity 4.
        Dev.Ok(await Report(1, s.S1, 60, 4, s.U1, s.D1 + ";" + s.D2));
        // The second S1 report has 30 good. It is the one that gets verified, so personal pay for
        // S1 is 30 × 1.5 = 45.
        Dev.Ok(await Report(1, s.S1, 30, 0, s.U1, ""));
        // Loads the NG lines of one order step, keyed "order;step", from data2. The callback's
        // (repair, bad) pair is written onto each line, and all lines are posted back in one save.
        async Task Handle(string step, Func<JToken, (int, int)> qty)
        {
            var lines = (JArray)Dev.Ok(await api.Get(PM + "MesOrderNgSubStepSearch?" + Api.Query(("orderstepqrcode", s.Wo + ";" + step))))["data2"];
            // The tuple assignment writes both fields through the JObject indexer; the ints
            // convert implicitly to JToken values.
            foreach (JObject line in lines) (line["repair_qty"], line["bad_qty"]) = qty(line);
            Dev.Ok(await api.Post(PM + "EditOrderNgStepSeave?username=admin", new { Data = lines }));
        }
        // At S1, the D1 line gets 2 repaired and 1 scrapped, and the D2 line gets 1 repaired and 0
        // scrapped. The repair report expects exactly these.
        await Handle(s.S1, l => (string)l["defect_code"] == s.D1 ? (2, 1) : (1, 0));
        // Two sendings of 50 and 40 go to the supplier; the outsourcing report shows fqty 90,
        // their sum, on each sending row.
        foreach (var qty in new[] { 50, 40 }) Dev.Ok(await Make.Out(api, s.Wo, s.P, 2, s.S2, s.C, s.U1, qty));
        // The receipt has 80 good and 5 NG, all of defect D1. That gives D1 a second defect row,
        // with style S and quantity 5.
        Dev.Ok(await Make.In(api, s.Wo, s.P, 2, s.S2, s.C, s.U2, 80, 5, s.D1));
        // Every NG line of S2 becomes 3 repaired and 2 scrapped. The receipt row then shows sqty
        // 83 (80 + 3), ng_qty 0 and bad_qty 2.
        await Handle(s.S2, l => (3, 2));
        // S3 needs a start before its report, like S1; S2 has none because it goes by sending and
        // receipt.
        Dev.Ok(await Start(3, s.S3));
        // Both users are named on the 70 good pieces. Team pay gives 70 × 2.5 = 175 once, and
        // personal pay gives 175 to each user.
        Dev.Ok(await Report(3, s.S3, 70, 0, s.U1 + ";" + s.U2, ""));
        // S1 is inspected as a FirstCheck with result OK, and S3 as an EndCheck with result NG.
        // The second item, I2, takes the overall result, while I1 is OK on both.
        foreach (var (step, type, result) in new[] { (s.S1, "FirstCheck", "OK"), (s.S3, "EndCheck", "NG") })
            Dev.Ok(await api.Post(PM + "SaveMesOrderStepCheckItem", new
            {
                mesordercode = s.Wo, partcode = s.P, stepcode = step, checkstanedcode = s.CS, checkusercode = s.U1, checktypecode = type,
                checkresult = result, checkdescr = "检" + type, checkqty = "5",
                data = new[] { (s.I1, "尺寸", "OK"), (s.I2, "外观", result) }.Select((i, n) => new { seq = (n + 1).ToString(), code = i.Item1, name = i.Item2, descr = "", checkresult = i.Item3 })
            }));
        // the second report of S1 and the report of S3 are verified
        var reports = Dev.Ok(await api.Get(PM + "MesOrderStepVerifySearch?" + Api.Query(("wo_code", s.Wo), ("verify", "N"), ("page", 1), ("rows", 50), ("prop", "sbid"), ("order", "asc"))))
            .Skip(1).Select(r => r.ToObject<Dictionary<string, string>>()).Select(r => new Dictionary<string, string>(r)
            {
                ["report_dvalue"] = "0", ["ng_dvalue"] = "0", ["bad_dvalue"] = "0", ["badmoney_dvalue"] = "0", ["flw_type"] = r["flwtype"], ["unprice"] = r["unprice"] ?? "0", ["bad_money"] = "0"
            }).ToArray();
        // The rows are sorted by sbid, and the earliest one is skipped, so the first S1 report (60
        // good) stays unverified. Each remaining row is copied with its d-values and bad money set
        // to zero, flwtype is copied into flw_type, and a null unprice becomes "0".
        Assert.Equal(3, reports.Length);
        Dev.Ok(await api.Post(PM + "MesOrderStepVerifySeave", reports));
        // Lazy caches this Shop, so any later await returns it without posting again.
        return s;
    }

    /// <summary>Rows of a paged search, all on one page.</summary>
    static async Task<JArray> Page(Api api, string route, string prop, params (string, object)[] args) =>
        (JArray)Dev.Ok(await api.Get(route + "?" + Api.Query(args.Concat(new (string, object)[] { ("page", 1), ("rows", 1000), ("prop", prop), ("order", "asc") }).ToArray())));

    /// <summary>
    /// A row missing the field yields null in that place rather than failing.
    /// </summary>
    static string[] Col(IEnumerable<JToken> rows, string field) => rows.Select(r => (string)r[field]).ToArray();

    /// <summary>A date range (from~to) round today, as the reports' date pickers send it.</summary>
    static string Days => $"{DateTime.Today.AddDays(-1):yyyy-MM-dd}~{DateTime.Today.AddDays(1):yyyy-MM-dd}";

    /// <summary>The same values in any order.</summary>
    static void Same(IEnumerable<string> expected, IEnumerable<string> actual) =>
        Assert.Equal(expected.OrderBy(c => c, StringComparer.Ordinal), actual.OrderBy(c => c, StringComparer.Ordinal));

    /// <summary>The rows of an exported workbook as maps of its header's names.</summary>
    static async Task<List<Dictionary<string, string>>> Export(Api api, string route, params (string, object)[] args)
    {
        // The first workbook row is the header. Each later row becomes a dictionary from header
        // name to cell, and a short row is padded with "". Header names must be distinct, because
        // ToDictionary rejects duplicate keys.
        var rows = await Dev.Workbook(api, await api.Get(route + "?" + Api.Query(args)));
        return rows.Skip(1).Select(r => rows[0].Select((h, i) => (h, v: i < r.Length ? r[i] : "")).ToDictionary(c => c.h, c => c.v)).ToList();
    }

    // ============================== quality management ==============================

    [Fact]
    public async Task DefectCodesAreKeptSearchedAndDeletedWhileNoReportNamesThem()
    {
        // x keeps this test's codes apart from the shop's, so a search by x finds only the two
        // made here.
        var api = await Api.Admin(); var s = await shop.Value; var x = Api.Unique("df");
        Dev.Ok(await Make.Defect(api, "Add", x + "1", "划伤", "表面"));
        Dev.Ok(await Make.Defect(api, "Add", x + "2", "变形", "弯曲"));
        Dev.Ok(await Make.Defect(api, "Update", x + "2", "变形改", "弯曲改"));
        var rows = await Page(api, Q + "DedectSearch", "code", ("defectcode", x));
        Assert.Equal(new[] { x + "1", x + "2" }, Col(rows, "code"));
        // rows[1] is x+"2", because the page sorts by code. lm_user is expected to show the name
        // of the admin who made the update.
        Assert.Equal(("变形改", "弯曲改", "管理员"), ((string)rows[1]["name"], (string)rows[1]["descr"], (string)rows[1]["lm_user"]));
        // Only x+"2" has a description containing "改", so the three filters together narrow the
        // result to it.
        Assert.Equal(new[] { x + "2" }, Col(await Page(api, Q + "DedectSearch", "code", ("defectcode", x), ("defectname", "变形"), ("defectdescr", "改")), "code"));

        // D2 is refused because the shop's first S1 report names it. The check below then shows
        // that D2 survives the refusal.
        Dev.Refused(await api.Post(Q + "DeleteDedect?defectcode=" + s.D2), "已生成报工缺陷记录");
        Dev.Ok(await api.Post(Q + "DeleteDedect?defectcode=" + x + "1"));
        Assert.Equal(new[] { x + "2" }, Col(await Page(api, Q + "DedectSearch", "code", ("defectcode", x)), "code"));
        Assert.Equal(new[] { s.D2 }, Col(await Page(api, Q + "DedectSearch", "code", ("defectcode", s.D2)), "code"));
    }

    [Fact]
    public async Task InspectionItemsAreKeptAndDeletedFromSearchesAndStandardsWhileNoInspectionNamesThem()
    {
        // Follows the same pattern as the defect test, applied to inspection items. It adds the
        // select list and the standards that hold the items.
        var api = await Api.Admin(); var s = await shop.Value; var x = Api.Unique("ci");
        Dev.Ok(await Make.Item(api, "Add", x + "1", "长度", "卡尺"));
        Dev.Ok(await Make.Item(api, "Add", x + "2", "宽度", "卡尺"));
        Dev.Ok(await Make.Item(api, "Update", x + "2", "宽度改", "千分尺"));
        var rows = await Page(api, Q + "StepCheckItemSearch", "code", ("itemcode", x));
        Assert.Equal(new[] { x + "1", x + "2" }, Col(rows, "code"));
        Assert.Equal(("宽度改", "千分尺", "管理员"), ((string)rows[1]["name"], (string)rows[1]["descr"], (string)rows[1]["lm_user"]));
        Assert.Equal(new[] { x + "2" }, Col(await Page(api, Q + "StepCheckItemSearch", "code", ("itemcode", x), ("itemname", "改"), ("itemdescr", "千分")), "code"));
        Assert.Equal(2, ((JArray)Dev.Ok(await api.Get(Q + "StepCheckItemSelect"))).Count(i => ((string)i["code"]).StartsWith(x)));

        // I2 was used in the shop's inspections, so the item cannot be deleted.
        Dev.Refused(await api.Post(Q + "DeleteStepCheckItem?checkitemcode=" + s.I2), "已生成检验记录");
        var std = Api.Unique("cs");
        Dev.Ok(await Make.Standard(api, "Add", std, "标准", (x + "1", "a"), (x + "2", "b")));
        // Deleting x+"1" succeeds even though the standard std lists it. The last assertion shows
        // the item is also dropped from that standard.
        Dev.Ok(await api.Post(Q + "DeleteStepCheckItem?checkitemcode=" + x + "1"));
        Assert.Equal(new[] { x + "2" }, Col(await Page(api, Q + "StepCheckItemSearch", "code", ("itemcode", x)), "code"));
        Assert.DoesNotContain(x + "1", Col(Dev.Ok(await api.Get(Q + "StepCheckItemSelect")), "code"));
        // EditStepCheckStanedSearch takes the standard's code in its defectcode parameter.
        Assert.Equal(new[] { x + "2" }, Col(Dev.Ok(await api.Post(Q + "EditStepCheckStanedSearch?defectcode=" + std))["Data"], "code"));
    }

    [Fact]
    public async Task InspectionStandardsKeepTheirItemsInOrderAndAreDeletedWhileNoInspectionUsesThem()
    {
        var api = await Api.Admin(); var s = await shop.Value; var x = Api.Unique("cs");
        foreach (var n in new[] { "1", "2" }) Dev.Ok(await Make.Item(api, "Add", x + "I" + n, "项" + n, ""));
        // Standard A is given I2 first and I1 second. The edit view returns them in that same
        // order, not sorted by code.
        Dev.Ok(await Make.Standard(api, "Add", x + "A", "甲" + x, (x + "I2", "先看"), (x + "I1", "后量")));
        Dev.Ok(await Make.Standard(api, "Add", x + "B", "乙" + x, (x + "I1", "量")));
        Assert.Equal(new[] { x + "A", x + "B" }, Col(await Page(api, Q + "StepCheckStanedSearch", "code", ("stanedcode", x)), "code"));
        // The name filter alone already picks B. The description filter relies on descriptions
        // beginning with "说明", as the edit view of A shows.
        Assert.Equal(new[] { x + "B" }, Col(await Page(api, Q + "StepCheckStanedSearch", "code", ("stanedname", "乙" + x), ("staneddescr", "说明")), "code"));

        var edit = Dev.Ok(await api.Post(Q + "EditStepCheckStanedSearch?defectcode=" + x + "A"));
        Assert.Equal(("甲" + x, "说明甲" + x), ((string)edit["name"], (string)edit["description"]));
        Assert.Equal(new[] { x + "I2:先看", x + "I1:后量" }, edit["Data"].Select(i => (string)i["code"] + ":" + (string)i["stepcheckitem_desc"]));
        // An update replaces the whole item list: A ends up holding only I1, with its new text.
        Dev.Ok(await Make.Standard(api, "Update", x + "A", "甲改", (x + "I1", "只量")));
        edit = Dev.Ok(await api.Post(Q + "EditStepCheckStanedSearch?defectcode=" + x + "A"));
        Assert.Equal("甲改", (string)edit["name"]);
        Assert.Equal(new[] { "项1:只量" }, edit["Data"].Select(i => (string)i["name"] + ":" + (string)i["stepcheckitem_desc"]));

        Dev.Refused(await api.Post(Q + "DeleteStepCheckStaned?stanedcode=" + s.CS), "已生成检验记录");
        Dev.Ok(await api.Post(Q + "DeleteStepCheckStaned?stanedcode=" + x + "A"));
        Assert.Equal(new[] { x + "B" }, Col(await Page(api, Q + "StepCheckStanedSearch", "code", ("stanedcode", x)), "code"));
        // After the delete, A can no longer be opened, and the SQL check shows its item rows are
        // gone too.
        Dev.Refused(await api.Post(Q + "EditStepCheckStanedSearch?defectcode=" + x + "A"), "无工序检验标准信息");
        Assert.Equal(0, Api.Sql("select stepstaned_code from TStepCheckStandardSub where stepstaned_code=@c", new { c = x + "A" }).Rows.Count);
    }

    [Fact]
    public async Task InspectionResultsAreSearchedWithTheirItemsAndExported()
    {
        var api = await Api.Admin(); var s = await shop.Value;
        // Sorting by id puts the S1 inspection first, because it was saved before the S3 one.
        var rows = await Page(api, Q + "StepCheckTableSearch", "id", ("wocode", s.Wo));
        Assert.Equal(new[] { "下料" + s.X + ":FirstCheck:OK", "装配" + s.X + ":EndCheck:NG" }, rows.Select(r => $"{r["stepname"]}:{r["check_type"]}:{r["check_result"]}"));
        Assert.Equal(("零件" + s.X, "规格" + s.X, "标准" + s.X, "工人一" + s.X), ((string)rows[0]["partname"], (string)rows[0]["partspec"], (string)rows[0]["checkstaned_name"], (string)rows[0]["lm_user"]));
        Assert.Equal(new[] { s.S3 }, Col(await Page(api, Q + "StepCheckTableSearch", "id", ("wocode", s.Wo), ("checkresult", "NG"), ("checktype", "EndCheck")), "step_code"));
        // This combines part, spec, step and standard filters, and only the S1 record passes all
        // of them. partapec is the parameter name the route reads.
        Assert.Equal(new[] { s.S1 }, Col(await Page(api, Q + "StepCheckTableSearch", "id", ("partcode", s.P), ("partname", "零件"), ("partapec", "规格"), ("stepname", "下料" + s.X), ("standname", s.X)), "step_code"));

        // rows[1] is the S3 EndCheck, so its I2 item carries NG.
        var items = (JArray)Dev.Ok(await api.Get(Q + "StepCheckTableSubSearch?id=" + rows[1]["id"]));
        Assert.Equal(new[] { s.I1 + ":尺寸:OK", s.I2 + ":外观:NG" }, items.OrderBy(i => (int)i["checkitem_seq"]).Select(i => $"{i["checkitem_code"]}:{i["checkitem_name"]}:{i["check_result"]}"));

        var sheet = await Export(api, Q + "StepCheckTableOutExcel", ("wocode", s.Wo), ("partname", "零件"));
        // The export has one row per item: 2 inspections × 2 items gives 4 rows. Record-level
        // cells such as work order and type are filled only on some rows, so the checks skip blank
        // cells.
        Assert.Equal(2, sheet.Count(r => r["检验人员"] != "")); // one inspector, on each of the two records
        Same(new[] { s.I1 + ":OK", s.I1 + ":OK", s.I2 + ":NG", s.I2 + ":OK" }, sheet.Select(r => r["检验项目编码"] + ":" + r["检验项目结果"]));
        Assert.Equal(new[] { s.Wo }, sheet.Select(r => r["工单号"]).Where(c => c != ""));
        Same(new[] { "完工检验", "首检" }, sheet.Select(r => r["检验类型"]).Where(c => c != ""));
    }

    // ============================== reports ==============================

    [Fact]
    public async Task OutsourcingReportListsSendingsAndReceiptsByTheirOwnDates()
    {
        var api = await Api.Admin(); var s = await shop.Value;
        var rows = await Page(api, R + "OutSourceReportSearch", "out_time", ("wocode", s.Wo));
        // There is one row per sending and one per receipt, so two sendings and one receipt give
        // three rows.
        Same(new[] { "发料", "发料", "收料" }, Col(rows, "style"));
        var received = rows.Single(r => (string)r["style"] == "收料");
        Assert.Equal((s.S2, "外协" + s.X, 83m, 0m, 2m, "工人二" + s.X), ((string)received["stepcode"], (string)received["name"], (decimal)received["sqty"], (decimal)received["ng_qty"], (decimal)received["bad_qty"], (string)received["in_person"]));
        var sent = rows.Where(r => (string)r["style"] == "发料").ToArray();
        Assert.All(sent, r => Assert.Equal((90m, "工人一" + s.X), ((decimal)r["fqty"], (string)r["out_person"])));

        // With type F the date range filters the sendings; with type S it filters the receipts.
        Assert.Equal(2, (await Page(api, R + "OutSourceReportSearch", "out_time", ("wocode", s.Wo), ("type", "F"), ("receivdate", Days))).Count);
        Assert.Single(await Page(api, R + "OutSourceReportSearch", "in_time", ("partcode", s.P), ("partname", "零件"), ("stepname", "电镀"), ("suppername", s.X), ("type", "S"), ("receivdate", Days)));
        Assert.Empty(await Page(api, R + "OutSourceReportSearch", "in_time", ("wocode", s.Wo), ("type", "S"), ("receivdate", "2020-01-01~2020-01-02")));
        Assert.Equal(3, (await Page(api, R + "OutSourceReportSearch", "in_time", ("wocode", s.Wo), ("receivdate", "2020-01-01~2020-01-02"))).Count); // dates go with a type

        var sheet = await Export(api, R + "OutSourceReportExcelSearch", ("wocode", s.Wo), ("type", "F"));
        // Quantities in the export are text with four decimals.
        Assert.Equal(new[] { "发料:90.0000:工人一" + s.X, "发料:90.0000:工人一" + s.X }, sheet.Select(r => $"{r["操作类型"]}:{r["发料数量"]}:{r["发料人员"]}"));
    }

    [Fact]
    public async Task TeamPayReportPaysTheLastStepsGoodQuantityAtItsPiecePrice()
    {
        var api = await Api.Admin(); var s = await shop.Value;
        // Only S3 appears, even though S1 also has a piece price: 70 good × 2.5 gives a usermoney
        // of 175.
        var row = (await Page(api, R + "GroupSalaryReportSearch", "id", ("wocode", s.Wo))).Single();
        Assert.Equal((s.S3, "班组" + s.X, 70m, 2.5m, 175m), ((string)row["stepcode"], (string)row["group_name"], (decimal)row["good_qty"], (decimal)row["unprice"], (decimal)row["usermoney"]));
        Assert.Single(await Page(api, R + "GroupSalaryReportSearch", "id", ("partcode", s.P), ("partspec", s.X), ("stepname", "装配"), ("groupcode", s.G), ("username", "管理员"), ("operdate", Days)));
        Assert.Empty(await Page(api, R + "GroupSalaryReportSearch", "id", ("wocode", s.Wo), ("operdate", "2020-01-01~2020-01-02")));

        // The users behind one team row are the two named on the S3 report.
        var users = (JArray)Dev.Ok(await api.Get(R + "GroupSalaryReportSearchUser?id=" + row["id"]));
        Same(new[] { "工人一" + s.X, "工人二" + s.X }, Col(users, "username"));

        var sheet = await Export(api, R + "GroupSalaryReportExcelSearch", ("wocode", s.Wo));
        // The workbook formats the pay amount with eight decimals.
        Assert.Equal((s.S3, "175.00000000"), (sheet.Single()["工序编码"], sheet.Single()["计件工资"]));
    }

    [Fact]
    public async Task PersonalPayReportPaysEachVerifiedReport()
    {
        var api = await Api.Admin(); var s = await shop.Value;
        var rows = await Page(api, R + "PeopleSalaryReportSearch", "stepcode", ("wocode", s.Wo));
        // S1 gives 30 × 1.5 = 45 to 工人一 from the verified report only. S3 gives 70 × 2.5 = 175 to
        // each of the two users. The prefix X is stripped from names so the expected strings stay
        // short.
        Same(new[] { "下料:工人一:45", "装配:工人一:175", "装配:工人二:175" },
            rows.Select(r => $"{((string)r["stepname"]).Replace(s.X, "")}:{((string)r["username"]).Replace(s.X, "")}:{(decimal)r["moneys"]:0}"));
        Assert.Single(await Page(api, R + "PeopleSalaryReportSearch", "stepcode", ("partcode", s.P), ("partname", s.X), ("stepname", "装配"), ("groupcode", s.G), ("reportname", "工人二" + s.X), ("reportdate", Days)));
        // A group code that does not exist matches nothing.
        Assert.Empty(await Page(api, R + "PeopleSalaryReportSearch", "stepcode", ("wocode", s.Wo), ("groupcode", s.G + "2")));

        var sheet = await Export(api, R + "PeopleSalaryReportExcelSearch", ("wocode", s.Wo), ("stepname", "装配"), ("groupcode", s.G));
        Same(new[] { "工人一" + s.X, "工人二" + s.X }, sheet.Select(r => r["报工人员"]));
        Assert.Empty(await Export(api, R + "PeopleSalaryReportExcelSearch", ("wocode", s.Wo), ("groupcode", s.G + "2")));
    }

    [Fact]
    public async Task DefectReportsListEachDefectOfReportsAndReceiptsAndCountThem()
    {
        var api = await Api.Admin(); var s = await shop.Value;
        var rows = await Page(api, R + "DefectDetailsReportSearch", "defect_code", ("wocode", s.Wo));
        // B rows come from step reports, which list each named defect with the report's full NG
        // quantity of 4. The S row comes from the outsourcing receipt.
        Same(new[] { s.D1 + ":B:4", s.D1 + ":S:5", s.D2 + ":B:4" }, rows.Select(r => $"{r["defect_code"]}:{r["style"]}:{(decimal)r["defect_qty"]:0}"));
        Assert.All(rows, r => Assert.Equal(100m, (decimal)r["plan_qty"]));
        Assert.Equal(new[] { s.S2 }, Col(await Page(api, R + "DefectDetailsReportSearch", "stepcode", ("partcode", s.P), ("stepname", "电镀"), ("defectcode", s.D1), ("defectname", "划伤"), ("reportname", "管理员"), ("reportdate", Days)), "stepcode"));

        var sheet = await Export(api, R + "DefectDetailsReportExcelSearch", ("wocode", s.Wo), ("defectcode", s.D1));
        Same(new[] { "报工:划伤" + s.X, "收料:划伤" + s.X }, sheet.Select(r => r["操作类型"] + ":" + r["缺陷名称"]));

        // This count has no filter, so it is narrowed to this shop's names. D1 occurs twice (once
        // in a report, once in a receipt) and D2 once, and 划伤 is expected before 变形.
        var counts = ((JArray)Dev.Ok(await api.Get(R + "QuaneryDefectReportSearch"))).Where(c => ((string)c["name"] ?? "").EndsWith(s.X)).ToArray();
        Assert.Equal(new[] { "划伤" + s.X + ":2", "变形" + s.X + ":1" }, counts.Select(c => $"{c["name"]}:{c["cont"]}"));
    }

    [Fact]
    public async Task RepairReportListsTheHandledDefectsWithTheirNames()
    {
        var api = await Api.Admin(); var s = await shop.Value;
        var rows = await Page(api, R + "MaintenanceDetailsReportSearch", "defect_code", ("wocode", s.Wo));
        // Each handled NG line gives one row. The quantities match the callbacks passed to Handle:
        // D1 at S1 is 2:1, D1 at S2 is 3:2, and D2 at S1 is 1:0.
        Same(new[] { $"{s.D1}:划伤{s.X}:2:1:报工:{s.S1}", $"{s.D1}:划伤{s.X}:3:2:收料:{s.S2}", $"{s.D2}:变形{s.X}:1:0:报工:{s.S1}" },
            rows.Select(r => $"{r["defect_code"]}:{r["defect_name"]}:{(decimal)r["repair_qty"]:0}:{(decimal)r["bad_qty"]:0}:{r["style"]}:{r["stepcode"]}"));
        Assert.All(rows, r => Assert.Equal((100m, "管理员"), ((decimal)r["plan_qty"], (string)r["lm_user"])));
        Assert.Single(await Page(api, R + "MaintenanceDetailsReportSearch", "defect_code", ("partcode", s.P), ("stepname", "下料"), ("style", "B"), ("defectname", "变形" + s.X), ("repairname", "管理员"), ("repairdate", Days)));

        var sheet = await Export(api, R + "MaintenanceDetailsReportExcelSearch", ("wocode", s.Wo), ("style", "B"));
        Same(new[] { "划伤" + s.X + ":2.0000", "变形" + s.X + ":1.0000" }, sheet.Select(r => r["缺陷名称"] + ":" + r["维修数量"]));
        // Style S keeps only the outsourcing receipt's repair, which is at S2.
        Assert.Equal(new[] { "收料:" + s.S2 }, (await Export(api, R + "MaintenanceDetailsReportExcelSearch", ("wocode", s.Wo), ("style", "S"))).Select(r => r["操作类型"] + ":" + r["工序编码"]));
    }
}
