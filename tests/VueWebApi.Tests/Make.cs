using Newtonsoft.Json.Linq;

namespace VueWebApi.Tests;

/// <summary>Master data, orders and their production, made through the routes of api/BasicSetting, api/ProductModel,
/// api/QualityManagement and api/ProductionManagement for the tests that read them (the client of Api.Admin()).</summary>
public static class Make
{
    const string PMod = "api/ProductModel/", Q = "api/QualityManagement/", PM = "api/ProductionManagement/";

    /// <summary>A workshop (TOrganization 'W') named 车间 + its code.</summary>
    public static async Task Workshop(Api api, string code) => Dev.Ok(await api.Post("api/BasicSetting/AddUpdateOrganization",
        new { OrganType = "W", OrganCode = code, OrganName = "车间" + code, Operator = "admin", SupUnit = "0", RightCode = "", numvalue = "", OperType = "Add" }));

    /// <summary>A group with its users, paid by the piece.</summary>
    public static async Task Group(Api api, string code, string name, params (string code, string name)[] users)
    {
        Dev.Ok(await api.Post("api/BasicSetting/UserGroupAdd", new[] { new { code, name, flag = "" } }));
        foreach (var u in users)
            Dev.Ok(await api.Post("api/BasicSetting/AddUpdateUser", new
            {
                id = "", UserCode = u.code, UserName = u.name, Password = "pw", Enable = "Y", StuOrg = "", groupcode = code,
                wagetype = "JJ", Mobile = "", Email = "", Operator = "admin", OperType = "Add"
            }));
    }

    /// <summary>An outsourcing supplier (partner of type WX).</summary>
    public static async Task Supplier(Api api, string code, string name) => Dev.Ok(await api.Post("api/BasicSetting/AddUpdateCurrentUnit", new
    {
        id = "", unitcode = code, unitname = name, mtypecode = "", btypecode = "WX", htypecode = "", person = "", contact = "", description = "", OperType = "Add"
    }));

    public static async Task Part(Api api, string code, string name, string spec, string uom = "") => Dev.Ok(await api.Post(PMod + "AddUpdateInventoryFile", new
    {
        id = "", materialcode = code, materialname = name, materialspec = spec, uomcode = uom, warehousecode = "",
        stocktypecode = "CP", materialtypecode = "", minstockqty = "0", maxstockqty = "0", OperType = "Add"
    }));

    /// <summary>A step, in-house (Z) on the given devices or outsourced (W) to the given suppliers.</summary>
    public static async Task Step(Api api, string code, string name, string type, params string[] eqps)
    {
        Dev.Ok(await api.Post(PMod + "AddUpdateStep", new { id = "", stepcode = code, stepname = name, steptypecode = type, enable = "Y", description = "", OperType = "Add" }));
        if (eqps.Length > 0)
            Dev.Ok(await api.Post(PMod + "SaveStepAssociationEqp?stepcode=" + code, eqps.Select(e => new { code = e, name = type == "W" ? "W" : "E" })));
    }

    public static async Task StepDefects(Api api, string step, params string[] defects) =>
        Dev.Ok(await api.Post(PMod + "SaveStepAssociationDefect?stepcode=" + step, defects.Select(d => new { code = d, name = "" })));

    /// <summary>A route of the steps in their order; with a part, that part's default route.</summary>
    public static async Task Route(Api api, string code, string name, string part, params string[] steps)
    {
        Dev.Ok(await api.Post(PMod + "AddUpdateRoute?opertype=Add", new
        {
            code, name, description = "", enable = "Y", Data = steps.Select((s, i) => new { seq = i + 1, stepcode = s, stepname = "" })
        }));
        if (part != null)
            Dev.Ok(await api.Post(PMod + "SaveInventoryFile?" + Api.Query(("partcode", part), ("defaultroute_code", code)), new[] { new { code, name = "" } }));
    }

    /// <summary>The beat and the piece price of a part's step on a device.</summary>
    public static async Task BeatRate(Api api, string part, string route, string step, string eqp, string ws, string beat, string price) =>
        Dev.Ok(await api.Post(PMod + "SaveBeatRate", new
        {
            partcode = part, routecode = route, stepcode = step, eqpcode = eqp, wkshopcode = ws, eqp_value = beat, stand_value = beat, cavity_qty = "1", unprice = price
        }));

    public static Task<JToken> Defect(Api api, string oper, string code, string name, string descr) =>
        api.Post(Q + "AddUpdateDedect", new { defectcode = code, defectname = name, defectdescr = descr, OperType = oper });

    public static Task<JToken> Item(Api api, string oper, string code, string name, string descr) =>
        api.Post(Q + "AddUpdateStepCheckItem", new { checkitemcode = code, checkitemname = name, checkitemdescr = descr, OperType = oper });

    public static Task<JToken> Standard(Api api, string oper, string code, string name, params (string item, string desc)[] items) =>
        api.Post(Q + "AddUpdateStepCheckStaned?opertype=" + oper, new
        {
            code, name, description = "说明" + name,
            Data = items.Select((i, n) => new { stepcheckitem_seq = n + 1, stepcheckitem_code = i.item, stepcheckitem_desc = i.desc })
        });

    /// <summary>A quantity of an ERP order (TKimp_Ewo) released as one new MES order, erp_n (MarkSaveErpOrder, as the front end sends its row).</summary>
    public static async Task Release(Api api, string erp, string part, string ws, int qty)
    {
        var o = Dev.Ok(await api.Get(PM + "ErpOrderSearch?" + Api.Query(("erpordercode", erp), ("page", 1), ("rows", 10), ("prop", "wo"), ("order", "asc")))).Single();
        Dev.Ok(await api.Post(PM + "MarkSaveErpOrder", new
        {
            erporderid = (string)o["id"], erpordercode = erp, partcode = part, wkshopcode = ws, warehousecode = "",
            erpqty = (string)o["qty"], markqty = qty.ToString(), ordernum = "1", relse_qty = (string)o["relse_qty"]
        }));
    }

    /// <summary>A MES order with the steps of its route (Add), or an order split from the ERP given its route and steps (Update).</summary>
    public static Task<JToken> Order(Api api, string wo, string part, int qty, string route, string ws, string source = "", string lev = "3", string oper = "Add") =>
        api.Post(PM + "AddUpdateMesOrder", new
        {
            mesorderstus = "", sourceorder = source, ordertype = "PO", mesordercode = wo, partcode = part, mesqty = qty.ToString(), routecode = route,
            wkshopcode = ws, planstartdate = "2024-05-01", planenddate = "2024-05-10", orderlev = lev, OperType = oper
        });

    public static Task<JToken> Start(Api api, string wo, string part, int seq, string step, string eqp, int qty = 100) => api.Post(PM + "SavaMesOrderStepStart",
        new { mesordercode = wo, partcode = part, stepseq = seq.ToString(), stepcode = step, eqpcode = eqp, taskqty = qty.ToString(), startqty = qty.ToString() });

    public static Task<JToken> Report(Api api, string wo, string part, int seq, string step, string eqp, string group, string users, int good, int ng = 0, string bad = "", int qty = 100) =>
        api.Post(PM + "SavaMesOrderStepReport", new
        {
            mesordercode = wo, partcode = part, stepseq = seq.ToString(), stepcode = step, eqpcode = eqp, usergroupcode = group, reportuser = users,
            taskqty = qty.ToString(), startqty = qty.ToString(), reportqty = good.ToString(), ngqty = ng.ToString(), badcode = bad, remarks = ""
        });

    /// <summary>An outsourced step's goods sent out to a supplier.</summary>
    public static Task<JToken> Out(Api api, string wo, string part, int seq, string step, string wx, string user, int qty) => api.Post(PM + "SavaMesOrderStepOut",
        new { mesordercode = wo, partcode = part, stepseq = seq.ToString(), stepcode = step, wxcode = wx, outuser = user, taskqty = "100", fqty = qty.ToString() });

    /// <summary>An outsourced step's goods received back from a supplier.</summary>
    public static Task<JToken> In(Api api, string wo, string part, int seq, string step, string wx, string user, int good, int ng = 0, string bad = "") =>
        api.Post(PM + "SavaMesOrderStepIn", new
        {
            mesordercode = wo, partcode = part, stepseq = seq.ToString(), stepcode = step, wxcode = wx, inuser = user, taskqty = "100",
            sqty = good.ToString(), ngqty = ng.ToString(), badcode = bad, remarks = ""
        });
}
