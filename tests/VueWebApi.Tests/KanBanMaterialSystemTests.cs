/*
 * Integration tests that drive the web API over HTTP and, where no route writes the data, seed ERP
 * and other tables directly with SQL through Api.Sql. Each test builds its codes with Api.Unique
 * so that its rows can be picked out of a shared database that other tests also fill. Assertions
 * then filter by those codes or prefixes, or compare against a baseline read first. Master data
 * comes from the Make helpers. Ok, Rows and Row turn the response envelope (code, Message, data)
 * into assertions.
 */
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>Kanban boards (api/KanBanManagerent), warehouses and locations (api/MaterialManager),
/// encoding rules, announcements and SOP files (api/SystemSetting).</summary>
public class KanBanMaterialSystemTests
{

    /// <summary>
    /// Fails unless the envelope's code is the string "200", and uses the server's Message as the
    /// failure text so that a refused call explains itself.
    /// </summary>
    private static void Ok(JToken r) => Assert.True((string)r["code"] == "200", (string)r["Message"]);

    /// <summary>
    /// Checks success first, then turns the data array into an array so callers can index it and
    /// enumerate it more than once.
    /// </summary>
    private static JToken[] Rows(JToken r) { Ok(r); return r["data"].ToArray(); }

    /// <summary>
    /// Single makes the lookup an assertion as well: no match, or a duplicate value in the field,
    /// fails the test.
    /// </summary>
    private static JToken Row(JToken r, string field, string value) => Rows(r).Single(x => (string)x[field] == value);

    /// <summary>
    /// Name and spec are built as "物料"+code and "规格"+code, and later assertions on partname rely on
    /// that pattern; uom defaults to empty.
    /// </summary>
    private static Task Material(Api api, string code, string uom = "") => Make.Part(api, code, "物料" + code, "规格" + code, uom);

    // ------------------------------------------------------------------ kanban boards

    [Fact]
    public async Task LineBoardShowsTheWorkshopsOpenOrdersStepsOutputAndDefects()
    {
        var api = await Api.Admin();
        // Fifteen unique codes: two workshops, a unit, two parts, three steps, two routes, one
        // line device, two defects, an outsourcing supplier and the ERP order stem.
        string wa = Api.Unique("WA"), wb = Api.Unique("WB"), uom = Api.Unique("U"), ma = Api.Unique("MA"), mb = Api.Unique("MB"), s1 = Api.Unique("S1"), s2 = Api.Unique("S2"),
            sw = Api.Unique("SW"), ra = Api.Unique("RA"), rb = Api.Unique("RB"), line = Api.Unique("EQ"), d1 = Api.Unique("D1"), d2 = Api.Unique("D2"), wx = Api.Unique("WX"), wo = Api.Unique("WO");
        await Make.Workshop(api, wa); await Make.Workshop(api, wb);
        // The unit's name, "个"+uom, is what the board must return as the order's uom.
        Ok(await api.Post("api/ProductModel/UomAdd", new[] { new { code = uom, name = "个" + uom, digdect = "0", r_ule = "R" } }));
        await Material(api, ma, uom); await Material(api, mb, uom);
        // The line device belongs to workshop wa and both in-house steps run on it; its name,
        // "产线"+line, identifies the in-house output row checked later.
        Ok(await api.Post("api/DeviceManager/AddUpdateDeviceManger", new { id = "", devicecode = line, devicename = "产线" + line, devicetypecode = "", devicegroupcode = "",
            importdate = "2024-01-01", workshopcode = wa, linecode = "", status = "Y", ratio = "1", OperType = "Add" }));
        foreach (var d in new[] { d1, d2 }) Ok(await Make.Defect(api, "Add", d, "缺陷" + d, ""));
        // The supplier's name, "外协"+wx, becomes the linename of the outsourced output row.
        await Make.Supplier(api, wx, "外协" + wx);
        // s1 and s2 are type "Z" and use the line device; sw is type "W" and has the supplier as
        // its resource.
        await Make.Step(api, s1, "工序" + s1, "Z", line); await Make.Step(api, s2, "工序" + s2, "Z", line); await Make.Step(api, sw, "工序" + sw, "W", wx);
        // Route ra runs s1 then s2; route rb runs s1 then the supplier step sw, so sw is step 2 of
        // rb.
        await Make.Route(api, ra, "ra", null, s1, s2); await Make.Route(api, rb, "rb", null, s1, sw);

        // ERP orders A (due tomorrow) and B (in 10 days), released as MES orders: A_1 and B_1 are open, A_2 has its final step done, A_3 is closed
        // synced from the ERP, A's sales order changed in the ERP after the first sync
        Api.Sql("insert into T8ERP_MO(mo_code,so_code,mo_qty,plan_start_date,plan_end_date) values(@wo+'A','SO0'+@wo,1000000,getdate()-2,getdate()+1),(@wo+'B','SO2'+@wo,50,getdate()-1,getdate()+10)", new { wo });
        // The first sync imports both ERP orders, with A still carrying sales order "SO0"+wo.
        Ok(await api.Post("api/ErpSyncMes/SeaveSearchErpOrder"));
        // The ERP row changes after the import and is synced again; the board must later show
        // "SO"+wo, so the resync has to update orders it already holds.
        Api.Sql("update T8ERP_MO set so_code='SO'+@wo where mo_code=@wo+'A'", new { wo });
        Ok(await api.Post("api/ErpSyncMes/SeaveSearchErpOrder"));
        // Releases qty of ERP order erp to the workshop, then creates the MES order erp_n on route
        // ra and returns that code.
        async Task<string> Release(string erp, int n, string part, int qty, string ws)
        {
            await Make.Release(api, erp, part, ws, qty);
            Ok(await Make.Order(api, erp + "_" + n, part, qty, ra, ws, erp, "3", "Update"));
            return erp + "_" + n;
        }
        // A is split into a1 (100), a2 (900000) and a3 (10) in workshop wa; B becomes b1 (50) in
        // wb.
        string a1 = await Release(wo + "A", 1, ma, 100, wa), a2 = await Release(wo + "A", 2, ma, 900000, wa), a3 = await Release(wo + "A", 3, ma, 10, wa), b1 = await Release(wo + "B", 1, mb, 50, wb);
        // Starts one step on the line, then reports it as admin; bad is a semicolon-separated list
        // of defect codes for the ng quantity.
        async Task Run(string o, string part, int seq, string step, int good, int ng = 0, string bad = "")
        {
            Ok(await Make.Start(api, o, part, seq, step, line));
            Ok(await Make.Report(api, o, part, seq, step, line, "", "admin", good, ng, bad));
        }
        // a1 reports 60 good and 2 rejects (one of each defect) at step 1, then 30 good and 1
        // reject at step 2, and stays open.
        await Run(a1, ma, 1, s1, 60, 2, d1 + ";" + d2); await Run(a1, ma, 2, s2, 30, 1);
        // a2 finishes both steps with 900000 each, so its final step is done.
        await Run(a2, ma, 1, s1, 900000); await Run(a2, ma, 2, s2, 900000);
        // a3 is started but never reported, then closed through the production module.
        Ok(await Make.Start(api, a3, ma, 1, s1, line));
        Ok(await api.Post("api/ProductionManagement/ClosedMesOrder?" + Api.Query(("wocode", a3), ("m_po", wo + "A"))));
        // b1 reports no good parts and one d1 reject, which gives d1 two occurrences and d2 one.
        await Run(b1, mb, 1, s1, 0, 1, d1);
        // an order of A's part whose last step is outsourced, and a defect of ten days ago (no route writes a past date)
        var outs = Api.Unique("WO");
        Ok(await Make.Order(api, outs, ma, 800000, rb, wa));
        Ok(await Make.Out(api, outs, ma, 2, sw, wx, "admin", 800000));
        Ok(await Make.In(api, outs, ma, 2, sw, wx, "admin", 800000));
        // This d2 record is ten days old, yet the defect assertion below still counts d2 only
        // once, so it falls outside the board's window.
        Api.Sql("insert into CSR_WorkRecord_Defect(defect_code,wo_code,lm_date) values(@d2,@a1,getdate()-10)", new { d2, a1 });

        var shops = Rows(await api.Get("api/KanBanManagerent/ShopSearch")).Select(x => (string)x["org_code"]);
        Assert.Contains(wa, shops); Assert.Contains(wb, shops);

        // The boards take several workshops as one comma-separated shopcode.
        var shopcode = Api.Query(("shopcode", wa + "," + wb));
        // Only a1 and b1 are listed: a2 and outs have their last step done, and a3 is closed.
        var orders = Rows(await api.Post("api/KanBanManagerent/LineSearchTopLeftData?" + shopcode));
        Assert.Equal(new[] { a1, b1 }, orders.Select(x => (string)x["workcode"]).OrderBy(x => x));
        // a1 shows "SO"+wo, the value written after the first sync, and not the original "SO0"+wo.
        Assert.Equal(new[] { "SO" + wo, "SO2" + wo }, orders.OrderBy(x => (string)x["workcode"]).Select(x => (string)x["saleordercode"]));
        var first = orders.Single(x => (string)x["workcode"] == a1);
        Assert.Equal(("物料" + ma, "个" + uom), ((string)first["partname"], (string)first["uom"]));
        // Each order carries its route's steps as children, sorted here by stepseq before
        // comparing.
        Assert.Equal(new[] { "工序" + s1, "工序" + s2 }, first["children"].OrderBy(x => (int)x["stepseq"]).Select(x => (string)x["stepname"]));
        // An empty shopcode and a workshop with no open order are both refused with "300" and
        // distinct messages, rather than answered with an empty list.
        foreach (var (shop, refusal) in new[] { ("", "车间参数不能为空!"), (Api.Unique("WZ"), "当前车间下无在生产任务!") })
        {
            var refused = await api.Post("api/KanBanManagerent/LineSearchTopLeftData?" + Api.Query(("shopcode", shop)));
            Assert.Equal(("300", refusal), ((string)refused["code"], (string)refused["Message"]));
        }

        // warning is the number of days left to the ERP plan_end_date: A was inserted due at
        // getdate()+1, giving 1 for a1, and B at getdate()+10, giving 10 for b1.
        var due = Rows(await api.Get("api/KanBanManagerent/LineSearchBottomLeftData?" + shopcode));
        Assert.Equal(new[] { (a1, 1), (b1, 10) }, due.Select(x => ((string)x["wo_code"], (int)x["warning"])).OrderBy(x => x.Item1));

        // Only workshop wa is requested, so b1 adds nothing to this output.
        var output = await api.Get("api/KanBanManagerent/LineSearchTopRightData?" + Api.Query(("shopcode", wa)));
        var inHouse = Row(output, "linename", "产线" + line);
        // 900030 equals the good quantities reported at step 2: 900000 for a2 plus 30 for a1. The
        // workshop name comes back as "车间"+wa.
        Assert.Equal(("车间" + wa, "物料" + ma, 900030m), ((string)inHouse["wkshname"], (string)inHouse["partname"], (decimal)inHouse["good_qty"]));
        var outsourced = Row(output, "linename", "外协" + wx);
        // The outsourced row is keyed by the supplier name, has an empty workshop name, and shows
        // the 800000 received from the supplier.
        Assert.Equal(("", "物料" + ma, 800000m), ((string)outsourced["wkshname"], (string)outsourced["partname"], (decimal)outsourced["good_qty"]));

        var defects = Rows(await api.Get("api/KanBanManagerent/LineSearchBottomRightData?" + shopcode));
        // The rows are compared in order, not sorted: d1 with 2 (from a1 and b1) comes before d2
        // with 1, and the ten-day-old d2 record is not counted.
        Assert.Equal(new[] { ("缺陷" + d1, 2), ("缺陷" + d2, 1) }, defects.Select(x => ((string)x["name"], (int)x["cont"])));
    }

    [Fact]
    public async Task PurchaseBoardSumsThisYearsOrdersPerMonthAndVendorAndListsOpenLines()
    {
        // No login here: the board endpoints are read with an Api that has no token.
        var api = new Api();
        string v1 = Api.Unique("V1"), v2 = Api.Unique("V2"), item = Api.Unique("I"), po = Api.Unique("PO");
        // The upper bound leaves room for id+1, the second order's id, without overflow.
        int id = Random.Shared.Next(1_000_000, int.MaxValue - 1);
        // Reads the current month's row, or zeros when there is none, so the test can compare
        // deltas against whatever the shared tables already hold.
        async Task<(decimal, decimal, decimal)> Month()
        {
            var row = Rows(await api.Get("api/KanBanManagerent/PurchaseLeftTop")).SingleOrDefault(x => (string)x["yearmonth"] == DateTime.Now.ToString("yyyy-MM"));
            return row == null ? (0, 0, 0) : ((decimal)row["ordercount"], (decimal)row["orderqty"], (decimal)row["arrivedqty"]);
        }
        var (count0, qty0, arrived0) = await Month();
        // Two orders dated today. v1's order has 100 of item with 40 arrived, due in 3 days, plus
        // 50 of item+"b", fully arrived. v2's order has 10 of item with a null arrived quantity,
        // due yesterday.
        Api.Sql(@"insert into T8ERP_Partner(partner_code,partner_name,is_supplier) values(@v1,'供应商'+@v1,1),(@v2,'供应商'+@v2,1)
            insert into T8ERP_Inventory(inv_code,inv_name,inv_spec,unit_code) values(@item,'物料'+@item,'规格','PCS'),(@item+'b','物料b','规格','KG')
            insert into T8ERP_PurchaseOrder(id,code,voucherdate,vendor_code) values(@id,@po+'1',getdate(),@v1),(@id+1,@po+'2',getdate(),@v2)
            insert into T8ERP_PurchaseOrderDetail(order_id,inventory_code,quantity,arrived_quantity,delivery_date) values
              (@id,@item,100,40,getdate()+3),(@id,@item+'b',50,50,getdate()),(@id+1,@item,10,null,getdate()-1)", new { v1, v2, item, po, id });

        // Two more orders, 100+50+10 = 160 ordered and 40+50+0 = 90 arrived, with the null arrival
        // counting as zero.
        Assert.Equal((count0 + 2, qty0 + 160, arrived0 + 90), await Month());

        var vendors = await api.Get("api/KanBanManagerent/PurchaseLeftBottom");
        var a = Row(vendors, "vendorcode", v1); var b = Row(vendors, "vendorcode", v2);
        // v1 has 150 ordered and 90 arrived, so arrivalrate is 60, that is 90/150 as a percentage.
        Assert.Equal(("供应商" + v1, 150m, 90m, 60m), ((string)a["vendorname"], (decimal)a["orderqty"], (decimal)a["arrivedqty"], (decimal)a["arrivalrate"]));
        // v2's null arrival gives 0 arrived and a rate of 0, not a missing row.
        Assert.Equal((10m, 0m, 0m), ((decimal)b["orderqty"], (decimal)b["arrivedqty"], (decimal)b["arrivalrate"]));

        // Filtered to this test's order codes, because the open-lines list covers every vendor.
        var open = Rows(await api.Get("api/KanBanManagerent/PurchaseRight")).Where(x => ((string)x["pocode"]).StartsWith(po)).OrderBy(x => (string)x["pocode"]).ToArray();
        // The fully arrived item+"b" line is absent. po1 still lacks 100-40 = 60, due in 3 days;
        // po2 lacks all 10 and is one day overdue (-1).
        Assert.Equal(new[] { (po + "1", "物料" + item, 60m, 3), (po + "2", "物料" + item, 10m, -1) },
            open.Select(x => ((string)x["pocode"], (string)x["partname"], (decimal)x["unarrivedqty"], (int)x["warning"])));
    }

    [Fact]
    public async Task WarehouseBoardShowsThisWeeksInAndOutStockPerWarehouseAndShortItems()
    {
        var api = new Api();
        string wa = Api.Unique("WA"), wb = Api.Unique("WB"), i1 = Api.Unique("I1"), i2 = Api.Unique("I2"), rd = Api.Unique("RD");
        // Leaves room for id+1 and id+2.
        int id = Random.Shared.Next(1_000_000, int.MaxValue - 3);
        // Inserts a receipt today into wa, an issue two days ago from wb and a receipt thirty days
        // ago into wa. Stock is 30 of i1 and 5 of i2 in wa and 20 of i1 in wb; i1's minimum is 100
        // and i2's is 0.
        Api.Sql(@"insert into T8ERP_Warehouse(wh_code,wh_name) values(@wa,'仓'+@wa),(@wb,'仓'+@wb)
            insert into T8ERP_Inventory(inv_code,inv_name,unit_code,min_qty) values(@i1,'物料'+@i1,'PCS',100),(@i2,'物料'+@i2,'KG',0)
            insert into T8ERP_RDRecord(id,code,voucherdate,rdflag,business_type,warehouse_code) values
              (@id,@rd+'in',getdate(),'1','采购入库',@wa),(@id+1,@rd+'out',getdate()-2,'0','领料出库',@wb),(@id+2,@rd+'old',getdate()-30,'1','采购入库',@wa)
            insert into T8ERP_RDRecordDetail(rd_id,inventory_code,quantity) values(@id,@i1,30),(@id+1,@i2,5),(@id+2,@i1,1)
            insert into T8ERP_CurrentStock(warehouse_code,inventory_code,quantity) values(@wa,@i1,30),(@wa,@i2,5),(@wb,@i1,20)", new { wa, wb, i1, i2, rd, id });

        // Keeps only this test's vouchers, matched by the rd prefix.
        string[] Mine(JToken r) => Rows(r).Select(x => (string)x["vouchercode"]).Where(x => x.StartsWith(rd)).ToArray();
        // The receipt list shows the new receipt, but neither the issue nor the thirty-day-old
        // receipt.
        Assert.Equal(new[] { rd + "in" }, Mine(await api.Get("api/KanBanManagerent/WareHouseTopLeftData")));
        Assert.Equal(new[] { rd + "out" }, Mine(await api.Get("api/KanBanManagerent/WareHouseTopBottomData")));
        var stock = await api.Get("api/KanBanManagerent/WareHouseRightTopData");
        // wa holds two items totalling 30+5 = 35; wb holds one item with 20.
        Assert.Equal((2, 35m), ((int)Row(stock, "warehousecode", wa)["itemcount"], (decimal)Row(stock, "warehousecode", wa)["qty"]));
        Assert.Equal((1, 20m), ((int)Row(stock, "warehousecode", wb)["itemcount"], (decimal)Row(stock, "warehousecode", wb)["qty"]));
        var shortItems = await api.Get("api/KanBanManagerent/WareHouseRightBottomData");
        // i1's stock is summed across warehouses, 30+20 = 50, and reported short against its
        // minimum of 100.
        Assert.Equal((50m, 100m), ((decimal)Row(shortItems, "partcode", i1)["qty"], (decimal)Row(shortItems, "partcode", i1)["safeqty"]));
        // i2's minimum is 0, so it is not listed as short.
        Assert.DoesNotContain(Rows(shortItems), x => (string)x["partcode"] == i2);
    }

    /// <summary>
    /// Text fields go in the query string; the target workshops go in the body as an array of
    /// wksp_code objects.
    /// </summary>
    private static async Task<JToken> Announce(Api api, string[] shops, string title, string contents, string opertype = "Add", string cancel = "N", string id = null) =>
        await api.Post("api/SystemSetting/SystemAnnouncementAddUpdate?" + Api.Query(("ancetitle", title), ("ancecont", contents), ("level", "1"),
            ("cancel", cancel), ("opertype", opertype), ("id", id)), shops.Select(w => new { wksp_code = w }).ToArray());

    [Fact]
    public async Task WorkshopReportNoticeListsTheAnnouncementsOfTheChosenWorkshops()
    {
        var api = await Api.Admin();
        string wa = Api.Unique("WA"), wb = Api.Unique("WB"), wc = Api.Unique("WC"), t = Api.Unique("T");
        foreach (var w in new[] { wa, wb, wc }) await Make.Workshop(api, w);
        // Two announcements share the same unique title: one with the same contents for wa and wb,
        // and one with different contents for wc.
        Ok(await Announce(api, new[] { wa, wb }, t, "停电" + t));
        Ok(await Announce(api, new[] { wc }, t, "检修" + t));
        var notice = await api.Post("api/KanBanManagerent/WkspReportNotice?" + Api.Query(("shopcode", wa + "," + wb)));
        // The announcement sent to wa and wb comes back once per chosen workshop, and wc's is left
        // out.
        Assert.Equal(new[] { "停电" + t, "停电" + t }, Rows(notice).Select(x => (string)x["contents"]));
        notice = await api.Post("api/KanBanManagerent/WkspReportNotice?" + Api.Query(("shopcode", wc)));
        // Asking for wc alone returns only its own announcement.
        Assert.Equal(new[] { "检修" + t }, Rows(notice).Select(x => (string)x["contents"]));
    }

    // ------------------------------------------------------------------ warehouses and locations

    private static async Task<JToken> Warehouse(Api api, string code, string name, string opertype = "Add", string id = "") =>
        await api.Post("api/MaterialManager/AddUpdateWareHouseDef", new { id, warehousecode = code, warehousename = name, description = "说明" + code, OperType = opertype });

    /// <summary>
    /// stockcode is the code of the warehouse the location belongs to.
    /// </summary>
    private static async Task<JToken> Location(Api api, string code, string stock, string opertype = "Add", string id = "") =>
        await api.Post("api/MaterialManager/AddUpdateStorageDef", new { id, storagecode = code, storagename = "库位" + code, description = "", stockcode = stock, OperType = opertype });

    /// <summary>
    /// Adds page 1 with ten rows to every search, which is enough for the few rows each test
    /// creates.
    /// </summary>
    private static async Task<JToken> Search(Api api, string route, params (string, object)[] args) =>
        await api.Get($"api/{route}?" + Api.Query(args.Concat(new (string, object)[] { ("page", 1), ("rows", 10) }).ToArray()));

    [Fact]
    public async Task WarehousesAreAddedSearchedRenamedAndDeletedOnlyWithoutLocations()
    {
        var api = await Api.Admin();
        // Both codes share prefix p, so one prefix search finds exactly them.
        string p = Api.Unique("WH"), a = p + "a", b = p + "b";
        Ok(await Warehouse(api, a, "成品仓")); Ok(await Warehouse(api, b, "原料仓"));
        var found = await Search(api, "MaterialManager/WareHouseDefSearch", ("warehousecode", p), ("prop", "code"), ("order", "desc"));
        Assert.Equal(2, (int)found["count"]);
        // Sorting by code in descending order puts b first; lm_user is the admin's display name.
        Assert.Equal(new[] { (b, "原料仓", "管理员"), (a, "成品仓", "管理员") }, Rows(found).Select(x => ((string)x["code"], (string)x["name"], (string)x["lm_user"])));

        // Rows(found)[1] is a, because of the descending order; the update keeps the code and
        // changes only the name.
        Ok(await Warehouse(api, a, "半成品仓", "Update", (string)Rows(found)[1]["id"]));
        // The name filter matches part of a name.
        found = await Search(api, "MaterialManager/WareHouseDefSearch", ("warehousecode", p), ("warehousename", "半成品"), ("prop", "code"), ("order", "asc"));
        Assert.Equal(a, (string)Rows(found).Single()["code"]);
        Assert.Equal("半成品仓", (string)Row(await api.Get("api/MaterialManager/WareHouseSelect"), "code", a)["name"]);

        Ok(await Location(api, p + "L", a));
        // A warehouse that still has a location is refused with "300", so the location must be
        // deleted first.
        var refused = await api.Post("api/MaterialManager/DeleteWareHouseDef?" + Api.Query(("warehousecode", a)));
        Assert.Equal(("300", "当前仓库下有关联库位,不允许删除!"), ((string)refused["code"], (string)refused["Message"]));
        Ok(await api.Post("api/MaterialManager/DeleteStorageDef?" + Api.Query(("storagecode", p + "L"))));
        Ok(await api.Post("api/MaterialManager/DeleteWareHouseDef?" + Api.Query(("warehousecode", a))));
        // After the deletes, b is the only p-prefixed code left in the select list.
        Assert.Equal(new[] { b }, Rows(await api.Get("api/MaterialManager/WareHouseSelect")).Select(x => (string)x["code"]).Where(x => x.StartsWith(p)));
    }

    [Fact]
    public async Task LocationsAreAddedToAWarehouseMovedAndDeleted()
    {
        var api = await Api.Admin();
        string p = Api.Unique("LC"), a = p + "WA", b = p + "WB";
        Ok(await Warehouse(api, a, "仓A")); Ok(await Warehouse(api, b, "仓B"));
        Ok(await Location(api, p + "1", a)); Ok(await Location(api, p + "2", a));
        // Sorted by code in ascending order, so index 1 below is location p+"2".
        var inA = await Search(api, "MaterialManager/StorageDefSearch", ("stockcode", a), ("prop", "code"), ("order", "asc"));
        Assert.Equal(new[] { (p + "1", "仓A"), (p + "2", "仓A") }, Rows(inA).Select(x => ((string)x["code"], (string)x["stock_name"])));

        // Updating with another stockcode moves the location from a to b.
        Ok(await Location(api, p + "2", b, "Update", (string)Rows(inA)[1]["id"]));
        var all = await Search(api, "MaterialManager/StorageDefSearch", ("storagecode", p), ("prop", "stock_name"), ("order", "desc"));
        // Sorted by stock_name in descending order, "仓B" comes before "仓A", and each row carries
        // both the warehouse code and its name.
        Assert.Equal(new[] { (p + "2", b, "仓B"), (p + "1", a, "仓A") }, Rows(all).Select(x => ((string)x["code"], (string)x["stock_code"], (string)x["stock_name"])));

        Ok(await api.Post("api/MaterialManager/DeleteStorageDef?" + Api.Query(("storagecode", p + "1"))));
        // With p+"1" deleted, only p+"2" still matches the prefix.
        Assert.Equal(1, (int)(await Search(api, "MaterialManager/StorageDefSearch", ("storagecode", p), ("prop", "id"), ("order", "asc")))["count"]);
    }

    [Fact]
    public async Task SearchesRefuseAnUnknownSortColumnOrDirection()
    {
        var api = await Api.Admin();
        // Sort column and direction are validated, and a column that is not accepted, such as
        // "password", is refused.
        var r = await Search(api, "MaterialManager/WareHouseDefSearch", ("prop", "password"), ("order", "asc"));
        Assert.Equal(("300", "排序字段无效!"), ((string)r["code"], (string)r["Message"]));
        // An unknown direction gets its own message.
        r = await Search(api, "MaterialManager/StorageDefSearch", ("prop", "code"), ("order", "sideways"));
        Assert.Equal(("300", "排序方式无效!"), ((string)r["code"], (string)r["Message"]));
        // The encoding-rule search refuses a column with trailing characters, using a message of
        // its own.
        r = await Search(api, "SystemSetting/EncodingRules", ("prop", "right_code--"), ("order", "asc"));
        Assert.Equal(("300", "排序参数不合法"), ((string)r["code"], (string)r["Message"]));
    }

    // ------------------------------------------------------------------ encoding rules

    /// <summary>A right of its own (no route writes TRight), under a parent no menu shows.</summary>
    private static string Right()
    {
        var code = Api.Unique("R");
        // Type 'APP' in this row is what the rule listing returns as Type.
        Api.Sql("insert into TRight(right_code,right_name,parent_id,is_delete,Type) values(@code,'权限'+@code,'P'+@code,'0','APP')", new { code });
        return code;
    }

    /// <summary>
    /// incbit, the width of the counter, is sent as a string.
    /// </summary>
    private static Task<JToken> SaveRule(Api api, string right, string prefix, string filingdate, int incbit) =>
        api.Post("api/SystemSetting/SaveEncodingRules", new { rightcode = right, rightname = "权限" + right, prefix, filingdate, incbit = incbit.ToString() });

    private static async Task<string> Next(Api api, string right)
    {
        var r = await api.Get("api/SystemSetting/NewEncodingRules?" + Api.Query(("rightcode", right)));
        Ok(r);
        // The first data element is the generated number; Ok has already failed the test if the
        // call was refused.
        return (string)r["data"][0];
    }

    [Fact]
    public async Task EncodingRuleIsSavedListedAndHandsOutTheNextNumberOnEachCall()
    {
        var api = await Api.Admin();
        var right = Right();
        // "年月日" places the date as yyMMdd after the prefix, followed by a four-digit counter.
        Ok(await SaveRule(api, right, "DJ", "年月日", 4));
        var listed = Rows(await Search(api, "SystemSetting/EncodingRules", ("rightname", "权限" + right), ("prop", "right_code"), ("order", "asc"))).Single();
        Assert.Equal(("DJ", "年月日", 4, "APP"), ((string)listed["prefix"], (string)listed["filingdate"], (int)listed["incbit"], (string)listed["Type"]));

        var day = DateTime.Now.ToString("yyMMdd");
        // Each call hands out the next number: DJ, the date, then 0001, 0002, 0003.
        Assert.Equal(new[] { "DJ" + day + "0001", "DJ" + day + "0002", "DJ" + day + "0003" }, new[] { await Next(api, right), await Next(api, right), await Next(api, right) });

        // A right with no rule saved is refused.
        var none = await api.Get("api/SystemSetting/NewEncodingRules?" + Api.Query(("rightcode", Api.Unique("R"))));
        Assert.Equal(("300", "未设置编码规则,生成编码失败!"), ((string)none["code"], (string)none["Message"]));
    }

    [Fact]
    public async Task EncodingRuleDatePartsCounterWideningAndResaveKeepingTheCounter()
    {
        var api = await Api.Admin();
        string month = Right(), year = Right();
        // "年月" gives yyMM, and with a three-digit counter the first number ends in 001.
        Ok(await SaveRule(api, month, "GD", "年月", 3));
        Assert.Equal("GD" + DateTime.Now.ToString("yyMM") + "001", await Next(api, month));

        Ok(await SaveRule(api, year, "Y", "年", 1));
        var numbers = new List<string>();
        // Ten calls on a one-digit counter.
        for (int i = 0; i < 10; i++) numbers.Add(await Next(api, year));
        var yy = DateTime.Now.ToString("yy");
        // The tenth number is Y+yy+10: the counter neither pads nor wraps, and grows past the
        // saved width.
        Assert.Equal(Enumerable.Range(1, 10).Select(n => "Y" + yy + n), numbers);
        var listed = Rows(await Search(api, "SystemSetting/EncodingRules", ("rightname", "权限" + year), ("prop", "right_code"), ("order", "asc"))).Single();
        // The saved width has widened to 2 once the counter reached 10.
        Assert.Equal(2, (int)listed["incbit"]);

        Ok(await SaveRule(api, year, "X", "年月日", 2));
        // After saving again with a new prefix, date part and width, the counter goes on from 10
        // to 11 and does not restart.
        Assert.Equal("X" + DateTime.Now.ToString("yyMMdd") + "11", await Next(api, year));
    }

    // ------------------------------------------------------------------ announcements

    [Fact]
    public async Task AnnouncementsArePostedToWorkshopsSearchedCancelledAndDeleted()
    {
        var api = await Api.Admin();
        string wa = Api.Unique("WA"), wb = Api.Unique("WB"), t = Api.Unique("T");
        await Make.Workshop(api, wa); await Make.Workshop(api, wb);
        Ok(await Announce(api, new[] { wa, wb }, "停电" + t, "明天停电"));
        var found = await Search(api, "SystemSetting/SystemAnnouncementSearch", ("ancetitle", t), ("prop", "wksp_code"), ("order", "asc"));
        // One row per workshop, not cancelled ("N"), last changed by the admin.
        Assert.Equal(new[] { (wa, "车间" + wa, "N", "管理员"), (wb, "车间" + wb, "N", "管理员") },
            Rows(found).Select(x => ((string)x["wksp_code"], (string)x["wksp_name"], (string)x["if_cancel"], (string)x["lm_user"])));

        // Row 0 is wa's, given the sort by wksp_code.
        var id = (string)Rows(found)[0]["id"];
        // The update carries cancel "Y", applies to wa's row only, and replaces its title and
        // contents.
        Ok(await Announce(api, new[] { wa }, "取消停电" + t, "不停电了", "Update", "Y", id));
        var cancelled = Rows(await Search(api, "SystemSetting/SystemAnnouncementSearch", ("wkspcode", wa), ("cancel", "Y"), ("prop", "id"), ("order", "asc"))).Single();
        Assert.Equal(("取消停电" + t, "不停电了"), ((string)cancelled["title"], (string)cancelled["contents"]));
        // Cancelling stamps a cancel date.
        Assert.False(string.IsNullOrEmpty((string)cancelled["cancel_date"]));

        Ok(await api.Post("api/SystemSetting/SystemAnnouncementDelete?" + Api.Query(("id", id))));
        found = await Search(api, "SystemSetting/SystemAnnouncementSearch", ("ancetitle", t), ("prop", "id"), ("order", "asc"));
        // Deleting by id removed only wa's row; wb's row keeps the original title, which still
        // contains t.
        Assert.Equal(new[] { wb }, Rows(found).Select(x => (string)x["wksp_code"]));
    }

    // ------------------------------------------------------------------ SOP files

    /// <summary>multipart/form-data as a browser sends it: the file name as raw UTF-8, the file's own content type.</summary>
    private static async Task<JToken> BrowserUpload(Api api, string path, string fileName, byte[] bytes, params (string, string)[] fields)
    {
        // Sixteen hex characters of a new GUID make the boundary unique for each request.
        var boundary = "----WebKitFormBoundary" + Guid.NewGuid().ToString("N")[..16];
        var body = new MemoryStream();
        void Write(string s) => body.Write(Encoding.UTF8.GetBytes(s));
        // Each text field is its own part and comes before the file part.
        foreach (var (k, v) in fields) Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{k}\"\r\n\r\n{v}\r\n");
        // The content type follows the extension: pdf, mp4, or text/plain for anything else.
        var type = Path.GetExtension(fileName) switch { ".pdf" => "application/pdf", ".mp4" => "video/mp4", _ => "text/plain" };
        // The file name goes inside the quotes as raw UTF-8, with no percent or RFC 5987 encoding.
        Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{fileName}\"\r\nContent-Type: {type}\r\n\r\n");
        body.Write(bytes);
        // The closing boundary ends with "--".
        Write($"\r\n--{boundary}--\r\n");
        var content = new ByteArrayContent(body.ToArray());
        // The header is set as a raw string, so the boundary parameter reaches the server exactly
        // as it is written in the body.
        content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
        // Sent through the raw HttpClient with this hand-built body; the response text is parsed
        // as the usual envelope.
        return JToken.Parse(await api.Text(await api.Http.PostAsync(path, content)));
    }

    [Fact]
    public async Task SopFilesAreVersionedUploadedServedBackAndDeleted()
    {
        var api = await Api.Admin();
        string t1 = Api.Unique("ET"), t2 = Api.Unique("ET"), part = Api.Unique("P");
        // Two device types, so the test can show that versions count separately per device type.
        Ok(await api.Post("api/DeviceManager/AddUpdateDeviceType", new[] { new { code = t1, name = "类型" + t1, description = "" }, new { code = t2, name = "类型" + t2, description = "" } }));
        await Material(api, part);
        // The SOP device list is the list of device types.
        var types = Rows(await api.Get("api/SystemSetting/SystemSopDeviceSearch")).Select(x => (string)x["code"]);
        Assert.Contains(t1, types); Assert.Contains(t2, types);

        // Returns the version to use for the next upload of this device type, file type and part.
        async Task<string> MaxVersion(string type, string file) =>
            (string)(await api.Get("api/SystemSetting/SystemSopMaxVersion?" + Api.Query(("devicetypecode", type), ("filetypecode", file), ("partcode", part))))["data"];
        Task<JToken> Upload(string type, string file, string version, string name, byte[] bytes) => BrowserUpload(api, "api/SystemSetting/SystemSopSava", name, bytes,
            ("devicetypecode", type), ("partcode", part), ("filetypecode", file), ("fileversion", version), ("defilename", "作业书"));

        // With no file yet the answer is V1, and after V1 is uploaded it is V2; t2 with the same
        // file type still starts at V1.
        Assert.Equal("V1", await MaxVersion(t1, "P001"));
        Ok(await Upload(t1, "P001", "V1", "作业v1.pdf", "%PDF-1 v1"u8.ToArray()));
        Assert.Equal("V2", await MaxVersion(t1, "P001"));
        Assert.Equal("V1", await MaxVersion(t2, "P001"));
        Ok(await Upload(t1, "P001", "V2", "作业v2.pdf", "%PDF-1 v2"u8.ToArray()));
        // An mp4 is accepted without its content being checked, so these four bytes are enough.
        Ok(await Upload(t1, "P002", "V1", "检验.mp4", new byte[] { 0, 0, 0, 1 }));
        // A .txt upload is refused with "300".
        var wrong = await Upload(t1, "P003", "V1", "图纸.txt", "x"u8.ToArray());
        Assert.Equal(("300", "文件类型不对，只能导入pdf格式的文件和mp4格式文件！"), ((string)wrong["code"], (string)wrong["Message"]));

        // Three files are stored: two P001 versions and one P002.
        var all = await Search(api, "SystemSetting/SystemSopSearch", ("search", part), ("prop", "id"), ("order", "asc"));
        Assert.Equal(3, (int)all["count"]);
        // check=Y keeps only the latest version per file type, so P001 shows only V2.
        var latest = Rows(await Search(api, "SystemSetting/SystemSopSearch", ("search", part), ("check", "Y"), ("prop", "id"), ("order", "asc")));
        Assert.Equal(new[] { ("作业指导书", "V2", "类型" + t1), ("检验指导书", "V1", "类型" + t1) },
            latest.Select(x => ((string)x["filetype_name"], (string)x["file_version"], (string)x["eqptype_name"])));

        // The first row in id order is the P001 V2 file.
        var v2 = latest[0];
        var view = await api.Post("api/SystemSetting/SystemSopView?" + Api.Query(("id", (string)v2["id"]), ("filepath", (string)v2["file_path"])));
        var url = (string)view["data"];
        // The view URL is the base address plus the stored file_path, percent-encoded.
        Assert.Equal(Api.BaseUrl + (string)v2["file_path"], Uri.UnescapeDataString(url));
        // The served file holds exactly the uploaded bytes.
        Assert.Equal("%PDF-1 v2", await api.Http.GetStringAsync(url));

        Ok(await api.Post("api/SystemSetting/SystemSopDelete?" + Api.Query(("id", (string)v2["id"]), ("filepath", (string)v2["file_path"]))));
        // Deleting the record also removes the file, so the old URL now answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await api.Http.GetAsync(url)).StatusCode);
        Assert.Equal(2, (int)(await Search(api, "SystemSetting/SystemSopSearch", ("search", part), ("prop", "id"), ("order", "asc")))["count"]);

        Ok(await Upload(t2, "P001", "V9", "作业v9.pdf", "%PDF-1 v9"u8.ToArray()));
        Ok(await Upload(t2, "P001", "V10", "作业v10.pdf", "%PDF-1 v10"u8.ToArray()));
        // Versions are compared by number: after V9 and V10 the next is V11, whereas a text
        // comparison would rank V9 highest.
        Assert.Equal("V11", await MaxVersion(t2, "P001"));
        Assert.Contains(Rows(await Search(api, "SystemSetting/SystemSopSearch", ("search", part), ("check", "Y"), ("prop", "id"), ("order", "asc"))),
            x => (string)x["file_version"] == "V10" && (string)x["eqptype_name"] == "类型" + t2);
    }
}
