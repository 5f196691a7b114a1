/*
 * Integration tests that drive the ProductionManagement routes over HTTP and check both the JSON
 * replies and the database rows behind them. Each test first calls Master, which builds fresh
 * master data under a new prefix through other areas' routes, so tests do not share codes. Get and
 * Post put the route prefix in front and build the query string; Ok asserts code 200 and Refused
 * asserts code 300 with a message fragment. Most tests follow an order's life: make it, start a
 * step on a device, report it, and then act on the next step, an outsourced step, NG goods,
 * reports, batches or scheduling. Each later call relies on the quantities the earlier calls left
 * behind.
 */
using System.Data;
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>api/ProductionManagement: ERP and MES orders, step start and report, outsourcing, NG handling,
/// step inspection, quality verdicts, batch closing, capacity planning and scheduling.</summary>
public class ProductionManagementTests
{
    /// <summary>
    /// Route prefix for every call made through Get and Post. Inside record M, P names M's own
    /// property, not this constant.
    /// </summary>
    const string P = "api/ProductionManagement/";
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own client and cookie
    /// header.
    /// </summary>
    private readonly Api api = new();

    /// <summary>
    /// Only this client carries the cookie. Master builds its data through the separate client that
    /// Api.Admin returns.
    /// </summary>
    public ProductionManagementTests() => api.Http.DefaultRequestHeaders.Add("Cookie", "admin=admin"); // the front end's login cookie

    /// <summary>Master data of other areas, made through their routes: a workshop with material P on route R of steps
    /// S1 (in-house, first), S2 (in-house) and S3 (outsourced, last), devices E1/E2 of type ET on S1 and E1 on S2,
    /// suppliers C1/C2 on S3, defects D1/D2 on S1, group G with users U1/U2, check standard CS of items I1/I2.</summary>
    private sealed record M(string X)
    {
        /// <summary>
        /// Every code is the prefix X plus a fixed suffix, so two calls of Master with different
        /// prefixes never share codes.
        /// </summary>
        public string WS => X + "WS"; public string P => X + "P"; public string R => X + "R"; public string S1 => X + "S1";
        public string S2 => X + "S2"; public string S3 => X + "S3"; public string E1 => X + "E1"; public string E2 => X + "E2";
        public string ET => X + "ET"; public string C1 => X + "C1"; public string C2 => X + "C2"; public string D1 => X + "D1";
        public string D2 => X + "D2"; public string G => X + "G"; public string U1 => X + "U1"; public string U2 => X + "U2";
        public string CS => X + "CS"; public string I1 => X + "I1"; public string I2 => X + "I2";
    }

    /// <summary>
    /// Order matters here. Devices, suppliers and defects must exist before the steps that name
    /// them, steps before the route and step defects, the route before beat rates, and items before
    /// the standard.
    /// </summary>
    private static async Task<M> Master()
    {
        // The prefix from Api.Unique is kept in m.X, and later tests build further codes from it,
        // such as a second route.
        var api = await Api.Admin(); var m = new M(Api.Unique("pm"));
        await Make.Workshop(api, m.WS);
        Dev.Ok(await api.Post("api/DeviceManager/AddUpdateDeviceType", new[] { new { code = m.ET, name = "车床", description = "" } }));
        foreach (var e in new[] { m.E1, m.E2 }) Dev.Ok(await Dev.SaveDevice(api, "Add", e, m.WS, "", m.ET, ""));
        await Make.Supplier(api, m.C1, "外协一"); await Make.Supplier(api, m.C2, "外协二");
        await Make.Group(api, m.G, "一组", (m.U1, "工人一"), (m.U2, "工人二"));
        await Make.Part(api, m.P, "零件" + m.P, "规格");
        Dev.Ok(await Make.Defect(api, "Add", m.D1, "划伤", "")); Dev.Ok(await Make.Defect(api, "Add", m.D2, "变形", ""));
        // Flow type "Z" marks the in-house steps and "W" the outsourced one. S1 can run on E1 or
        // E2, and S3 can go to C1 or C2.
        await Make.Step(api, m.S1, "下料", "Z", m.E1, m.E2); await Make.Step(api, m.S2, "机加", "Z", m.E1); await Make.Step(api, m.S3, "电镀", "W", m.C1, m.C2);
        await Make.StepDefects(api, m.S1, m.D1, m.D2);
        await Make.Route(api, m.R, "路线" + m.R, m.P, m.S1, m.S2, m.S3);
        // Beat rates exist only for S1: 60 on E1 and 30 on E2, each at price 1.5. Later checks
        // read these back as the rhythm 60 and the unit price 1.5.
        await Make.BeatRate(api, m.P, m.R, m.S1, m.E1, m.WS, "60", "1.5"); await Make.BeatRate(api, m.P, m.R, m.S1, m.E2, m.WS, "30", "1.5");
        Dev.Ok(await Make.Item(api, "Add", m.I1, "尺寸", "d")); Dev.Ok(await Make.Item(api, "Add", m.I2, "外观", "d"));
        Dev.Ok(await Make.Standard(api, "Add", m.CS, "标准", (m.I1, "量尺寸"), (m.I2, "看外观")));
        return m;
    }

    /// <summary>
    /// "?" is always appended, even when there are no arguments. Api.Query turns the name/value
    /// pairs into the query string.
    /// </summary>
    private Task<JToken> Get(string route, params (string, object)[] args) => api.Get(P + route + "?" + Api.Query(args));
    private Task<JToken> Post(string route, object body = null, params (string, object)[] args) => api.Post(P + route + "?" + Api.Query(args), body);
    /// <summary>
    /// The server's Message is passed as the failure text, so a failed call shows the server's
    /// reason.
    /// </summary>
    private static JToken Ok(JToken r) { Assert.True((string)r["code"] == "200", (string)r["Message"]); return r; }
    /// <summary>
    /// Only part of the message is matched, so one check covers messages that carry extra codes or
    /// quantities.
    /// </summary>
    private static void Refused(JToken r, string message) { Assert.Equal("300", (string)r["code"]); Assert.Contains(message, (string)r["Message"]); }
    /// <summary>
    /// Takes the first row. The DataRowCollection indexer throws when the query returns nothing,
    /// which fails the test.
    /// </summary>
    private static DataRow Row(string sql, object args) => Api.Sql(sql, args).Rows[0];
    private static DataRow Step(string wo, string step) => Row("select * from TK_Wrk_Step where wo_code=@wo and step_code=@step", new { wo, step });
    /// <summary>
    /// Converts whatever numeric type the column holds, so values compare as decimal literals such
    /// as 66m.
    /// </summary>
    private static decimal Dec(DataRow r, string col) => Convert.ToDecimal(r[col]);
    /// <summary>
    /// Single fails unless the search returns exactly one order with that code.
    /// </summary>
    private async Task<string> Status(string wo) => (string)Ok(await Get("MesOrderSearch", Page("id", ("mesordercode", wo))))["data"].Single()["status"];
    private async Task<(decimal, decimal)> Qty(string wo, string step)
    {
        // Picks the step by code from all steps of the order. Single fails if the step is missing
        // or appears twice.
        var s = Ok(await Get("SearchWorkStep", ("wo_code", wo)))["data"].Single(x => (string)x["stepcode"] == step);
        return ((decimal)s["good_qty"], (decimal)s["ng_qty"]);
    }
    /// <summary>
    /// The paging arguments follow the filters: page 1, 50 rows, ascending by the given property.
    /// </summary>
    private static (string, object)[] Page(string prop, params (string, object)[] filters) =>
        filters.Concat(new (string, object)[] { ("page", 1), ("rows", 50), ("prop", prop), ("order", "asc") }).ToArray();

    /// <summary>A MES order of 100 on the master's route, with its steps (AddUpdateMesOrder).</summary>
    private async Task<string> Order(M m, string wo = null)
    {
        // Without a code, a fresh one is made so orders in one test do not clash.
        wo ??= Api.Unique("WO");
        // Every order from this helper plans 100 pieces, which the later quantity checks start
        // from.
        Ok(await Make.Order(api, wo, m.P, 100, m.R, m.WS));
        return wo;
    }

    private Task<JToken> Start(M m, string wo, int seq, string step, string eqp) => Make.Start(api, wo, m.P, seq, step, eqp);

    /// <summary>
    /// Reports always go through group G. users and bad take codes joined with ';', as in U1;U2 or
    /// D1;D2.
    /// </summary>
    private Task<JToken> Report(M m, string wo, int seq, string step, string eqp, int good, int ng = 0, string users = null, string bad = "") =>
        Make.Report(api, wo, m.P, seq, step, eqp, m.G, users ?? m.U1, good, ng, bad);

    /// <summary>
    /// The step QR code is "order;step". OperType ZZ scans an in-house step, and WX with SelectType
    /// OUT or IN scans an outsourced send or receive.
    /// </summary>
    private Task<JToken> Scan(string wo, string step, string oper = "ZZ", string select = null) =>
        Get("MesOrderStepStart", ("OperType", oper), ("orderstepqrcode", wo + ";" + step), ("SelectType", select));

    // ============================== issue 8 ==============================

    [Fact]
    public async Task ErpOrderIsSplitIntoMesOrdersNumberedFromTheLastAndClosedWhenTheyAre()
    {
        var m = await Master();
        var erp = Api.Unique("MO");
        // The ERP order is written straight into the import table: 100 planned and none released
        // yet.
        Api.Sql("insert into TKimp_Ewo (wo, status, materiel_code, qty, relse_qty, wkshp_code, planstartdate, planenddate, createuser, createdate) values (@erp, 'NEW', @P, 100, 0, @WS, '2024-05-01', '2024-05-10', 'erp', getdate())",
            new { erp, m.P, m.WS });
        // The date range filter must contain the planned start for the order to be found.
        var found = Ok(await Get("ErpOrderSearch", Page("wo", ("erpordercode", erp), ("paystartdate", "2024-04-30~2024-05-01"))));
        Assert.Equal(1, (int)found["count"]);
        Assert.Equal("零件" + m.P, (string)found["data"][0]["partname"]);
        Assert.Equal("车间" + m.WS, (string)found["data"][0]["wkshp_name"]);
        var id = (string)found["data"][0]["id"];
        // markqty is released now, split into ordernum MES orders. relse_qty tells the server how
        // much was already released.
        Task<JToken> Mark(int qty, int orders, int released) => Post("MarkSaveErpOrder", new
        {
            erporderid = id, erpordercode = erp, partcode = m.P, wkshopcode = m.WS, warehousecode = "", erpqty = "100",
            markqty = qty.ToString(), ordernum = orders.ToString(), relse_qty = released.ToString()
        });
        async Task<Dictionary<string, decimal>> Orders() => (await Get("MesOrderSearch", Page("wo_code", ("sourceorder", erp))))["data"]
            .ToDictionary(o => (string)o["wo_code"], o => (decimal)o["plan_qty"]);
        async Task<(string, decimal)> Erp()
        {
            var o = Ok(await Get("ErpOrderSearch", Page("wo", ("erpordercode", erp))))["data"].Single();
            return ((string)o["status"], (decimal)o["relse_qty"]);
        }

        Ok(await Mark(50, 3, 0));
        // 50 split three ways gives 16 each, rounded down, and the last order takes the rest: 50 −
        // 2×16 = 18.
        Assert.Equal(new Dictionary<string, decimal> { [erp + "_1"] = 16, [erp + "_2"] = 16, [erp + "_3"] = 18 }, await Orders());
        // Half of the 100 has been released, so the ERP order stays CREATING.
        Assert.Equal(("CREATING", 50m), await Erp());
        Ok(await Mark(50, 2, 50));
        // The second split numbers on as _4 and _5 with 25 each. Full release moves the ERP order
        // to CREATED.
        Assert.Equal(25, (await Orders())[erp + "_5"]);
        Assert.Equal(("CREATED", 100m), await Erp());

        // An ERP order can't close while any of its MES orders is still open.
        Refused(await Post("ClosedErpOrder", null, ("erporderid", id), ("erpordercode", erp)), "未关闭的MES工单");
        // Deleting _5 gives its 25 back, so the released amount drops to 75 and the status returns
        // to CREATING.
        Ok(await Post("DeleteMesOrder", null, ("souceid", id), ("wocode", erp + "_5"), ("m_po", erp), ("orderqty", 25)));
        Assert.Equal(("CREATING", 75m), await Erp());
        // 25 split five ways makes orders of 5. The open set below shows they are _6 to _10, so
        // the deleted _5 is not reused.
        Ok(await Mark(25, 5, 75));
        Ok(await Post("DeleteMesOrder", null, ("souceid", id), ("wocode", erp + "_10"), ("m_po", erp), ("orderqty", 5)));
        Ok(await Mark(5, 1, 95)); // numbered on from 10, not from 9
        // _5 and _10 were deleted, and every other number issued is still open.
        var open = new[] { 1, 2, 3, 4, 6, 7, 8, 9, 11 };
        Assert.Equal(open.Select(n => erp + "_" + n).ToHashSet(), (await Orders()).Keys.ToHashSet());

        // an order split from the ERP gets its route and steps by editing it, and keeps them when edited again
        Ok(await Make.Order(api, erp + "_6", m.P, 25, m.R, m.WS, erp, "1", "Update"));
        Ok(await Make.Order(api, erp + "_6", m.P, 25, m.R, m.WS, erp, "2", "Update"));
        // Two edits still leave exactly one copy of each route step, in route order.
        Assert.Equal(new[] { m.S1, m.S2, m.S3 }, Ok(await Get("SearchWorkStep", ("wo_code", erp + "_6")))["data"].Select(s => (string)s["stepcode"]));

        // Every open MES order must be closed first, or the ERP close is refused as above.
        foreach (var n in open) Ok(await Post("ClosedMesOrder", null, ("wocode", erp + "_" + n), ("m_po", erp)));
        Ok(await Post("ClosedErpOrder", null, ("erporderid", id), ("erpordercode", erp)));
        Assert.Equal("CLOSED", (await Erp()).Item1);
    }

    [Fact]
    public async Task MesOrdersAreMadeFromTheRouteOfTheirPartDeletedAndClosed()
    {
        var m = await Master();
        // The part sits on route R only, and R's workshop is the master's workshop.
        Assert.Equal(m.R, (string)Ok(await Get("PartSelectRoute", ("partcode", m.P)))["data"].Single()["code"]);
        Assert.Equal(m.WS, (string)Ok(await Get("RouteSelectWkshop", ("partcode", m.P), ("routecode", m.R)))["data"].Single()["org_code"]);
        // Steps are sorted by seq before the check, so the check does not depend on the order the
        // server returns them in.
        Assert.Equal(new[] { "Z", "Z", "W" }, Ok(await Get("SelectRouteStep", ("routecode", m.R)))["data"].OrderBy(s => (int)s["seq"]).Select(s => (string)s["flwtype"]));

        // Both orders are made the same way, and b exists only to be deleted.
        var a = await Order(m); var b = await Order(m);
        var steps = Ok(await Get("SearchWorkStep", ("wo_code", a)))["data"];
        // Each route step is copied into the order with its seq, and each plans the order's full
        // 100.
        Assert.Equal(new[] { 1, 2, 3 }, steps.Select(s => (int)s["seq"]));
        Assert.All(steps, s => Assert.Equal(100, (decimal)s["plan_qty"]));
        // The first step is flagged isbott, and only the last step, S3, is flagged isend.
        Assert.Equal(("Y", "N", "Y"), ((string)Step(a, m.S1)["isbott"], (string)Step(a, m.S2)["isend"], (string)Step(a, m.S3)["isend"]));
        var found = Ok(await Get("MesOrderSearch", Page("id", ("mesordercode", a))))["data"].Single();
        // A new order starts as ALLO, with route and workshop names joined in.
        Assert.Equal(("ALLO", "路线" + m.R, "车间" + m.WS), ((string)found["status"], (string)found["route_name"], (string)found["wkshp_name"]));

        // An empty source means the order has no ERP order to give its quantity back to.
        Ok(await Post("DeleteMesOrder", null, ("souceid", ""), ("wocode", b), ("m_po", ""), ("orderqty", 100)));
        Assert.Equal(0, (int)Ok(await Get("MesOrderSearch", Page("id", ("mesordercode", b))))["count"]);
        // Deleting the order removes its steps as well.
        Assert.Empty(Ok(await Get("SearchWorkStep", ("wo_code", b)))["data"]);

        Ok(await Post("ClosedMesOrder", null, ("wocode", a), ("m_po", "")));
        Assert.Equal("CLOSED", await Status(a));
        // Closing the order closes its steps too, even one that never started.
        Assert.Equal("CLOSED", (string)Step(a, m.S2)["status"]);
        // A closed order can't be deleted.
        Refused(await Post("DeleteMesOrder", null, ("souceid", ""), ("wocode", a), ("m_po", ""), ("orderqty", 100)), "不允许删除");
    }

    [Fact]
    public async Task StepsAreStartedOnADeviceAndReportedByAGroupWithTheirDefects()
    {
        var m = await Master(); var wo = await Order(m);
        // A code without ";step" is refused, and so is the outsourced S3 in the in-house search.
        Refused(await Get("MesOrderStepSearch", Page("seq", ("orderstepqrcode", wo))), "请扫描工序二维码");
        Refused(await Get("MesOrderStepSearch", Page("seq", ("orderstepqrcode", wo + ";" + m.S3))), "外协工序");
        Assert.Equal(m.S1, (string)Ok(await Get("MesOrderStepSearch", Page("seq", ("orderstepqrcode", wo + ";" + m.S1))))["data"].Single()["stepcode"]);

        var scan = Ok(await Scan(wo, m.S1));
        // Before start, count is 0. The first step may start with the whole plan of 100, and the
        // next step is S2.
        Assert.Equal((0, 100m, m.S2), ((int)scan["count"], (decimal)scan["data"]["startqty"], (string)scan["data"]["nextstepcode"]));
        var code = Ok(await Get("MesOrderStepStartSelectEqp", ("orderstepqrcode", wo + ";" + m.S1)))["data"].Select(e => (string)e["code"]);
        // The device choices are those linked to S1 in Master.
        Assert.Equal(new[] { m.E1, m.E2 }, code.OrderBy(c => c));
        Assert.Contains(Ok(await Get("MesOrderStepReportSelectUserGroup"))["data"], g => (string)g["group_code"] == m.G);
        Assert.Equal(new[] { m.U1, m.U2 }, Ok(await Get("MesOrderGroupSelectUser", ("usergroupcode", m.G)))["data"].Select(u => (string)u["usercode"]).OrderBy(c => c));
        Assert.Equal("工人一", (string)Ok(await Get("MesOrderSelectUser", ("usercode", m.U1)))["data"].Single()["username"]);
        Assert.Equal(new[] { m.D1, m.D2 }, Ok(await Get("MesOrderStepSelectCause", ("orderstepqrcode", wo + ";" + m.S1)))["data"].Select(d => (string)d["code"]).OrderBy(c => c));

        // A step starts only once, and a second start is refused.
        Ok(await Start(m, wo, 1, m.S1, m.E1));
        Refused(await Start(m, wo, 1, m.S1, m.E1), "已开工");
        // The first start moves the step and the order to START.
        Assert.Equal(("START", "START"), ((string)Step(wo, m.S1)["status"], await Status(wo)));
        Assert.Equal(1, (int)Ok(await Scan(wo, m.S1))["count"]);
        // A report must use the device the step was started on. The refusal names E1.
        Refused(await Report(m, wo, 1, m.S1, m.E2, 10), "设备" + m.E1);

        // Two reporters give one sub row each, and each row carries the device, the group and the
        // NG 5. The two defects give two defect rows of 5 each.
        Ok(await Report(m, wo, 1, m.S1, m.E1, 60, 5, m.U1 + ";" + m.U2, m.D1 + ";" + m.D2));
        var subs = Api.Sql("select B.* from TK_Wrk_RecordSub B join TK_Wrk_Record A on A.id=B.m_id where A.wo_code=@wo and A.style='B'", new { wo });
        Assert.Equal(new[] { m.U1, m.U2 }, subs.Rows.Cast<DataRow>().Select(r => (string)r["report_person"]).OrderBy(c => c));
        Assert.All(subs.Rows.Cast<DataRow>(), r => Assert.Equal((m.E1, m.G, 5m), ((string)r["eqp_code"], (string)r["usergroup_code"], Dec(r, "ng_qty"))));
        Assert.Equal(2, Api.Sql("select defect_code from CSR_WorkRecord_Defect where wo_code=@wo and defect_qty=5", new { wo }).Rows.Count);
        Ok(await Report(m, wo, 1, m.S1, m.E1, 20));
        scan = Ok(await Scan(wo, m.S1));
        // Reported so far is 60+5+20 = 85, so 100 − 85 = 15 is still unreported.
        Assert.Equal((15m, 85m), ((decimal)scan["data"]["noreportqty"], (decimal)scan["data"]["reportqty"]));
        // The step's good total is the sum of its reports, 60+20 = 80, and its NG is 5.
        Assert.Equal((80m, 5m), await Qty(wo, m.S1));

        // the next step starts with the good quantity of all reports of the one before
        scan = Ok(await Scan(wo, m.S2));
        // Count 0 shows S2 has not started yet.
        Assert.Equal((0, 80m), ((int)scan["count"], (decimal)scan["data"]["startqty"]));
    }

    [Fact]
    public async Task OutsourcedStepSendsOutAndReceivesNoMoreThanWasSent()
    {
        var m = await Master(); var wo = await Order(m);
        // S1 reports 90 and S2 reports 80, so S3 can send out at most S2's good 80.
        Ok(await Start(m, wo, 1, m.S1, m.E1)); Ok(await Report(m, wo, 1, m.S1, m.E1, 90));
        Ok(await Start(m, wo, 2, m.S2, m.E1)); Ok(await Report(m, wo, 2, m.S2, m.E1, 80));
        // The outsourced search refuses an in-house step, the mirror of the in-house search.
        Refused(await Get("MesOrderWxStepSearch", Page("seq", ("orderstepqrcode", wo + ";" + m.S1))), "自制工序");
        Assert.Equal(m.S3, (string)Ok(await Get("MesOrderWxStepSearch", Page("seq", ("orderstepqrcode", wo + ";" + m.S3))))["data"].Single()["stepcode"]);
        Assert.Equal(new[] { m.C1, m.C2 }, Ok(await Get("MesOrderStepSelectWX", ("orderstepqrcode", wo + ";" + m.S3)))["data"].Select(c => (string)c["code"]).OrderBy(c => c));
        // Nothing can be received before something has been sent.
        Refused(await Scan(wo, m.S3, "WX", "IN"), "未发料");
        var scan = Ok(await Scan(wo, m.S3, "WX", "OUT"));
        // startqty is the good quantity of the step before, 80.
        Assert.Equal((2, 80m), ((int)scan["count"], (decimal)scan["data"]["startqty"]));

        // Sends always go to C1 by U1. Receives take the supplier as an argument so a wrong one
        // can be tried.
        Task<JToken> Out(int qty) => Make.Out(api, wo, m.P, 3, m.S3, m.C1, m.U1, qty);
        Task<JToken> In(string supplier, int good, int ng = 0, string bad = "") => Make.In(api, wo, m.P, 3, m.S3, supplier, m.U2, good, ng, bad);
        Ok(await Out(20)); Ok(await Out(20));
        // Two sends of 20 add up in a single send record of 40.
        Assert.Equal(40, Dec(Row("select fqty from TK_Wrk_OutRecord where wo_code=@wo and style='F'", new { wo }), "fqty"));
        // Each send also adds its own sub row, so there are 2.
        Assert.Equal(2, Api.Sql("select out_person from TK_Wrk_OutRecordSub where wx_code=@C1 and style='F' and out_person=@U1", new { m.C1, m.U1 }).Rows.Count);
        // The first send starts the step, and the sent 40 shows as reported.
        Assert.Equal(("START", 40m), ((string)Step(wo, m.S3)["status"], (decimal)Ok(await Scan(wo, m.S3, "WX", "OUT"))["data"]["reportqty"]));

        // Goods can come back only from the supplier they were sent to. The refusal names C1's
        // name.
        Refused(await In(m.C2, 10), "外协一");
        // 41 received would exceed the 40 sent.
        Refused(await In(m.C1, 41), "不能大于发料数量");
        // 30 good plus 5 NG counts as 35 received, leaving 5 to come back.
        Ok(await In(m.C1, 30, 5, m.D1));
        // After that receive only 5 are pending, so 10 is refused.
        Refused(await In(m.C1, 10), "不能大于待收数量:5");
        Ok(await In(m.C1, 5));
        // All 40 are back, so an IN scan finds nothing left to receive.
        Refused(await Scan(wo, m.S3, "WX", "IN"), "无可收料数量");
        Assert.Equal((35m, 5m), await Qty(wo, m.S3));
        // The receive's defect is stored with style 'S'.
        Assert.Equal(m.D1, (string)Row("select defect_code from CSR_WorkRecord_Defect where wo_code=@wo and style='S'", new { wo })["defect_code"]);
    }

    [Fact]
    public async Task OutsourcedFirstStepSendsOutWhatIsLeftOfThePlan()
    {
        var m = await Master(); var route = m.X + "R2"; var wo = Api.Unique("WO");
        // This route has the outsourced step only, and no part is given.
        await Make.Route(api, route, "r2", null, m.S3);
        Ok(await Make.Order(api, wo, m.P, 100, route, m.WS));
        var scan = Ok(await Scan(wo, m.S3, "WX", "OUT"))["data"];
        // As first step it may send out the whole plan of 100.
        Assert.Equal((100m, 0m), ((decimal)scan["startqty"], (decimal)scan["reportqty"]));
        Ok(await Make.Out(api, wo, m.P, 1, m.S3, m.C2, m.U1, 30));
        scan = Ok(await Scan(wo, m.S3, "WX", "OUT"))["data"];
        // After sending 30, startqty is what is left: 100 − 30 = 70.
        Assert.Equal((70m, 30m), ((decimal)scan["startqty"], (decimal)scan["reportqty"]));
        // An in-house scan of an outsourced step is refused.
        Refused(await Scan(wo, m.S3), "外协标签");
    }

    [Fact]
    public async Task NonConformingGoodsAreRepairedOrScrapped()
    {
        var m = await Master(); var wo = await Order(m);
        Ok(await Start(m, wo, 1, m.S1, m.E1));
        Ok(await Report(m, wo, 1, m.S1, m.E1, 60, 10, m.U1, m.D1));
        // S2 has no NG goods, and the reply is code 301 rather than 300, so Refused can't be used.
        Assert.Equal("301", (string)(await Get("MesOrderNgStepSearch", Page("seq", ("orderstepqrcode", wo + ";" + m.S2))))["code"]);
        Assert.Equal(10, (decimal)Ok(await Get("MesOrderNgStepSearch", Page("seq", ("orderstepqrcode", wo + ";" + m.S1))))["data"].Single()["ng_qty"]);
        var sub = Ok(await Get("MesOrderNgSubStepSearch", ("orderstepqrcode", wo + ";" + m.S1)))["data"];
        // All 10 NG are still waiting to be handled.
        Assert.Equal(10, (decimal)sub["data1"]["noputqty"]);
        var line = (JObject)sub["data2"].Single();
        Assert.Equal(("Z", m.D1, 10m), ((string)line["style"], (string)line["defect_code"], (decimal)line["ng_qty"]));

        // Of the 10 NG, 6 are repaired and 3 scrapped, so 1 stays NG.
        line["repair_qty"] = 6; line["bad_qty"] = 3;
        Ok(await Post("EditOrderNgStepSeave", new { Data = new[] { line } }, ("username", "admin")));
        var step = Step(wo, m.S1);
        // Repaired goods count as good, 60+6 = 66, and NG drops to 10−6−3 = 1. The report record
        // changes the same way.
        Assert.Equal((66m, 1m, 3m), (Dec(step, "good_qty"), Dec(step, "ng_qty"), Dec(step, "bad_qty")));
        var rec = Row("select * from TK_Wrk_Record where wo_code=@wo and style='B'", new { wo });
        Assert.Equal((66m, 1m, 3m), (Dec(rec, "good_qty"), Dec(rec, "ng_qty"), Dec(rec, "bad_qty")));
        var handle = Row("select * from CSR_WorkRecord_DefectHandle where wo_code=@wo", new { wo });
        Assert.Equal((m.P, m.S1, 6m, 3m), ((string)handle["partnumber"], (string)handle["step_code"], Dec(handle, "repair_qty"), Dec(handle, "bad_qty")));
    }

    // ============================== issue 9 ==============================

    [Fact]
    public async Task StepIsInspectedAgainstTheItemsOfAStandard()
    {
        var m = await Master(); var wo = await Order(m);
        // The check search needs "order;step" and an existing order.
        Refused(await Get("MesOrderStepCheckSearch", ("orderstepqrcode", wo)), "请扫描工序条码");
        Refused(await Get("MesOrderStepCheckSearch", ("orderstepqrcode", "nope;" + m.S1)), "生产任务不存在");
        Assert.Equal("零件" + m.P, (string)Ok(await Get("MesOrderStepCheckSearch", ("orderstepqrcode", wo + ";" + m.S2)))["data"].Single()["partname"]);
        Assert.Contains(Ok(await Get("MesOrderStepCheckSelect"))["data"], s => (string)s["code"] == m.CS);
        var items = Ok(await Get("MesOrderStepCheckItemList", ("checkstandcode", m.CS)))["data"];
        Assert.Equal(new[] { m.I1, m.I2 }, items.Select(i => (string)i["code"]).OrderBy(c => c));

        // A patrol check with result NG on 5 pieces: item I1 passes and I2 fails.
        Ok(await Post("SaveMesOrderStepCheckItem", new
        {
            mesordercode = wo, partcode = m.P, stepcode = m.S2, checkstanedcode = m.CS, checkusercode = m.U1, checktypecode = "PatroCheck",
            checkresult = "NG", checkdescr = "d", checkqty = "5",
            data = items.Select(i => new { seq = (string)i["stepcheckitem_seq"], code = (string)i["code"], name = (string)i["name"], descr = (string)i["stepcheckitem_desc"], checkresult = (string)i["code"] == m.I1 ? "OK" : "NG" })
        }));
        var rec = Row("select * from TStepCheckRecord where wo_code=@wo", new { wo });
        // The check type code is stored with its name, along with step, result and quantity.
        Assert.Equal(("巡检", m.S2, "NG", 5m), ((string)rec["check_typename"], (string)rec["step_code"], (string)rec["check_result"], Dec(rec, "check_qty")));
        // The sub rows are picked by the item codes, which are unique to this master. Ordering by
        // seq gives I1 then I2.
        var subs = Api.Sql("select checkitem_code, check_result from TStepCheckRecordSub where checkitem_code in (@I1, @I2) order by checkitem_seq", new { m.I1, m.I2 });
        Assert.Equal(new[] { "OK", "NG" }, subs.Rows.Cast<DataRow>().Select(r => (string)r["check_result"]));
    }

    [Fact]
    public async Task ReportsAreEditedWithinTheirNeighboursJudgedAndDeletedGivingTheirQuantitiesBack()
    {
        var m = await Master(); var wo = await Order(m);
        // S1 reports 60 good and 5 NG. S2 reports 40 by U1 and then 10 by U2.
        Ok(await Start(m, wo, 1, m.S1, m.E1)); Ok(await Report(m, wo, 1, m.S1, m.E1, 60, 5, m.U1, m.D1));
        Ok(await Start(m, wo, 2, m.S2, m.E1)); Ok(await Report(m, wo, 2, m.S2, m.E1, 40)); Ok(await Report(m, wo, 2, m.S2, m.E1, 10, 0, m.U2));
        var rows = Ok(await Get("MesOrderStepVerifySearch", Page("sbid", ("wo_code", wo), ("verify", "N"))))["data"]
            .Select(r => r.ToObject<Dictionary<string, string>>()).ToList();
        // Sorted by sbid, the three unverified rows come back in report order.
        Assert.Equal(new[] { "60", "40", "10" }, rows.Select(r => r["report_qty"]));
        // The price comes from the beat rate of S1 on E1.
        Assert.Equal("1.5", rows[0]["unprice"]);
        // Each edit sends a one-row copy of the search row with a new report_qty. report_dvalue is
        // new minus old, for example 45 − 40 = 5, and the other differences are zero.
        object Edit(Dictionary<string, string> r, int qty) => new[] { new Dictionary<string, string>(r)
            { ["report_qty"] = qty.ToString(), ["report_dvalue"] = (qty - decimal.Parse(r["report_qty"])).ToString(), ["ng_dvalue"] = "0", ["bad_dvalue"] = "0",
              ["badmoney_dvalue"] = "0", ["flw_type"] = r["flwtype"], ["unprice"] = r["unprice"] ?? "0", ["bad_money"] = "0" } };

        // Raising S2's 40 to 60 would give S2 70, more than S1's 60+5 = 65.
        Refused(await Post("MesOrderStepUpdateSeave", Edit(rows[1], 60)), "不能大于上道工序报工总数量：【65");
        // Lowering S1 to 30 would fall under S2's total of 50.
        Refused(await Post("MesOrderStepUpdateSeave", Edit(rows[0], 30)), "不能小于下道工序报工总数量：【50");
        // 40→45 passes: S2's total of 55 stays within 65.
        Ok(await Post("MesOrderStepUpdateSeave", Edit(rows[1], 45)));
        // Both the record and its sub row take the new quantity.
        Assert.Equal(45, Dec(Row("select good_qty from TK_Wrk_Record where id=@id", new { id = int.Parse(rows[1]["id"]) }), "good_qty"));
        Assert.Equal(45, Dec(Row("select report_qty from TK_Wrk_RecordSub where id=@id", new { id = int.Parse(rows[1]["sbid"]) }), "report_qty"));
        Assert.Equal(55, (await Qty(wo, m.S2)).Item1); // the step's total follows the edit

        // Verifying marks the report and its defect rows Y and copies the report into the verify
        // table.
        Ok(await Post("MesOrderStepVerifySeave", Edit(rows[0], 60)));
        Assert.Equal("Y", (string)Ok(await Get("MesOrderStepVerifySearch", Page("sbid", ("wo_code", wo), ("verify", "Y"))))["data"].Single()["verify"]);
        Assert.Equal("Y", (string)Row("select verify from CSR_WorkRecord_Defect where wo_code=@wo", new { wo })["verify"]);
        Assert.Equal(60, Dec(Row("select report_qty from TK_WorkRecord_Verify where wo_code=@wo", new { wo }), "report_qty"));
        // Unverifying undoes all three: no Y rows are left and the verify row is gone.
        Ok(await Post("MesOrderStepNoVerifySeave", Edit(rows[0], 60)));
        Assert.Equal(0, (int)Ok(await Get("MesOrderStepVerifySearch", Page("sbid", ("wo_code", wo), ("verify", "Y"))))["count"]);
        Assert.Equal(0, Api.Sql("select wo_code from TK_WorkRecord_Verify where wo_code=@wo", new { wo }).Rows.Count);

        // S1's report can't be deleted while S2 has reports.
        Refused(await Post("MesOrderStepDeleteSeave", Edit(rows[0], 60)), "下道工序已报工");
        // The last report of the last reported step can be deleted.
        Ok(await Post("MesOrderStepDeleteSeave", Edit(rows[2], 10)));
        Assert.Equal(45, (await Qty(wo, m.S2)).Item1); // 45 + 10 reported, the 10 given back
        // Both the sub row and the record are removed.
        Assert.Equal(0, Api.Sql("select id from TK_Wrk_RecordSub where id=@sbid or m_id=@id", new { sbid = int.Parse(rows[2]["sbid"]), id = int.Parse(rows[2]["id"]) }).Rows.Count);
        // Two reports remain after the delete.
        Assert.Equal(2, (int)Ok(await Get("MesOrderStepVerifySearch", Page("sbid", ("wo_code", wo))))["count"]);
    }

    [Fact]
    public async Task OrdersAreClosedAndReopenedInBatches()
    {
        var m = await Master(); var a = await Order(m); var b = await Order(m);
        // Only a is started and reported, so b keeps its initial status.
        Ok(await Start(m, a, 1, m.S1, m.E1)); Ok(await Report(m, a, 1, m.S1, m.E1, 30));
        var found = Ok(await Get("MesOrderBitchClosedSearch", Page("wo_code", ("partcode", m.P))))["data"];
        Assert.Equal(new[] { "START", "ALLO" }, new[] { a, b }.Select(w => (string)found.Single(o => (string)o["wo_code"] == w)["status"]));
        // One post closes both orders.
        Ok(await Post("MesOrderBitchClosedSeave", new[] { new { wo_code = a }, new { wo_code = b } }));
        Assert.Equal(2, (int)Ok(await Get("MesOrderBitchClosedSearch", Page("id", ("partcode", m.P), ("mesorderstus", "CLOSED"))))["count"]);
        // A closed order's steps can't be looked up for work.
        Refused(await Get("MesOrderStepSearch", Page("seq", ("orderstepqrcode", a + ";" + m.S1))), "已关闭");
        // Only a is reopened.
        Ok(await Post("MesOrderBitchAntiClosedSeave", new[] { new { wo_code = a } }));
        // a comes back as START, and so does its never-started step S2. b stays CLOSED.
        Assert.Equal(("START", "START", "CLOSED"), (await Status(a), (string)Step(a, m.S2)["status"], (string)Step(b, m.S1)["status"]));
    }

    /// <summary>A capacity plan for the master's workshop and device type (CapacityPlanSubmit), returns its id.</summary>
    private async Task<string> Plan(M m, string shift = "BC01")
    {
        // The plan's id is not returned by the submit, so it is read back from the search. Single
        // assumes one row for the workshop.
        Ok(await Post("CapacityPlanSubmit", null, ("wkshopcode", m.WS), ("capunitcode", m.ET), ("capsetupcode", shift), ("captplantype", "D")));
        return (string)Ok(await Get("CapacityPlanningSearch", Page("CaptPlanId", ("workshop", m.WS))))["data"].Single()["CaptPlanId"];
    }

    /// <summary>
    /// worklist is a JSON array of {name: date, key: shift}, one entry per planned day.
    /// </summary>
    private Task<JToken> Days(M m, string plan, string shift, params (DateTime Day, string Shift)[] days) => Post("CapacityPlanningGivePlanSubmit", null,
        ("wkshopcode", m.WS), ("capunitcode", m.ET), ("captplanid", plan), ("capsetupcode", shift), ("captplantype", "D"),
        ("worklist", new JArray(days.Select(d => new JObject { ["name"] = d.Day.ToString("yyyy-MM-dd"), ["key"] = d.Shift })).ToString()));

    [Fact]
    public async Task CapacityIsPlannedWithAShiftForEachDay()
    {
        // Days well in the future keep the plan days apart from today's data.
        var m = await Master(); var d1 = DateTime.Today.AddDays(30); var d2 = d1.AddDays(1);
        var row = Ok(await Get("CapacityPlanningSearch", Page("CaptPlanId", ("workshop", m.WS))))["data"].Single();
        // Before any plan exists, the search still lists the device type, with a null plan id.
        Assert.Equal((m.ET, (string)null), ((string)row["CaptPlanDeviceTypeid"], (string)row["CaptPlanId"]));
        var plan = await Plan(m);
        // Posting again with the plan's id changes its default shift to BC02.
        Ok(await Post("CapacityPlanSubmit", null, ("wkshopcode", m.WS), ("capunitcode", m.ET), ("captplanid", plan), ("capsetupcode", "BC02")));
        // An empty default shift is refused before the days are checked, and no days at all is
        // refused next.
        Refused(await Days(m, plan, ""), "默认方案选择不能为空");
        Refused(await Days(m, plan, "BC02"), "工作日历选择不能为空");
        Ok(await Days(m, plan, "BC02", (d1, "BC01"), (d2, "BC02")));
        Ok(await Days(m, "", "BC02", (d1, "BC01"))); // no plan id: '' goes into the int m_id as 0

        row = Ok(await Get("CapacityPlanningSearch", Page("CaptPlanId", ("workshop", m.WS))))["data"].Single();
        // The row shows the default shift's name, the span from first to last day, and status Y.
        Assert.Equal(("两班", $"{d1:yyyy-MM-dd}~{d2:yyyy-MM-dd}", "Y"), ((string)row["CaptPlanWorkShift"], (string)row["CaptPlanShopCalendar"], (string)row["CaptPlanStus"]));
        var calendar = Ok(await Get("CapacityPlanningCalendar", ("captplanid", plan)))["data"];
        // Each day keeps its own shift, not the default.
        Assert.Equal(new[] { $"{d1:yyyy-MM-dd}=BC01", $"{d2:yyyy-MM-dd}=BC02" }, calendar.Select(c => (string)c["name"] + "=" + (string)c["key"]).OrderBy(c => c));
        var shifts = Ok(await Get("CapacityPlanningOnclickSelect", ("captplanid", plan), ("datetime", d2.ToString("yyyy-MM-dd"))))["data"];
        // On d2 only its own shift BC02 is marked Y.
        Assert.Equal("N", (string)shifts.Single(s => (string)s["CapCode"] == "BC01")["CapStus"]);
        var two = shifts.Single(s => (string)s["CapCode"] == "BC02");
        Assert.Equal("Y", (string)two["CapStus"]);
        // BC02's list holds the start times 08:00 and 20:00.
        Assert.Equal(new[] { "08:00", "20:00" }, two["list"].Select(t => (string)t));
    }

    [Fact]
    public async Task OrderIsScheduledOnTheBottleneckDevicesOfItsPlannedDays()
    {
        // Days later than the capacity test's keep the two tests' plan days apart.
        var m = await Master(); var wo = Api.Unique("APS"); var d1 = DateTime.Today.AddDays(40); var d2 = d1.AddDays(1);
        // scheduling takes the new orders marked for it (isaps), which no route marks or leaves new once it has steps
        Ok(await Make.Order(api, wo, m.P, 120, m.R, m.WS, "", "1"));
        // The order is set back to NEW and marked for scheduling, so the search below can find it.
        Api.Sql("update TK_Wrk_Man set isaps='Y', status='NEW' where wo_code=@wo; update TK_Wrk_Step set status='NEW' where wo_code=@wo", new { wo });
        var plan = await Plan(m);
        // d1 runs shift BC01 and d2 runs BC02, which the device rows below reflect.
        Ok(await Days(m, plan, "BC01", (d1, "BC01"), (d2, "BC02")));

        var found = Ok(await Get("AdvancedSchedulingSearch", Page("AdvaScheWorkCode", ("wocode", wo))))["data"].Single();
        // S1 is taken as the scheduling step, and the progress reads 0 scheduled of 120.
        Assert.Equal((m.S1, "特急", "0/120.0000"), ((string)found["AdvaScheBotProcid"], (string)found["AdvaSchePiroQue"], (string)found["AdvaScheSpeed"]));
        Task<JToken> Devices(DateTime from, DateTime to) => Get("OnclickAdvancedSchedulingDevice", ("wocode", wo), ("wkshpcode", m.WS), ("partcode", m.P),
            ("botproccode", m.S1), ("startdate", from.ToString("yyyy-MM-dd")), ("enddate", to.ToString("yyyy-MM-dd")));
        // An end day before the start day is refused. The code sits under "rus" here, not at the
        // top.
        Assert.Equal("300", (string)(await Devices(d2, d1))["rus"]["code"]);
        var days = (await Devices(d1, d2))["rows"];
        // One row per day, each with the devices that have a beat rate for S1.
        Assert.Equal(new[] { m.E1, m.E2 }, days[0]["children"].Select(c => (string)c["AdvaDevicNumber"]));
        // E1's rhythm is its beat rate of 60. On d2, under BC02, E2 shows both start times.
        Assert.Equal(("60.0000", "08:00", "20:00"), ((string)days[0]["children"][0]["AdvaDevicRhythm"], (string)days[1]["children"][1]["OneStartDate"], (string)days[1]["children"][1]["TwoStartDate"]));

        // Builds the "yyyy-MM-dd HH:mm" time for a day plus the given hours.
        var at = (DateTime d, int h) => d.AddHours(h).ToString("yyyy-MM-dd HH:mm");
        // Three slots add up to the order's 120: E1 50 on d1, E1 30 on d2 and E2 40 on d2.
        var json = new JArray(
            new JObject { ["AlreDevicNumber"] = m.E1, ["AlreStartDate"] = at(d1, 8), ["AlreEndDate"] = at(d1, 16), ["AlreQty"] = "50" },
            new JObject { ["AlreDevicNumber"] = m.E1, ["AlreStartDate"] = at(d2, 8), ["AlreEndDate"] = at(d2, 12), ["AlreQty"] = "30" },
            new JObject { ["AlreDevicNumber"] = m.E2, ["AlreStartDate"] = at(d2, 9), ["AlreEndDate"] = at(d2, 18), ["AlreQty"] = "40" }).ToString();
        Task<JToken> Submit() => Post("SubmitAlreadyScheduling", null, ("wocode", wo), ("botprocecode", m.S1), ("json", json));
        Ok(await Submit());
        var bott = Step(wo, m.S1);
        // The scheduling step takes all 120, from the earliest slot start, d1 08:00, to the latest
        // slot end, d2 18:00.
        Assert.Equal(("SCHED", 120m, d1.AddHours(8), d2.AddHours(18)), ((string)bott["status"], Dec(bott, "sched_qty"), (DateTime)bott["plan_startdate"], (DateTime)bott["plan_enddate"]));
        // The order becomes SCHED, and S2 is planned over the same two days at midnight.
        Assert.Equal(("SCHED", d1, d2), (await Status(wo), (DateTime)Step(wo, m.S2)["plan_startdate"], (DateTime)Step(wo, m.S2)["plan_enddate"]));
        var sums = Api.Sql("select eqp_code, qty, p_date, t_date from TK_Wrk_EqpApsSum where wo_code=@wo order by eqp_code", new { wo });
        // Rows are ordered by device code, so E1 comes first. Its sum is 50+30 = 80, spanning d1
        // 08:00 to d2 12:00.
        Assert.Equal((80m, d1.AddHours(8), d2.AddHours(12)), (Dec(sums.Rows[0], "qty"), (DateTime)sums.Rows[0]["p_date"], (DateTime)sums.Rows[0]["t_date"]));
        // An order can be scheduled only once.
        Refused(await Submit(), "已经排程");
        // The three submitted slots now show as taken.
        Assert.Equal(3, (await Devices(d1, d2))["Cont"].Count());
        // Once scheduled, the order leaves the scheduling search.
        Assert.Equal(0, (int)Ok(await Get("AdvancedSchedulingSearch", Page("AdvaScheWorkCode", ("wocode", wo))))["count"]);

        // a day with a scheduled order stays in the plan
        Refused(await Days(m, plan, "BC01", (d1, "BC01")), "已排程】工单：" + wo);
    }
}
