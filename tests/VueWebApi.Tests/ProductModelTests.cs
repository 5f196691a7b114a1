/*
 * Exercises the manufacturing-model routes of api/ProductModel against the running API, and for a
 * few checks its database through Api.Sql. Private helpers create master data (material types,
 * units, materials, steps, routes, workshops, devices, partners) with codes from Api.Unique and
 * assert a "200" reply, so each test builds its own rows. Replies are JSON envelopes whose code is
 * "200" on success and "300" on refusal, with rows under data; Code, Data and Row read them. Each
 * test then chains add, search, update and delete calls, checking both the rows returned and the
 * refusals that guard data still in use.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>Manufacturing model (api/ProductModel): material types, units, materials, BOM, routes, steps, beat rates.</summary>
public class ProductModelTests
{
    /// <summary>
    /// Route prefix; each URL is this plus an action name.
    /// </summary>
    private const string P = "api/ProductModel/";
    /// <summary>
    /// Asks for one page of up to 1000 rows in ascending order; callers append the sort column
    /// right after prop=, then further filters joined with &amp;.
    /// </summary>
    private const string Page = "page=1&rows=1000&order=asc&prop=";

    /// <summary>A client with the "admin" cookie (the user code) that the front end sends; the routes of
    /// this area want no token.</summary>
    private static Api Client()
    {
        var api = new Api();
        // Set on DefaultRequestHeaders, so every request through this client carries it.
        api.Http.DefaultRequestHeaders.Add("Cookie", "admin=admin");
        return api;
    }

    private static string Code(JToken r) => (string)r["code"];
    private static JArray Data(JToken r) => (JArray)r["data"];
    /// <summary>
    /// Returns null when no row has the value and throws when more than one does, so a duplicated
    /// code fails the test instead of passing by chance.
    /// </summary>
    private static JToken Row(JToken r, string key, string value) => Data(r).SingleOrDefault(x => (string)x[key] == value);

    /// <summary>
    /// Adds a material type under the given stock type, named 类 plus its code, and returns the
    /// code; YCL is the default stock type.
    /// </summary>
    private static async Task<string> MaterialType(Api api, string stock = "YCL")
    {
        var code = Api.Unique("mt");
        var r = await api.Post(P + "AddUpdateMaterialType", new { id = "", materialtypecode = code, materialtypename = "类" + code, stocktypecode = stock, OperType = "Add" });
        Assert.Equal("200", Code(r));
        return code;
    }

    /// <summary>
    /// UomAdd takes an array, so a single unit is sent as a one-element batch with two decimal
    /// places (digdect) and rule R.
    /// </summary>
    private static async Task<string> Uom(Api api)
    {
        var code = Api.Unique("u");
        Assert.Equal("200", Code(await api.Post(P + "UomAdd", new[] { new { code, name = "单" + code, digdect = "2", r_ule = "R" } })));
        return code;
    }

    /// <summary>
    /// Builds the body of AddUpdateInventoryFile without sending it: Add by default, or Update when
    /// given the row id and oper. A null name falls back to 料 plus the code. Stock type is always
    /// YCL, with stock limits 1 to 100.
    /// </summary>
    private static object Material(string code, string uom, string type, string wh = "", string id = "", string oper = "Add", string name = null) => new
    {
        id, materialcode = code, materialname = name ?? "料" + code, materialspec = "规格", uomcode = uom, warehousecode = wh,
        stocktypecode = "YCL", materialtypecode = type, minstockqty = "1", maxstockqty = "100", OperType = oper
    };

    /// <summary>
    /// A material with empty unit and type codes.
    /// </summary>
    private static async Task<string> NewMaterial(Api api, string prefix = "m")
    {
        var code = Api.Unique(prefix);
        Assert.Equal("200", Code(await api.Post(P + "AddUpdateInventoryFile", Material(code, "", ""))));
        return code;
    }

    /// <summary>
    /// Type Z by default; W makes an outsourced step, which links to partners instead of devices.
    /// </summary>
    private static async Task<string> Step(Api api, string type = "Z")
    {
        var code = Api.Unique("s");
        var r = await api.Post(P + "AddUpdateStep", new { id = "", stepcode = code, stepname = "序" + code, steptypecode = type, enable = "Y", description = "d", OperType = "Add" });
        Assert.Equal("200", Code(r));
        return code;
    }

    /// <summary>
    /// Numbers the steps 1, 2, 3 in the order given; for example, Route(api, s3, s1) stores s3 as
    /// seq 1 and s1 as seq 2.
    /// </summary>
    private static async Task<string> Route(Api api, params string[] steps)
    {
        var code = Api.Unique("r");
        var data = steps.Select((s, i) => new { seq = i + 1, stepcode = s, stepname = "序" + s });
        var r = await api.Post(P + "AddUpdateRoute?opertype=Add", new { code, name = "线" + code, description = "d" + code, enable = "Y", Data = data });
        Assert.Equal("200", Code(r));
        return code;
    }

    /// <summary>
    /// Links the part to each listed route and marks def as its default. Called with no routes and
    /// an empty default, it clears the part's links, as the material test relies on.
    /// </summary>
    private static Task<JToken> SaveRoutes(Api api, string part, string def, params string[] routes) =>
        api.Post(P + "SaveInventoryFile?" + Api.Query(("partcode", part), ("defaultroute_code", def)), routes.Select(r => new { code = r, name = r }));

    /// <summary>
    /// Organization of type W under parent 0; its code becomes the workshop of devices and beat
    /// rates.
    /// </summary>
    private static async Task<string> Workshop(Api api)
    {
        var code = Api.Unique("ws");
        var r = await api.Post("api/BasicSetting/AddUpdateOrganization", new { OrganType = "W", OrganCode = code, OrganName = "车间" + code, Operator = "admin", SupUnit = "0", RightCode = "", numvalue = "", OperType = "Add" });
        Assert.Equal("200", Code(r));
        return code;
    }

    /// <summary>
    /// Device in the given workshop; StepAssociationEqp later groups devices under that workshop's
    /// code.
    /// </summary>
    private static async Task<string> Device(Api api, string workshop)
    {
        var code = Api.Unique("e");
        var r = await api.Post("api/DeviceManager/AddUpdateDeviceManger", new { id = "", devicecode = code, devicename = "设备" + code, devicetypecode = "", devicegroupcode = "", importdate = "2024-01-01", workshopcode = workshop, linecode = "", status = "Y", ratio = "1", OperType = "Add" });
        Assert.Equal("200", Code(r));
        return code;
    }

    /// <summary>
    /// Partner of business type WX, which StepAssociationEqp lists under a node coded WX.
    /// </summary>
    private static async Task<string> Partner(Api api)
    {
        var code = Api.Unique("wx");
        var r = await api.Post("api/BasicSetting/AddUpdateCurrentUnit", new { id = "", unitcode = code, unitname = "外协" + code, mtypecode = "", btypecode = "WX", htypecode = "", person = "", contact = "", description = "", OperType = "Add" });
        Assert.Equal("200", Code(r));
        return code;
    }

    /// <summary>
    /// style names the kind of each linked code: E for devices and W for partners, as the tests
    /// pass them.
    /// </summary>
    private static Task<JToken> SaveEqp(Api api, string step, string style, params string[] codes) =>
        api.Post(P + "SaveStepAssociationEqp?stepcode=" + step, codes.Select(c => new { code = c, name = style }));

    /// <summary>A work order on a route (api/ProductionManagement).</summary>
    private static async Task WorkOrder(Api api, string part, string route) => Assert.Equal("200", Code(await Make.Order(api, Api.Unique("wo"), part, 100, route, "")));

    /// <summary>
    /// worklist travels as a JSON string inside the JSON body, not as an array. Lines get seq 1, 2
    /// and so on, with loss 0, so the total equals the base quantity. With opertype Update and a
    /// bomid, the version's lines are replaced, not appended.
    /// </summary>
    private static Task<JToken> AddBom(Api api, string parent, string version, string opertype = "Add", string bomid = "", string status = "Y", params (string code, string qty)[] lines) =>
        api.Post(P + "AddUpdateBoIventory", new
        {
            bomid, parentpartcode = parent, parentpartname = "", parentpartspec = "", status, uomcode = "", quantity = "1", startdate = "2024-01-01", version, opertype,
            worklist = JsonConvert.SerializeObject(lines.Select((l, i) => new { seq = (i + 1).ToString(), smaterirl_code = l.code, base_quantity = l.qty, loss_quantity = "0", total_quantity = l.qty, pn_type = "Z" }))
        });

    [Fact]
    public async Task MaterialTypesAreAddedSearchedUpdatedAndDeleted()
    {
        var api = Client();
        // YCL must be offered as a stock type, since MaterialType uses it by default.
        Assert.Contains(Data(await api.Get(P + "StockTypeSelect")), x => (string)x["code"] == "YCL");
        var a = await MaterialType(api);
        var b = await MaterialType(api, "CP");
        var dup = await api.Post(P + "AddUpdateMaterialType", new { id = "", materialtypecode = a, materialtypename = "x", stocktypecode = "YCL", OperType = "Add" });
        // Re-adding an existing code is refused with 300 instead of overwriting the row.
        Assert.Equal("300", Code(dup));

        var found = await api.Get(P + "MaterialTypeSearch?" + Page + "code&materialtypecode=" + a);
        // Filtering on stock type CP returns b with its stock type's name 成品 in stockname, so the
        // search joins the stock type table.
        Assert.Equal("成品", (string)Row(await api.Get(P + "MaterialTypeSearch?" + Page + "code&stocktypecode=CP"), "code", b)["stockname"]);
        var row = Row(found, "code", a);
        // lm_user holds the operator's display name, 管理员, for the admin user that the cookie
        // names.
        Assert.Equal("管理员", (string)row["lm_user"]);
        // Update takes the row id from the search along with the unchanged code, and moves the
        // type from YCL to CP.
        var upd = await api.Post(P + "AddUpdateMaterialType", new { id = (string)row["id"], materialtypecode = a, materialtypename = "改名", stocktypecode = "CP", OperType = "Update" });
        Assert.Equal("200", Code(upd));
        // After the move, both a and b are listed under CP.
        var cp = await api.Get(P + "StockTypeSelectMaterialType?stocktypecode=CP");
        Assert.Equal("改名", (string)Row(cp, "code", a)["name"]);
        Assert.NotNull(Row(cp, "code", b));

        // b has no materials, so its delete succeeds and a search by its code comes back empty.
        Assert.Equal("200", Code(await api.Post(P + "DeleteMaterialType?materialtypecode=" + b)));
        Assert.Empty(Data(await api.Get(P + "MaterialTypeSearch?" + Page + "code&materialtypecode=" + b)));
    }

    [Fact]
    public async Task UnitsAreAddedInBatchesAndDeletedWhenUnused()
    {
        var api = Client();
        var a = Api.Unique("u");
        var b = Api.Unique("u");
        // One call adds both units; digdect is the number of decimal places.
        var add = await api.Post(P + "UomAdd", new[] { new { code = a, name = "个", digdect = "0", r_ule = "R" }, new { code = b, name = "千克", digdect = "2", r_ule = "R" } });
        Assert.Equal("200", Code(add));
        var c = Api.Unique("u");
        // This batch holds a new code c and the existing code a; the whole batch is refused, and
        // the null row for c below shows that nothing of it was saved.
        var dup = await api.Post(P + "UomAdd", new[] { new { code = c, name = "箱", digdect = "0", r_ule = "R" }, new { code = a, name = "个", digdect = "0", r_ule = "R" } });
        Assert.Equal("300", Code(dup));

        var search = await api.Get(P + "UomSearch?" + Page + "code");
        // digdect comes back as a number: 2 for b.
        Assert.Equal(2, (int)Row(search, "code", b)["digdect"]);
        Assert.Null(Row(search, "code", c));
        Assert.NotNull(Row(await api.Get(P + "UomSelect"), "code", a));

        // A material now uses unit a, so deleting a is refused while the unused b is deleted and
        // leaves UomSelect.
        Assert.Equal("200", Code(await api.Post(P + "AddUpdateInventoryFile", Material(Api.Unique("m"), a, ""))));
        Assert.Equal("300", Code(await api.Post(P + "UomDelete?uomcode=" + a)));
        Assert.Equal("200", Code(await api.Post(P + "UomDelete?uomcode=" + b)));
        var select = await api.Get(P + "UomSelect");
        Assert.Null(Row(select, "code", b));
        Assert.NotNull(Row(select, "code", a));
    }

    [Fact]
    public async Task MaterialsAreFiledWithTheirNamesAndRoutes()
    {
        var api = await Api.Admin();
        var type = await MaterialType(api);
        var uom = await Uom(api);
        var wh = Api.Unique("wh");
        // A warehouse made through api/MaterialManager, so that the material's warehouse name
        // (stck_name) can be checked.
        Assert.Equal("200", Code(await api.Post("api/MaterialManager/AddUpdateWareHouseDef", new { id = "", warehousecode = wh, warehousename = "仓" + wh, description = "", OperType = "Add" })));
        var prefix = Api.Unique("m");
        // Both codes share the prefix, so the partcode filter, a partial match, finds both of
        // them.
        foreach (var n in new[] { "1", "2" })
            Assert.Equal("200", Code(await api.Post(P + "AddUpdateInventoryFile", Material(prefix + n, uom, type, wh))));
        // Adding prefix1 a second time is refused as a duplicate.
        Assert.Equal("300", Code(await api.Post(P + "AddUpdateInventoryFile", Material(prefix + "1", uom, type, wh))));

        var list = await api.Get(P + "InventoryFileSelect?" + Page + "partcode&partcode=" + prefix);
        Assert.Equal(2, Data(list).Count);
        var m1 = Row(list, "partcode", prefix + "1");
        // The select joins unit, stock type, material type and warehouse to their names; stock
        // type YCL reads back as 原材料.
        Assert.Equal(("单" + uom, "原材料", "类" + type, "仓" + wh), ((string)m1["uom_name"], (string)m1["stocktypename"], (string)m1["materialtypename"], (string)m1["stck_name"]));
        var upd = await api.Post(P + "AddUpdateInventoryFile", Material(prefix + "1", uom, type, wh, (string)m1["id"], "Update", "新名"));
        Assert.Equal("200", Code(upd));
        // Filters combine: the material type and the new name together find the renamed row.
        Assert.Equal("新名", (string)Data(await api.Get(P + "InventoryFileSelect?" + Page + "partcode&" + Api.Query(("materialtypecode", type), ("partname", "新名"))))[0]["partname"]);

        var step = await Step(api);
        var r1 = await Route(api, step);
        var r2 = await Route(api, step);
        // Links r1 and r2 to prefix1 with r2 as its default.
        Assert.Equal("200", Code(await SaveRoutes(api, prefix + "1", r2, r1, r2)));
        var assoc = await api.Get(P + "InventoryFileAssociationRoute?partcode=" + prefix + "1");
        // flag Y marks a route linked to this part, and each route row nests its steps under Data.
        Assert.Equal("Y", (string)Row(assoc, "code", r1)["flag"]);
        Assert.Equal(step, (string)Row(assoc, "code", r2)["Data"][0]["stepcode"]);
        // Links belong to each part: prefix2 lists r1 too, but with flag N.
        Assert.Equal("N", (string)Row(await api.Get(P + "InventoryFileAssociationRoute?partcode=" + prefix + "2"), "code", r1)["flag"]);
        var m = Row(await api.Get(P + "InventoryFileSelect?" + Page + "partcode&partcode=" + prefix + "1"), "partcode", prefix + "1");
        // default_route holds the default route's code, and proute_id reads Y for a material that
        // has routes.
        Assert.Equal((r2, "Y"), ((string)m["default_route"], (string)m["proute_id"]));

        // The delete is refused while routes are linked; clearing them with no routes and an empty
        // default lets the next delete pass.
        Assert.Equal("300", Code(await api.Post(P + "DeleteInventoryFile?materialcode=" + prefix + "1")));
        Assert.Equal("200", Code(await SaveRoutes(api, prefix + "1", "")));
        Assert.Equal("N", (string)Row(await api.Get(P + "InventoryFileAssociationRoute?partcode=" + prefix + "1"), "code", r1)["flag"]);
        Assert.Equal("200", Code(await api.Post(P + "DeleteInventoryFile?materialcode=" + prefix + "1")));
        // Only prefix2 is left under the prefix.
        Assert.Single(Data(await api.Get(P + "InventoryFileSelect?" + Page + "partcode&partcode=" + prefix)));
        // prefix2 still uses the type, so the type's delete is refused.
        Assert.Equal("300", Code(await api.Post(P + "DeleteMaterialType?materialtypecode=" + type)));
    }

    [Fact]
    public async Task BomVersionsNumberThemselvesAndKeepTheirLines()
    {
        var api = Client();
        var parent = await NewMaterial(api, "bp");
        var c1 = await NewMaterial(api);
        var c2 = await NewMaterial(api);
        // Before any BOM the next version offered is V1; each add raises it by one.
        Assert.Equal("V1", (string)(await api.Get(P + "MaterielDetailedVsion?parentpartcode=" + parent))["data"]);
        Assert.Equal("200", Code(await AddBom(api, parent, "V1", lines: new[] { (c1, "2"), (c2, "3") })));
        Assert.Equal("V2", (string)(await api.Get(P + "MaterielDetailedVsion?parentpartcode=" + parent))["data"]);
        Assert.Equal("200", Code(await AddBom(api, parent, "V2", lines: new[] { (c1, "5") })));
        Assert.Equal("V3", (string)(await api.Get(P + "MaterielDetailedVsion?parentpartcode=" + parent))["data"]);

        var boms = Data(await api.Get(P + "BoIventorySelect?" + Page + "id&parentpartcode=" + parent));
        // Sorted by id, the versions come back in the order they were added.
        Assert.Equal(new[] { "V1", "V2" }, boms.Select(b => (string)b["version"]));
        // The ids come back as strings and serve as the bomid of later calls.
        var (v1, v2) = ((string)boms[0]["id"], (string)boms[1]["id"]);
        var lines = Data(await api.Get(P + "BoIventorySelectView?bomid=" + v1));
        // Sorted by seq, the lines keep their parts and quantities: c1 with 2, c2 with 3.
        Assert.Equal(new[] { (c1, 2m), (c2, 3m) }, lines.OrderBy(l => (int)l["seq"]).Select(l => ((string)l["partcode"], (decimal)l["base_quantity"])));
        Assert.Equal(c1, (string)Data(await api.Get(P + "BoIventorySelectView?bomid=" + v2)).Single()["partcode"]);

        // Updating V1 with status N and a single line of c2 with 7 replaces both old lines, as the
        // Single below shows.
        Assert.Equal("200", Code(await AddBom(api, parent, "V1", "Update", v1, "N", (c2, "7"))));
        Assert.Equal(7m, (decimal)Data(await api.Get(P + "BoIventorySelectView?bomid=" + v1)).Single()["base_quantity"]);
        // The search filters by status and version together.
        Assert.Equal("N", (string)Data(await api.Get(P + "BoIventorySelect?" + Page + "id&status=N&version=V1&parentpartcode=" + parent)).Single()["status"]);

        // a work order of the BOM: no route writes an order's bom_id
        Api.Sql("insert into TK_Wrk_Man (wo_code, materiel_code, bom_id, status) values (@wo, @parent, @bom, 'NEW')", new { wo = Api.Unique("wo"), parent, bom = int.Parse(v2) });
        // With a work order on V2, both viewing and deleting V2 are refused with 300, while the
        // unused V1 deletes.
        Assert.Equal("300", Code(await api.Get(P + "BoIventorySelectView?bomid=" + v2)));
        Assert.Equal("300", Code(await api.Post(P + "DeleteBoIventory?bomid=" + v2)));
        Assert.Equal("200", Code(await api.Post(P + "DeleteBoIventory?bomid=" + v1)));
        // Only V2 is left after V1's delete.
        Assert.Equal("V2", (string)Data(await api.Get(P + "BoIventorySelect?" + Page + "id&parentpartcode=" + parent)).Single()["version"]);
        // After V3 to V10 the next version is V11. With V1 gone there are nine rows, so a count
        // plus one would give V10, and comparing the versions as text would pick V9 as highest and
        // also give V10; so the number after V is taken as a number.
        for (int v = 3; v <= 10; v++) Assert.Equal("200", Code(await AddBom(api, parent, "V" + v, lines: new[] { (c1, "1") })));
        Assert.Equal("V11", (string)(await api.Get(P + "MaterielDetailedVsion?parentpartcode=" + parent))["data"]);
    }

    [Fact]
    public async Task RoutesListTheirStepsInOrderAndAreDeleted()
    {
        var api = Client();
        var s1 = await Step(api);
        var s2 = await Step(api);
        var s3 = await Step(api);
        // StepSelect lists the new steps.
        Assert.NotNull(Row(await api.Get(P + "StepSelect"), "stepcode", s3));
        var r1 = await Route(api, s1, s2, s3);
        var r2 = await Route(api, s3, s1);
        // A second route with r1's code is refused.
        var dup = await api.Post(P + "AddUpdateRoute?opertype=Add", new { code = r1, name = "x", description = "", enable = "Y", Data = new[] { new { seq = 1, stepcode = s1 } } });
        Assert.Equal("300", Code(dup));

        Assert.Equal("d" + r2, (string)Row(await api.Get(P + "RouteSearch?" + Page + "code&routecode=" + r2), "code", r2)["description"]);
        // Searching by the name 线 plus r1 finds just r1, with the operator's name in lm_user.
        Assert.Equal("管理员", (string)Data(await api.Get(P + "RouteSearch?" + Page + "code&" + Api.Query(("routename", "线" + r1)))).Single()["lm_user"]);
        var view = (await api.Get(P + "ViewRoute?routecode=" + r1))["data"].Single();
        Assert.Equal(("线" + r1, "Y"), ((string)view["name"], (string)view["enable"]));
        Assert.Equal(new[] { s1, s2, s3 }, view["Data"].Select(x => (string)x["stepcode"]));
        // TFlw_Rtdt stores each step of a route with first_choke and last_choke flags, read here
        // in seq order.
        var chokes = Api.Sql("select step_code, first_choke, last_choke from TFlw_Rtdt where rout_code=@r1 order by seq", new { r1 }).Rows;
        // For three steps the flags run YN, NN, NY: only the first step has first_choke Y and only
        // the last has last_choke Y.
        Assert.Equal(new[] { "YN", "NN", "NY" }, chokes.Cast<System.Data.DataRow>().Select(x => (string)x["first_choke"] + (string)x["last_choke"]));

        // r2 edited: its name and steps replaced, r1 as it was
        var id2 = (string)Row(await api.Get(P + "RouteSearch?" + Page + "code&routecode=" + r2), "code", r2)["id"];
        // The new order is s2, s1, s3.
        var steps = new[] { s2, s1, s3 }.Select((s, i) => new { seq = i + 1, stepcode = s });
        // Update needs the row id in the query beside opertype; the reply's Message confirms the
        // change.
        Assert.Equal("修改操作成功!", (string)(await api.Post(P + "AddUpdateRoute?" + Api.Query(("opertype", "Update"), ("id", id2)), new { code = r2, name = "改" + r2, description = "", enable = "Y", Data = steps }))["Message"]);
        var edited = (await api.Get(P + "ViewRoute?routecode=" + r2))["data"].Single();
        Assert.Equal("改" + r2, (string)edited["name"]);
        Assert.Equal(new[] { s2, s1, s3 }, edited["Data"].Select(x => (string)x["stepcode"]));
        // The flags are recomputed for the new order, so the three pairs again read YN, NN, NY,
        // here concatenated.
        Assert.Equal("YNNNNY", string.Concat(Api.Sql("select first_choke, last_choke from TFlw_Rtdt where rout_code=@r2 order by seq", new { r2 }).Rows.Cast<System.Data.DataRow>().Select(x => (string)x[0] + (string)x[1])));
        // r1 is untouched by r2's edit.
        Assert.Equal("线" + r1, (string)(await api.Get(P + "ViewRoute?routecode=" + r1))["data"].Single()["name"]);

        var part = await NewMaterial(api);
        // The part is linked to r1, its default, and to r2.
        Assert.Equal("200", Code(await SaveRoutes(api, part, r1, r1, r2)));
        // r2 deletes even though a part links it, and the part then lists only r1.
        Assert.Equal("200", Code(await api.Post(P + "DeleteRoute?routecode=" + r2)));
        Assert.Empty((await api.Get(P + "ViewRoute?routecode=" + r2))["data"]);
        Assert.Equal(r1, (string)Data(await api.Get(P + "PartSelectRpute?partcode=" + part)).Single()["route_code"]);
        await WorkOrder(api, part, r1);
        // Once a work order uses r1, its delete is refused with 300.
        Assert.Equal("300", Code(await api.Post(P + "DeleteRoute?routecode=" + r1)));
    }

    [Fact]
    public async Task StepsAreKeptWithTheirDevicesPartnersAndDefects()
    {
        var api = await Api.Admin();
        var s1 = await Step(api);
        var s2 = await Step(api, "W");
        // A second step with s1's code is refused.
        Assert.Equal("300", Code(await api.Post(P + "AddUpdateStep", new { id = "", stepcode = s1, stepname = "x", steptypecode = "Z", enable = "Y", description = "", OperType = "Add" })));
        // The search filters by type W and by code.
        var found = Row(await api.Get(P + "StepSearch?" + Page + "stepcode&steptypecode=W&stepcode=" + s2), "stepcode", s2);
        Assert.Equal(("序" + s2, "Y"), ((string)found["stepname"], (string)found["enable"]));

        var ws = await Workshop(api);
        var e1 = await Device(api, ws);
        var e2 = await Device(api, ws);
        var wx = await Partner(api);
        // s1 gets both devices, s2 gets the partner.
        Assert.Equal("200", Code(await SaveEqp(api, s1, "E", e1, e2)));
        Assert.Equal("200", Code(await SaveEqp(api, s2, "W", wx)));
        // StepAssociationEqp returns a tree: one node per workshop code plus a WX node for
        // partners, with children flagged Y when linked to the step.
        var eqp1 = await api.Get(P + "StepAssociationEqp?stepcode=" + s1);
        var shop = Row(eqp1, "code", ws);
        // The workshop node is type E and reads flag Y with both of its devices linked.
        Assert.Equal(("E", "Y"), ((string)shop["type"], (string)shop["flag"]));
        Assert.Equal(new[] { e1, e2 }.OrderBy(c => c), shop["children"].Where(c => (string)c["flag"] == "Y").Select(c => (string)c["code"]).OrderBy(c => c));
        // For s1 the partner is listed under WX but unlinked.
        Assert.Equal("N", (string)Row(eqp1, "code", "WX")["children"].Single(c => (string)c["code"] == wx)["flag"]);
        var eqp2 = await api.Get(P + "StepAssociationEqp?stepcode=" + s2);
        Assert.Equal("Y", (string)Row(eqp2, "code", "WX")["children"].Single(c => (string)c["code"] == wx)["flag"]);
        // For s2 the workshop node reads N, since none of its devices is linked to s2.
        Assert.Equal("N", (string)Row(eqp2, "code", ws)["flag"]);

        var d1 = Api.Unique("d");
        var d2 = Api.Unique("d");
        foreach (var d in new[] { d1, d2 })
            Assert.Equal("200", Code(await api.Post("api/QualityManagement/AddUpdateDedect", new { defectcode = d, defectname = "不良" + d, defectdescr = "", OperType = "Add" })));
        // The defects are made through api/QualityManagement before they can be linked; both are
        // linked to s1.
        Assert.Equal("200", Code(await api.Post(P + "SaveStepAssociationDefect?stepcode=" + s1, new[] { new { code = d1, name = "" }, new { code = d2, name = "" } })));
        var defects = await api.Get(P + "StepAssociationDefect?stepcode=" + s1);
        Assert.Equal(("Y", "Y"), ((string)Row(defects, "code", d1)["flag"], (string)Row(defects, "code", d2)["flag"]));
        // Links belong to each step: s2 shows d1 with flag N.
        Assert.Equal("N", (string)Row(await api.Get(P + "StepAssociationDefect?stepcode=" + s2), "code", d1)["flag"]);
        var flags = Row(await api.Get(P + "StepSearch?" + Page + "stepcode&stepcode=" + s1), "stepcode", s1);
        // StepSearch sums up the links as is_eqp and is_defect flags.
        Assert.Equal(("Y", "Y"), ((string)flags["is_eqp"], (string)flags["is_defect"]));

        // Saving an empty array clears every defect link of s1.
        Assert.Equal("200", Code(await api.Post(P + "SaveStepAssociationDefect?stepcode=" + s1, new object[0])));
        Assert.Equal("N", (string)Row(await api.Get(P + "StepAssociationDefect?stepcode=" + s1), "code", d1)["flag"]);
        await Route(api, s1);
        // s1 is now in a route, so its delete is refused; s2 is in none, so it deletes and leaves
        // both searches.
        Assert.Equal("300", Code(await api.Post(P + "DeleteStep?stepcode=" + s1)));
        Assert.Equal("200", Code(await api.Post(P + "DeleteStep?stepcode=" + s2)));
        Assert.Empty(Data(await api.Get(P + "StepSearch?" + Page + "stepcode&stepcode=" + s2)));
        Assert.Null(Row(await api.Get(P + "StepSelect"), "stepcode", s2));
    }

    [Fact]
    public async Task StepUpdateClearsDevicesOnATypeChangeAndStaysEnabledForOpenWorkOrders()
    {
        var api = await Api.Admin();
        var step = await Step(api);
        var dev = await Device(api, await Workshop(api));
        Assert.Equal("200", Code(await SaveEqp(api, step, "E", dev)));
        var id = (string)Row(await api.Get(P + "StepSearch?" + Page + "stepcode&stepcode=" + step), "stepcode", step)["id"];
        // Builds an Update body that keeps the row id and code while the type and enable vary.
        object Update(string type, string enable) => new { id, stepcode = step, stepname = "改" + step, steptypecode = type, enable, description = "new", OperType = "Update" };

        // An update that keeps type Z leaves the device link in place.
        Assert.Equal("200", Code(await api.Post(P + "AddUpdateStep", Update("Z", "Y"))));
        Assert.Equal(dev, (string)Data(await api.Get(P + "StepSelectEqp?stepcode=" + step)).Single()["code"]);
        // Changing the type to W drops the step's device links; StepSearch then shows flwtype W,
        // is_eqp N, and the new name and description.
        Assert.Equal("200", Code(await api.Post(P + "AddUpdateStep", Update("W", "Y"))));
        Assert.Empty(Data(await api.Get(P + "StepSelectEqp?stepcode=" + step)));
        var row = Row(await api.Get(P + "StepSearch?" + Page + "stepcode&stepcode=" + step), "stepcode", step);
        Assert.Equal(("改" + step, "W", "N", "new"), ((string)row["stepname"], (string)row["flwtype"], (string)row["is_eqp"], (string)row["descr"]));

        // A work order on a route made of this step.
        await WorkOrder(api, await NewMaterial(api), await Route(api, step));
        // Disabling a step that a work order uses is refused with 300, and enable stays Y.
        Assert.Equal("300", Code(await api.Post(P + "AddUpdateStep", Update("W", "N"))));
        Assert.Equal("Y", (string)Row(await api.Get(P + "StepSearch?" + Page + "stepcode&stepcode=" + step), "stepcode", step)["enable"]);
    }

    [Fact]
    public async Task BeatRatesAndPiecePricesAreSetPerPartRouteStepAndDevice()
    {
        var api = await Api.Admin();
        var ws = await Workshop(api);
        var e1 = await Device(api, ws);
        var e2 = await Device(api, ws);
        var wx = await Partner(api);
        var own = await Step(api);
        var outs = await Step(api, "W");
        Assert.Equal("200", Code(await SaveEqp(api, own, "E", e1, e2)));
        Assert.Equal("200", Code(await SaveEqp(api, outs, "W", wx)));
        var route = await Route(api, own, outs);
        var part = await NewMaterial(api);
        // The route is the part's only route and also its default.
        Assert.Equal("200", Code(await SaveRoutes(api, part, route, route)));

        Assert.NotNull(Row(await api.Get(P + "PartSelect"), "partcode", part));
        Assert.Equal(route, (string)Data(await api.Get(P + "PartSelectRpute?partcode=" + part)).Single()["route_code"]);
        var steps = Data(await api.Get(P + "RouteSelectStep?routecode=" + route));
        // RouteSelectStep returns each step with its type in flag; sorting by flag puts W before
        // Z, so the order of the reply does not matter.
        Assert.Equal(new[] { (outs, "W"), (own, "Z") }, steps.Select(s => ((string)s["code"], (string)s["flag"])).OrderBy(s => s.Item2));
        Assert.Equal(new[] { e1, e2 }.OrderBy(c => c), Data(await api.Get(P + "StepSelectEqp?stepcode=" + own)).Select(x => (string)x["code"]).OrderBy(c => c));

        // URL of the device list for one part, route and step, with steptype Z for in-house
        // devices or W for partners.
        string EqpList(string step, string type) => P + "StepSelectEqpList?" + Page + "eqpcode&" + Api.Query(("partcode", part), ("routecode", route), ("stepcode", step), ("steptype", type));
        // Before any rate is saved, both devices are listed with unprice 0.
        Assert.Equal(new[] { 0m, 0m }, Data(await api.Get(EqpList(own, "Z"))).Select(x => (decimal)x["unprice"]));
        // Every rate here uses cavity_qty 2, with the same value for eqp_value and stand_value.
        object Rate(string step, string eqp, string shop, string value, string price) =>
            new { partcode = part, routecode = route, stepcode = step, eqpcode = eqp, wkshopcode = shop, eqp_value = value, stand_value = value, cavity_qty = "2", unprice = price };
        Assert.Equal("200", Code(await api.Post(P + "SaveBeatRate", Rate(own, e1, ws, "10", "0.5"))));
        // Saving the same part, route, step and device again replaces the rate: 12 and 0.8 win
        // over 10 and 0.5, and only one row remains for e1.
        Assert.Equal("200", Code(await api.Post(P + "SaveBeatRate", Rate(own, e1, ws, "12", "0.8"))));
        // The partner's rate carries no workshop.
        Assert.Equal("200", Code(await api.Post(P + "SaveBeatRate", Rate(outs, wx, "", "1", "3"))));

        var list = await api.Get(EqpList(own, "Z"));
        // e1 shows the later values with its workshop code, while e2, never rated, stays at 0.
        Assert.Equal((12m, 0.8m, ws), ((decimal)Row(list, "eqpcode", e1)["eqp_value"], (decimal)Row(list, "eqpcode", e1)["unprice"], (string)Row(list, "eqpcode", e1)["wksp_code"]));
        Assert.Equal(0m, (decimal)Row(list, "eqpcode", e2)["unprice"]);
        Assert.Equal(3m, (decimal)Row(await api.Get(EqpList(outs, "W")), "eqpcode", wx)["unprice"]);

        var rates = Data(await api.Get(P + "BeatRateSearch?" + Page + "eqp_code&partcode=" + part));
        // One row per key: e1 with its workshop's name by join, and the partner with an empty
        // name; sorting puts the empty name last.
        Assert.Equal(new[] { (e1, 0.8m, "车间" + ws), (wx, 3m, "") }, rates.Select(r => ((string)r["eqp_code"], (decimal)r["unprice"], (string)r["wksp_name"])).OrderBy(r => r.Item3 == ""));
        // All four keys together match exactly one rate.
        Assert.Single(Data(await api.Get(P + "BeatRateSearch?" + Page + "eqp_code&" + Api.Query(("partcode", part), ("routecode", route), ("stepcode", outs), ("eqpcode", wx)))));

        // Beat rates on the route block its delete.
        Assert.Equal("300", Code(await api.Post(P + "DeleteRoute?routecode=" + route)));
        // The delete, keyed by part, route, step and device, removes only e1's rate.
        Assert.Equal("200", Code(await api.Post(P + "DeleteBeatRate?" + Api.Query(("partcode", part), ("routecode", route), ("stepcode", own), ("eqpcode", e1)))));
        Assert.Equal(wx, (string)Data(await api.Get(P + "BeatRateSearch?" + Page + "eqp_code&partcode=" + part)).Single()["eqp_code"]);
    }

    [Fact]
    public async Task MaterialInABomOrWithBeatRatesCannotBeDeleted()
    {
        var api = Client();
        var parent = await NewMaterial(api);
        var child = await NewMaterial(api);
        Assert.Equal("200", Code(await AddBom(api, parent, "V1", lines: new[] { (child, "1") })));
        // The messages tell a parent part (主料) of a BOM apart from a child line (子料).
        Assert.Equal("物料已关联BOM清单【主料】,不允许删除!", (string)(await api.Post(P + "DeleteInventoryFile?materialcode=" + parent))["Message"]);
        Assert.Equal("物料已关联BOM清单【子料】,不允许删除!", (string)(await api.Post(P + "DeleteInventoryFile?materialcode=" + child))["Message"]);

        var priced = await NewMaterial(api);
        // The codes r, s and e name no rows made in this test, yet the save succeeds.
        var r = await api.Post(P + "SaveBeatRate", new { partcode = priced, routecode = "r", stepcode = "s", eqpcode = "e", wkshopcode = "", eqp_value = "1", stand_value = "1", cavity_qty = "1", unprice = "1" });
        Assert.Equal("200", Code(r));
        // The beat rate alone blocks the material's delete.
        Assert.Equal("物料已关联节拍工价,不允许删除!", (string)(await api.Post(P + "DeleteInventoryFile?materialcode=" + priced))["Message"]);
    }
}
