/*
 * Runs the Excel import endpoints end to end against the running API. Each test downloads a
 * template workbook through DownLoadExcel, fills rows into it with NPOI and uploads it through
 * ExcelModelCheck. It then calls ExcelCheckData and ExcelImportSubmit with the same FileCode and
 * file name, so the three calls must run in that order and the name ties them together. Import and
 * Imp run that chain for workbooks expected to pass, Errors stops after the row check and returns
 * its error texts, and Search reads back what was stored through the listing endpoints. Codes and
 * names are built from a per-test prefix p and the searches filter on p, so each assertion reads
 * only rows its own test wrote.
 */
using System.Data;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace VueWebApi.Tests;

/// <summary>Excel import of master data (api/ImportExcel): templates, upload and template check, row check, import.</summary>
public class ImportExcelTests
{
    /// <summary>
    /// Base route of the import controller; every helper appends an action name to it.
    /// </summary>
    private const string B = "api/ImportExcel/";

    /// <summary>Tools/ExcelList.cs: each template's FileCode and name.</summary>
    private static readonly (string code, string name)[] Templates =
    {
        ("1", "角色清单"), ("2", "用户清单"), ("3", "工位清单"), ("4", "往来单位"), ("6", "仓库库位清单"), ("7", "容器定义"),
        ("8", "存货档案"), ("9", "设备清单"), ("10", "设备点检项目"), ("22", "设备点检标准"), ("11", "设备保养项目"),
        ("23", "设备保养标准"), ("12", "工装清单"), ("13", "工装点检"), ("14", "工装保养"), ("15", "工序定义"), ("16", "工艺路线"),
        ("24", "节拍工价"), ("17", "质检标准"), ("18", "缺陷定义"), ("19", "生产订单"), ("20", "库存查询"), ("21", "物料清单")
    };


    /// <summary>The template as DownLoadExcel hands out its address.</summary>
    private static async Task<byte[]> Template(Api api, string code)
    {
        // DownLoadExcel answers with the template's address in data, and the bytes are then
        // fetched from that address with the raw HttpClient, so a template absent from the served
        // folder fails at the status check rather than at parsing.
        var answer = await api.Get(B + "DownLoadExcel?FileCode=" + code);
        Assert.Equal("200", (string)answer["code"]);
        var url = (string)answer["data"];
        // The address must end in the template's name from Templates; Single throws for a code not
        // listed there, so only the 23 listed codes can be fetched this way.
        Assert.EndsWith("/Excel/" + Templates.Single(t => t.code == code).name + ".xls", url);
        var response = await api.Http.GetAsync(url);
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsByteArrayAsync();
    }

    /// <summary>The template filled with rows ("sheet index", cells...), as .xls or, with xlsx, copied into an .xlsx.</summary>
    private static byte[] Fill(byte[] template, bool xlsx, params string[][] rows)
    {
        // Templates are read as HSSF, the binary .xls format; with xlsx the sheets are rebuilt in
        // an XSSF workbook that carries only sheet names and header row 0, so any other content of
        // the template is absent from the .xlsx version.
        IWorkbook wb = new HSSFWorkbook(new MemoryStream(template));
        if (xlsx)
        {
            var copy = new XSSFWorkbook();
            for (int s = 0; s < wb.NumberOfSheets; s++)
            {
                var sheet = copy.CreateSheet(wb.GetSheetName(s));
                var header = wb.GetSheetAt(s).GetRow(0);
                // A sheet with no row 0 is still created empty in the copy, which keeps sheet
                // indexes equal to the template's so rows can address sheets by index.
                if (header == null) continue;
                var row = sheet.CreateRow(0);
                // LastCellNum is one past the last cell index, so the loop copies every header
                // cell from column A to the last one.
                for (int c = 0; c < header.LastCellNum; c++) row.CreateCell(c).SetCellValue(header.GetCell(c).StringCellValue);
            }
            wb = copy;
        }
        foreach (var r in rows)
        {
            // r[0] is the sheet index; each new row goes after the sheet's current last row, so
            // several rows for one sheet keep the order they were passed in. Example: with only
            // header row 0, LastRowNum is 0 and the first data row lands in row 1.
            var sheet = wb.GetSheetAt(int.Parse(r[0]));
            var row = sheet.CreateRow(sheet.LastRowNum + 1);
            // Cell c-1 gets r[c], so the first value after the sheet index fills column A; every
            // value is written as text, numbers and dates included, and the server does any
            // conversion.
            for (int c = 1; c < r.Length; c++) row.CreateCell(c - 1).SetCellValue(r[c]);
        }
        // The workbook is written in its own format, .xls or .xlsx bytes, and callers pair it with
        // a file name of the matching extension.
        var ms = new MemoryStream();
        wb.Write(ms);
        return ms.ToArray();
    }

    /// <summary>ExcelModelCheck: the upload as a browser sends it (FileCode and the file, multipart).</summary>
    private static Task<JToken> Upload(Api api, string code, string fileName, byte[] bytes) =>
        api.PostFile(B + "ExcelModelCheck", "file", fileName, bytes, ("FileCode", code));

    /// <summary>
    /// The row check carries no file; it names the earlier upload by FileCode and FileName in the
    /// query string, so it only works after an Upload under the same name.
    /// </summary>
    private static Task<JToken> CheckData(Api api, string code, string fileName) =>
        api.Post(B + "ExcelCheckData?" + Api.Query(("FileCode", code), ("FileName", fileName)));

    /// <summary>
    /// The import also identifies the file only by FileCode and FileName; the tests expect code 300
    /// here when the row check for that name failed.
    /// </summary>
    private static Task<JToken> Submit(Api api, string code, string fileName) =>
        api.Post(B + "ExcelImportSubmit?" + Api.Query(("FileCode", code), ("FileName", fileName)));

    /// <summary>Upload, template check, row check and import of a workbook that passes them all; returns the row check's answer.</summary>
    private static async Task<JToken> Import(Api api, string code, string fileName, byte[] bytes)
    {
        var check = await Upload(api, code, fileName, bytes);
        // The upload answer holds three results: json1 for the file type and save, json2 for the
        // template check, json3 for the data count check; a passing workbook needs code 200 in all
        // three.
        Assert.Equal(new[] { "200", "200", "200" }, new[] { "json1", "json2", "json3" }.Select(j => (string)check[j]["code"]));
        var data = await CheckData(api, code, fileName);
        Assert.Equal("数据验证成功", (string)data["Message"]);
        // A passing row check has an empty error list; its answer is returned because it carries
        // Count, which one test compares with the number of data rows.
        Assert.Empty((JArray)data["list"]);
        var submit = await Submit(api, code, fileName);
        Assert.Equal("导入成功！", (string)submit["Message"]);
        return data;
    }

    /// <summary>Import of the template filled with rows written "sheet|cell|cell...".</summary>
    private static async Task Imp(Api api, string code, string fileName, params string[] rows) =>
        await Import(api, code, fileName, Fill(await Template(api, code), false, rows.Select(r => r.Split('|')).ToArray()));

    /// <summary>The row check's ErrorCont list for the template filled with rows ("sheet|cell|cell...").</summary>
    private static async Task<string[]> Errors(Api api, string code, string fileName, params string[] rows)
    {
        // Only json3 is asserted here, which needs at least one data row in the workbook; the
        // errors under test come from the row check.
        var check = await Upload(api, code, fileName, Fill(await Template(api, code), false, rows.Select(r => r.Split('|')).ToArray()));
        Assert.Equal("200", (string)check["json3"]["code"]);
        var data = await CheckData(api, code, fileName);
        // Code 301 is the row check's failure answer; the ErrorCont texts are returned in list
        // order so callers compare the whole sequence.
        Assert.Equal("301", (string)data["code"]);
        return data["list"].Select(e => (string)e["ErrorCont"]).ToArray();
    }

    private static async Task<JArray> Search(Api api, string path, params (string, object)[] args)
    {
        // Paging arguments page 1, 50 rows and ascending order are appended after the caller's
        // filters, and the caller's prop chooses the sort column; more than 50 matches would be
        // cut to the first page.
        var answer = await api.Get(path + "?" + Api.Query(args.Concat(new (string, object)[] { ("page", 1), ("rows", 50), ("order", "asc") }).ToArray()));
        Assert.Equal("200", (string)answer["code"]);
        return (JArray)answer["data"];
    }

    /// <summary>A workshop (organization of type W): code prefix + "W", name prefix + "车间".</summary>
    private static async Task Workshop(Api api, string p)
    {
        // The workshop is added through the organization endpoint with type W; imports that name a
        // workshop as p + 车间 are then asserted to store its code p + W.
        var org = await api.Post("api/BasicSetting/AddUpdateOrganization", new
        {
            OrganType = "W", OrganCode = p + "W", OrganName = p + "车间", Operator = "admin", SupUnit = "0", RightCode = "", numvalue = "", OperType = "Add"
        });
        Assert.Equal("200", (string)org["code"]);
    }

    /// <summary>
    /// Each listed template is uploaded unchanged under a fresh .xls name, so json2 shows the
    /// server accepts its own template; the failure message carries the template name to show which
    /// one broke.
    /// </summary>
    [Fact]
    public async Task EveryTemplateIsServedAtItsAddressAndPassesItsOwnTemplateCheck()
    {
        var api = await Api.Admin();
        foreach (var (code, name) in Templates)
        {
            var check = await Upload(api, code, Api.Unique("t") + ".xls", await Template(api, code));
            Assert.Equal("文件上传成功！", (string)check["json1"]["Message"]);
            Assert.True((string)check["json2"]["code"] == "200", name + ": " + check["json2"]["Message"]);
            // only the header rows: the data count check refuses it
            Assert.Equal("文件不能为空！", (string)check["json3"]["Message"]);
        }
    }

    /// <summary>
    /// Builds the equipment workbook as .xlsx through Fill with xlsx true, the only test of the
    /// XSSF path; its three sheets hold types, groups and devices that name types and groups by
    /// code and the workshop by name.
    /// </summary>
    [Fact]
    public async Task EquipmentWorkbookImportsTypesGroupsAndEquipmentAndRefusesItsCodesTheSecondTime()
    {
        var api = await Api.Admin();
        var p = Api.Unique("X");
        await Workshop(api, p);
        var bytes = Fill(await Template(api, "9"), true,
            new[] { "0", "1", p + "T1", "类型一", "d1" }, new[] { "0", "2", p + "T2", "类型二", "d2" },
            new[] { "1", "1", p + "G1", "组一", p + "T1", "g1" }, new[] { "1", "2", p + "G2", "组二", p + "T2", "g2" },
            new[] { "2", "1", p + "E1", "设备一", p + "T1", p + "G1", "2024-01-05", p + "车间", "Y", "85" },
            new[] { "2", "2", p + "E2", "设备二", p + "T2", p + "G2", "2024-02-06", p + "车间", "N", "90.5" });
        // Two types, two groups and two devices make six data rows across the three sheets, and
        // the row check's Count is 6.
        Assert.Equal(6, (int)(await Import(api, "9", p + ".xlsx", bytes))["Count"]);

        // The search filters on prefix p and sorts on code, so E1 comes before E2 and the arrays
        // below compare position by position.
        var eqp = await Search(api, "api/DeviceManager/DeviceMangerSearch", ("DeviceCode", p), ("prop", "code"));
        Assert.Equal(new[] { p + "E1", p + "E2" }, eqp.Select(e => (string)e["code"]));
        Assert.Equal(new[] { "类型一", "类型二" }, eqp.Select(e => (string)e["eqptype_name"]));
        Assert.Equal(new[] { "组一", "组二" }, eqp.Select(e => (string)e["eqpgroup_name"]));
        Assert.All(eqp, e => Assert.Equal(p + "W", (string)e["wksp_code"])); // the workshop's code, found by its name
        Assert.All(eqp, e => Assert.Equal(p + "车间", (string)e["wksp_name"]));
        // operation_ration comes back as a number from the text cells 85 and 90.5.
        Assert.Equal(new[] { 85m, 90.5m }, eqp.Select(e => (decimal)e["operation_ration"]));
        // A day written as text in the sheet is stored and returned as a full datetime with a
        // midnight time.
        Assert.Equal("2024-02-06 00:00:00", (string)eqp[1]["input_date"]);

        // the same workbook again: every code already exists
        Assert.Equal("200", (string)(await Upload(api, "9", p + "b.xlsx", bytes))["json2"]["code"]);
        var again = await CheckData(api, "9", p + "b.xlsx");
        Assert.Equal("301", (string)again["code"]);
        // The same bytes under a new name pass the template check again, but the row check finds
        // each of the six codes already stored and reports one entry ending in 已存在 per code.
        Assert.Equal(6, ((JArray)again["list"]).Count(e => ((string)e["ErrorCont"]).EndsWith("已存在")));
        Assert.Equal("300", (string)(await Submit(api, "9", p + "b.xlsx"))["code"]); // the refused file is gone
    }

    /// <summary>
    /// Covers three templates whose sheet columns map to stored fields in ways easy to get wrong:
    /// partner kind, maintenance item flags and user group membership.
    /// </summary>
    [Fact]
    public async Task ImportedColumnsLandWhereTheSearchesReadThem()
    {
        var api = await Api.Admin();
        var p = Api.Unique("C");
        // partners: each kind in its own column (mtype WG, btype WX, htype KH)
        await Import(api, "4", p + ".xls", Fill(await Template(api, "4"), false,
            new[] { "0", "1", p + "1", "外购一", "外购供方", "张", "1", "a1" },
            new[] { "0", "2", p + "2", "外协二", "外协供方", "李", "2", "a2" },
            new[] { "0", "3", p + "3", "客户三", "客户", "王", "3", "a3" }));
        // Each partner kind is searched on its own with UnitAttr, and Single proves exactly one of
        // the three partners matches each kind.
        foreach (var (kind, code) in new[] { ("WG", p + "1"), ("WX", p + "2"), ("KH", p + "3") })
            Assert.Equal(code, (string)(await Search(api, "api/BasicSetting/CurrentUnitSearch", ("CuntUnitCode", p), ("UnitAttr", kind), ("prop", "code"))).Single()["code"]);

        // maintenance items: 是否扫码 and 保养项目要求 as the template check names them
        await Import(api, "11", p + "m.xls", Fill(await Template(api, "11"), false,
            new[] { "0", "1", p + "M1", "保养一", "是", "要求一" }, new[] { "0", "2", p + "M2", "保养二", "否", "要求二" }));
        var items = await Search(api, "api/DeviceManager/DeviceMaiItemSearch", ("maiitemcode", p), ("prop", "code"));
        // The sheet's 是 and 否 are stored as Y and N in isscan.
        Assert.Equal(new[] { "Y", "N" }, items.Select(i => (string)i["isscan"]));
        Assert.Equal(new[] { "要求一", "要求二" }, items.Select(i => (string)i["description"]));

        // users: each in the group that its 用户组编码 names
        await Import(api, "2", p + "u.xls", Fill(await Template(api, "2"), false,
            new[] { "0", "1", p + "G1", "组一", "" }, new[] { "0", "2", p + "G2", "组二", "" },
            new[] { "1", "1", p + "U1", "用户一", "在职", "pw", "", "", "", "计件制", p + "G1" },
            new[] { "1", "2", p + "U2", "用户二", "在职", "pw", "", "", "", "计时制", p + "G2" }));
        // Sheet 0 creates the groups and sheet 1 names them per user in the same workbook, so each
        // user reads back with the group code given on its row.
        var users = await Search(api, "api/BasicSetting/UserSearch", ("UserCode", p), ("prop", "usercode"));
        Assert.Equal(new[] { p + "G1", p + "G2" }, users.Select(u => (string)u["group_code"]));
    }

    /// <summary>
    /// The beat and price template names product, route, step and device by name, so the test first
    /// inserts them with SQL: a material linked to a route, the route holding two steps in seq
    /// order, each step linked to one device in the workshop.
    /// </summary>
    [Fact]
    public async Task BeatAndPriceImportAddsNewRowsAndUpdatesExistingOnes()
    {
        var api = await Api.Admin();
        var p = Api.Unique("B");
        await Workshop(api, p);
        Api.Sql("insert into TMateriel_Info(partcode,partname) values(@code,@name)", new { code = p + "P", name = p + "产品" });
        Api.Sql("insert into TFlw_Rout(code,name) values(@code,@name)", new { code = p + "R", name = p + "路线" });
        Api.Sql("insert into TMateriel_Route(materiel_code,route_code) values(@part,@route)", new { part = p + "P", route = p + "R" });
        foreach (var n in new[] { "1", "2" })
        {
            var (step, eqp) = (p + "S" + n, p + "E" + n);
            Api.Sql("insert into TStep(stepcode,stepname) values(@step,@name)", new { step, name = p + "工序" + n });
            Api.Sql("insert into TFlw_Rtdt(step_code,rout_code,seq) values(@step,@route,@n)", new { step, route = p + "R", n });
            Api.Sql("insert into TEqpInfo(code,name,wksp_code) values(@eqp,@name,@wksp)", new { eqp, name = p + "设备" + n, wksp = p + "W" });
            Api.Sql("insert into TFlw_Rteqp(eqp_code,step_code) values(@eqp,@step)", new { eqp, step });
        }
        // Builds a sheet 0 row for step n: sequence number, product, route, step and device names,
        // then the price, two fixed values 30 and 35, and the quantity that is read back as
        // cavity_qty.
        string[] Row(string n, string price, string qty) => new[] { "0", n, p + "产品", p + "路线", p + "工序" + n, p + "设备" + n, price, "30", "35", qty };
        var template = await Template(api, "24");
        await Import(api, "24", p + "1.xls", Fill(template, false, Row("1", "1.5", "2"), Row("2", "2.5", "1")));
        // The second import repeats both steps, step 1 with price 1.8 and quantity 4 and step 2
        // unchanged, so the search must show one rate per step with the later values rather than
        // four rates.
        await Import(api, "24", p + "2.xls", Fill(template, false, Row("1", "1.8", "4"), Row("2", "2.5", "1")));

        var rates = await Search(api, "api/ProductModel/BeatRateSearch", ("partcode", p + "P"), ("prop", "stepcode"));
        Assert.Equal(new[] { p + "S1", p + "S2" }, rates.Select(r => (string)r["stepcode"]));
        Assert.Equal(new[] { 1.8m, 2.5m }, rates.Select(r => (decimal)r["unprice"]));
        Assert.Equal(new[] { 4m, 1m }, rates.Select(r => (decimal)r["cavity_qty"]));
        // Every rate carries the workshop code p + W, which was set only on the devices inserted
        // above.
        Assert.All(rates, r => Assert.Equal(p + "W", (string)r["wksp_code"]));
    }

    /// <summary>
    /// Each refused upload stops at the first failing result: a bad file ends at json1 and leaves
    /// json2 null, a bad template ends at json2 and leaves json3 null.
    /// </summary>
    [Fact]
    public async Task WrongFilesAndTemplatesAreRefusedBeforeTheRowCheck()
    {
        var api = await Api.Admin();
        var roles = Fill(await Template(api, "1"), false, new[] { "0", "1", Api.Unique("r"), "类型" });

        var text = await Upload(api, "1", Api.Unique("f") + ".txt", "序号,角色类型编号(唯一)"u8.ToArray());
        Assert.Equal(("300", "文件类型不对,上传失败！"), ((string)text["json1"]["code"], (string)text["json1"]["Message"]));
        Assert.Null((string)text["json2"]);
        // A file name without extension is refused in json1, while the upper-case .XLS is
        // accepted, so the extension check ignores case.
        Assert.Equal("300", (string)(await Upload(api, "1", Api.Unique("f"), roles))["json1"]["code"]); // no extension
        Assert.Equal("文件上传成功！", (string)(await Upload(api, "1", Api.Unique("f") + ".XLS", roles))["json1"]["Message"]);
        // FileCode 5 is absent from Templates, and DownLoadExcel answers 300 for it.
        Assert.Equal("300", (string)(await api.Get(B + "DownLoadExcel?FileCode=5"))["code"]);

        var sheets = await Upload(api, "4", Api.Unique("f") + ".xls", roles); // four sheets where two are expected
        // The role workbook uploaded under the partner template fails on its sheet count before
        // any column is compared.
        Assert.Equal(("300", "导入模板不符合规范,请检查sheet数"), ((string)sheets["json2"]["code"], (string)sheets["json2"]["Message"]));
        Assert.Null((string)sheets["json3"]);

        // Changing one header cell of the station template is enough for the column name check to
        // refuse it.
        var station = new HSSFWorkbook(new MemoryStream(await Template(api, "3")));
        station.GetSheetAt(0).GetRow(0).GetCell(2).SetCellValue("工位名称"); // without （唯一）
        var ms = new MemoryStream();
        station.Write(ms);
        var header = await Upload(api, "3", Api.Unique("f") + ".xls", ms.ToArray());
        Assert.Equal(("300", "模板不符合规范,请检查列名"), ((string)header["json2"]["code"], (string)header["json2"]["Message"]));

        var code = await Upload(api, "5", Api.Unique("f") + ".xls", roles); // no template has code 5
        // Code 5 gets past json1 because the file itself is a valid .xls; the template check then
        // rejects the code.
        Assert.Equal(("300", "模板编码错误！"), ((string)code["json2"]["code"], (string)code["json2"]["Message"]));
    }

    /// <summary>
    /// Sheet 0 repeats warehouse code p + 1, and sheet 1 has one location with an empty code and
    /// one naming warehouse p + 9, which no sheet defines.
    /// </summary>
    [Fact]
    public async Task RowCheckReportsEmptyDuplicateAndUnknownCodesInExcelErroForm()
    {
        var api = await Api.Admin();
        var p = Api.Unique("S");
        var file = p + ".xls";
        var check = await Upload(api, "6", file, Fill(await Template(api, "6"), false,
            new[] { "0", "1", p + "1", "仓一", "" }, new[] { "0", "2", p + "1", "仓一又", "" },
            new[] { "1", "1", "", "位一", p + "1", "" }, new[] { "1", "2", p + "L2", "位二", p + "9", "" }));
        Assert.Equal("200", (string)check["json3"]["code"]);

        var data = await CheckData(api, "6", file);
        // A failed row check reports Count 0 whatever the number of rows.
        Assert.Equal(("301", "数据验证失败", 0), ((string)data["code"], (string)data["Message"], (int)data["Count"]));
        // Seq numbers the errors from 1, RoeNumber is the spreadsheet row or / for a check over a
        // whole column; the duplicate is reported at row 3, its second occurrence, and the empty
        // code at row 2, the first location row.
        var list = data["list"].Select(e => ((string)e["Seq"], (string)e["RoeNumber"], (string)e["ErrorField"], (string)e["ErrorCont"])).ToList();
        Assert.Equal(new[]
        {
            ("1", "3", "{仓库编号(唯一)}", "仓库清单:{仓库编号(唯一)}字段" + p + "1重复"),
            ("2", "2", "{库位编号(唯一)}", "库位清单:{库位编号(唯一)}字段不能为空"),
            ("3", "/", "{所属仓库编码}", "库位表:{所属仓库编码}字段中有值在仓库表:{仓库编号(唯一)}中不存在")
        }, list);

        // the refused file is deleted: nothing is imported
        Assert.Equal("300", (string)(await Submit(api, "6", file))["code"]);
        // No warehouse with prefix p exists afterwards, so the valid warehouse row was not stored
        // either.
        Assert.Empty(await Search(api, "api/MaterialManager/WareHouseDefSearch", ("warehousecode", p), ("prop", "code")));
    }

    /// <summary>
    /// Builds a product chain in dependency order, each step relying on the ones before: unit and
    /// material type, warehouse, materials, steps, a route of those steps, a BOM, check items and
    /// an inspection standard, then ERP orders.
    /// </summary>
    [Fact]
    public async Task ProductWorkbooksImportMaterialsStepsRoutesBomsInspectionStandardsAndErpOrders()
    {
        var api = await Api.Admin();
        var p = Api.Unique("P");
        // The unit and the material type are created through their endpoints because the material
        // sheet names them as p + 个 and p + 成品.
        Assert.Equal("200", (string)(await api.Post("api/ProductModel/UomAdd", new[] { new { code = p + "U", name = p + "个", digdect = "0", r_ule = "R" } }))["code"]);
        Assert.Equal("200", (string)(await api.Post("api/ProductModel/AddUpdateMaterialType",
            new { id = "", materialtypecode = p + "T", materialtypename = p + "成品", stocktypecode = "CP", OperType = "Add" }))["code"]);
        // Imp rows are pipe-separated, the first field the sheet index and the rest cells; the
        // trailing pipe leaves an empty last cell.
        await Imp(api, "6", p + "w.xls", $"0|1|{p}WH|{p}仓|");

        // materials: unit, type (with its stock type) and warehouse found by their names
        await Imp(api, "8", p + "m.xls", $"0|1|{p}1|齿轮|M2|{p}个|||{p}成品|{p}仓|5|100",
            $"0|2|{p}2|钢坯|Q235|{p}个|||{p}成品|{p}仓|0|50.5", $"0|3|{p}3|油|L|{p}个|||{p}成品|{p}仓|1|9");
        var parts = await Search(api, "api/ProductModel/InventoryFileSelect", ("partcode", p), ("prop", "partcode"));
        Assert.Equal(new[] { p + "1", p + "2", p + "3" }, parts.Select(m => (string)m["partcode"]));
        Assert.All(parts, m => Assert.Equal((p + "U", "CP", p + "T", p + "WH"),
            ((string)m["uom_code"], (string)m["stocktypecode"], (string)m["materialtypecode"], (string)m["stck_code"])));
        // maxqty comes from the last cell of each material row.
        Assert.Equal(new[] { 100m, 50.5m, 9m }, parts.Select(m => (decimal)m["maxqty"]));

        // steps, then a route of them for material 1: first and last step marked as AddUpdateRoute marks them
        await Imp(api, "15", p + "s.xls", $"0|1|{p}S1|{p}车削|启用", $"0|2|{p}S2|{p}检验|未启用");
        var steps = await Search(api, "api/ProductModel/StepSearch", ("stepcode", p), ("prop", "stepcode"));
        // 启用 and 未启用 are stored as Y and N in enable.
        Assert.Equal(new[] { (p + "车削", "Y"), (p + "检验", "N") }, steps.Select(s => ((string)s["stepname"], (string)s["enable"])));
        // Sheet 0 links route p + R to material p + 1, and sheet 1 lists its two steps with seq 1
        // and 2.
        await Imp(api, "16", p + "r.xls", $"0|1|{p}R|{p}1|齿轮|3|是", $"1|1|{p}R|1|{p}S1|车削|否|30|1|1", $"1|2|{p}R|2|{p}S2|检验|是|10|1|0");
        var route = (await api.Get("api/ProductModel/ViewRoute?routecode=" + p + "R"))["data"].Single();
        Assert.Equal((p + "R", "Y"), ((string)route["name"], (string)route["enable"]));
        Assert.Equal(new[] { p + "S1", p + "S2" }, route["Data"].Select(s => (string)s["stepcode"]));
        // first_choke and last_choke are read with SQL and joined by a pipe: S1 is marked first
        // only and S2 last only.
        Assert.Equal(new[] { "Y|N", "N|Y" }, Api.Sql("select first_choke+'|'+last_choke from TFlw_Rtdt where rout_code=@r order by seq", new { r = p + "R" })
            .AsEnumerable().Select(r => (string)r[0]));
        var linked = (await api.Get("api/ProductModel/InventoryFileAssociationRoute?partcode=" + p + "1"))["data"].Single(r => (string)r["code"] == p + "R");
        Assert.Equal("Y", (string)linked["flag"]);

        // a BOM: its lines go to the BOM with the line's 主表序列号, total = base * (1 + loss %)
        await Imp(api, "21", p + "b.xls", $"0|1|{p}1|齿轮|1|启用|V1", $"1|1|1|{p}2|钢坯|{p}仓|2|10|外购", $"1|2|1|{p}3|油|{p}仓|0.5||外购");
        var bom = (await Search(api, "api/ProductModel/BoIventorySelect", ("parentpartcode", p), ("prop", "partcode"))).Single();
        Assert.Equal(("Y", "V1"), ((string)bom["status"], (string)bom["version"]));
        var lines = (await api.Get("api/ProductModel/BoIventorySelectView?bomid=" + bom["id"]))["data"];
        Assert.Equal(new[] { (p + "2", 2.2m), (p + "3", 0.5m) }, lines.OrderBy(l => (int)l["seq"]).Select(l => ((string)l["partcode"], (decimal)l["total_quantity"])));

        // an inspection standard for material 1 at step 1 of its route, coded 物料编码_工序编码_检验类型
        foreach (var q in new[] { "Q1", "Q2" })
            Assert.Equal("200", (string)(await api.Post("api/QualityManagement/AddUpdateStepCheckItem",
                new { checkitemcode = p + q, checkitemname = "项" + q, checkitemdescr = "", OperType = "Add" }))["code"]);
        // Sheet 1 names Q2 before Q1, and the standard's items are asserted in the order Q1, Q2.
        await Imp(api, "17", p + "q.xls", $"0|1|{p}1|齿轮|首检|{p}R|{p}S1|车削|是", $"1|1|1|2|{p}Q2|B|目测|无毛刺||", $"1|2|1|1|{p}Q1|A|卡尺|外径20|19.9|20.1");
        var std = (await Search(api, "api/QualityManagement/StepCheckStanedSearch", ("stanedcode", p), ("prop", "code"))).Single();
        // The name is built from the name cells of the sheet, 齿轮 and 车削, not from the stored step
        // name p + 车削.
        Assert.Equal(($"{p}1_{p}S1_首检", "齿轮_车削_首检"), ((string)std["code"], (string)std["name"]));
        // The standard code holds the prefix and underscores, so it is escaped for the query
        // string.
        var items = (await api.Post("api/QualityManagement/EditStepCheckStanedSearch?defectcode=" + Uri.EscapeDataString((string)std["code"])))["data"]["Data"];
        Assert.Equal(new[] { (p + "Q1", "外径20"), (p + "Q2", "无毛刺") }, items.Select(i => ((string)i["code"], (string)i["stepcheckitem_desc"])));

        // ERP orders, new and not yet released
        await Imp(api, "19", p + "o.xls", $"0|1|{p}1|齿轮|M2|100|2024-06-30|{p}MO1", $"0|2|{p}2|钢坯|Q235|40|2024-07-15|{p}MO2");
        var orders = await Search(api, "api/ProductionManagement/ErpOrderSearch", ("erpordercode", p), ("prop", "wo"));
        Assert.Equal(new[] { (p + "MO1", p + "1", 100m), (p + "MO2", p + "2", 40m) }, orders.Select(o => ((string)o["wo"], (string)o["partcode"], (decimal)o["qty"])));
        // Imported orders start with status NEW and a released quantity of 0.
        Assert.All(orders, o => Assert.Equal(("NEW", 0m), ((string)o["status"], (decimal)o["relse_qty"])));
        Assert.Equal("2024-07-15 00:00:00", (string)orders[1]["planenddate"]);
    }

    [Fact]
    public async Task StationContainerToolingAndStockWorkbooksFillTheirOwnTables()
    {
        var api = await Api.Admin();
        var p = Api.Unique("O");
        await Workshop(api, p);
        // The parameter is p followed by %, so each like @p matches only codes starting with this
        // test's prefix; Rows joins each result row's values with a pipe so whole rows compare as
        // strings.
        string[] Rows(string sql) => Api.Sql(sql, new { p = p + "%" }).AsEnumerable().Select(r => string.Join("|", r.ItemArray)).ToArray();

        await Imp(api, "3", p + "s.xls", $"0|1|{p}S1|{p}工位一|装配|{p}车间|线一|Y|D1|D2", $"0|2|{p}S2|{p}工位二|检验|{p}车间|线二|N|D3|D4");
        Assert.Equal(new[] { $"{p}S1|装配|{p}W|线一|Y|D1|D2", $"{p}S2|检验|{p}W|线二|N|D3|D4" }, // the workshop's code, found by its name
            Rows("select code,stationtype,wksp_code,line_name,enable,datamark1,datamark2 from TStation where code like @p order by code"));
        await Imp(api, "7", p + "c.xls", $"0|1|{p}C1|{p}箱一|1.5|周转箱", $"0|2|{p}C2|{p}箱二|2|托盘");
        // Decimal columns come back with four places, as 1.5 becomes 1.5000.
        Assert.Equal(new[] { $"{p}C1|1.5000|周转箱", $"{p}C2|2.0000|托盘" }, Rows("select code,weight,containertype from TContainer where code like @p order by code"));
        await Imp(api, "12", p + "t.xls", $"0|1|{p}T1|{p}模一|注塑模|4|100000|Y", $"0|2|{p}T2|{p}模二|冲压模|1|5000|N");
        Assert.Equal(new[] { $"{p}T1|注塑模|4.0000|100000.0000|Y", $"{p}T2|冲压模|1.0000|5000.0000|N" },
            Rows("select code,tooltype,cavity_qty,life_qty,enable from TTool where code like @p order by code"));
        // The first cell of each sheet 1 row names its main record, so K1 gets two detail rows and
        // K2 one.
        await Imp(api, "13", p + "k.xls", $"0|1|{p}K1|{p}点检一", $"0|2|{p}K2|{p}点检二",
            $"1|1|{p}K1|点检一|1|{p}B1|型腔|无毛刺|日", $"1|2|{p}K1|点检一|2|{p}B2|顶针|顺畅|周", $"1|3|{p}K2|点检二|1|{p}B3|导柱|润滑|月");
        Assert.Equal(new[] { $"{p}K1|1|{p}B1|型腔|无毛刺|日", $"{p}K1|2|{p}B2|顶针|顺畅|周", $"{p}K2|1|{p}B3|导柱|润滑|月" },
            Rows("select toolchk_main_code,seq,code,name,chkdesc,cycle from TToolchk_Deta where code like @p order by code"));
        // Two main records for two sheet 0 rows, although three detail rows were imported.
        Assert.Equal(2, Rows("select code from TToolchk_Main where code like @p").Length);
        await Imp(api, "14", p + "m.xls", $"0|1|{p}M1|{p}保养一", $"0|2|{p}M2|{p}保养二",
            $"1|1|{p}M1|保养一|1|{p}N1|型腔|清洁|一级", $"1|2|{p}M2|保养二|1|{p}N2|导柱|加油|二级");
        Assert.Equal(new[] { $"{p}M1|{p}保养一|{p}N1|清洁|一级", $"{p}M2|{p}保养二|{p}N2|加油|二级" },
            Rows("select M.code,M.name,D.code,D.chk_desc,D.mai_grade from TToolmai_Main M join TToolmai_Deta D on D.toolmai_main_code=M.code where M.code like @p order by M.code"));

        // stock in those containers, at a location of the warehouse workbook
        await Imp(api, "6", p + "w.xls", $"0|1|{p}WH|{p}仓|", $"1|1|{p}L|{p}位|{p}WH|");
        // Two materials are added with empty unit, warehouse and type because the stock sheet
        // names p + P1 and p + P2.
        foreach (var n in new[] { "1", "2" })
            Assert.Equal("200", (string)(await api.Post("api/ProductModel/AddUpdateInventoryFile", new
            {
                id = "", materialcode = p + "P" + n, materialname = "料", materialspec = "", uomcode = "", warehousecode = "",
                stocktypecode = "", materialtypecode = "", minstockqty = "0", maxstockqty = "0", OperType = "Add"
            }))["code"]);
        // Both stock rows use location p + L from the warehouse workbook and the containers C1 and
        // C2 from the container workbook.
        await Imp(api, "20", p + "k.xls", $"0|1|{p}L|{p}P1|x|F1|{p}C1|B1|L1|宝钢|20", $"0|2|{p}L|{p}P2|x|F2|{p}C2|B2|L2|自制|7.5");
        Assert.Equal(new[] { $"{p}L|{p}P1|F1|{p}C1|B1|L1|宝钢|20.0000", $"{p}L|{p}P2|F2|{p}C2|B2|L2|自制|7.5000" },
            Rows("select location_code,part_number,flow_card,tote_id,barcode,lot_no,supplier_name,qty from mes_tk_wms_stock where part_number like @p order by part_number"));
        // a container that holds one material takes no other (getSamePNofTote)
        Assert.Equal(new[] { $"库存表:{{容器编码}}字段{p}C1中已有其他物料的库存,不能放入物料{p}P2" },
            await Errors(api, "20", p + "x.xls", $"0|1|{p}L|{p}P2|x|F3|{p}C1|B3|L3|宝钢|1"));
    }

    /// <summary>
    /// Sheet 0 of each standard template repeats the items with new descriptions; every standard on
    /// sheet 1 receives all items of sheet 0 with those descriptions, not the ones from the item
    /// import.
    /// </summary>
    [Fact]
    public async Task DeviceStandardWorkbooksGiveEachStandardOfTheSecondSheetTheItemsOfTheFirst()
    {
        var api = await Api.Admin();
        var p = Api.Unique("D");
        await Imp(api, "10", p + "i.xls", $"0|1|{p}I1|油位|日|是|油位正常", $"0|2|{p}I2|噪音|周|否|无异响");
        await Imp(api, "22", p + "c.xls", $"0|1|{p}I1|油位|日|是|看油标", $"0|2|{p}I2|噪音|周|否|听", $"1|1|{p}A|冲床点检|说明", $"1|2|{p}B|车床点检|");
        var checks = await Search(api, "api/DeviceManager/DeviceCheckStandArdSearch", ("checkstandcode", p), ("prop", "code"));
        Assert.Equal(new[] { (p + "A", "冲床点检", "Y"), (p + "B", "车床点检", "Y") }, checks.Select(c => ((string)c["code"], (string)c["name"], (string)c["iscontr"])));
        foreach (var c in checks)
        {
            var view = (await api.Post("api/DeviceManager/ViewDeviceCheckStanedSearch?checkstand_code=" + c["code"]))["data"]["Data"];
            // The cycles 日 and 周 are stored as D and W, and 是 and 否 as Y and N.
            Assert.Equal(new[] { $"{p}I1|看油标|Y|D", $"{p}I2|听|N|W" }, view.Select(i => $"{i["code"]}|{i["chkdesc"]}|{i["isscan"]}|{i["cycle"]}"));
        }

        await Imp(api, "11", p + "j.xls", $"0|1|{p}M1|换油|是|更换机油", $"0|2|{p}M2|紧固|否|紧固螺栓");
        await Imp(api, "23", p + "r.xls", $"0|1|{p}M1|换油|是|放净旧油", $"0|2|{p}M2|紧固|否|全部螺栓", $"1|1|{p}A|冲床保养|月|说明", $"1|2|{p}B|车床保养|季|");
        var repairs = await Search(api, "api/DeviceManager/DeviceRepairStandArdSearch", ("repairstandcode", p), ("prop", "code"));
        // main_cycle keeps the sheet text as written.
        Assert.Equal(new[] { (p + "A", "月"), (p + "B", "季") }, repairs.Select(r => ((string)r["code"], (string)r["main_cycle"])));
        // Standard B had an empty description cell and still receives both items of sheet 0.
        var items = (await api.Post("api/DeviceManager/ViewDeviceRepairStanedSearch?repairstand_code=" + p + "B"))["data"]["Data"];
        Assert.Equal(new[] { $"{p}M1|放净旧油|Y", $"{p}M2|全部螺栓|N" }, items.Select(i => $"{i["code"]}|{i["chk_desc"]}|{i["isscan"]}"));
    }

    /// <summary>
    /// Each Errors call compares the full message list in order, so a change in the wording or
    /// order of the checks fails the test.
    /// </summary>
    [Fact]
    public async Task RowChecksReportUnknownReferencesUnlinkedStepsAndAMissingStandard()
    {
        var api = await Api.Admin();
        var p = Api.Unique("E");
        // The route names unknown material X, its step names unknown step S, and sheet 1 names
        // route Q, which sheet 0 does not define.
        Assert.Equal(new[] { $"工艺路线表:{{物料编码}}字段{p}X不存在", $"工艺路线工序表:{{工序编码}}字段{p}S不存在",
            "工艺路线工序表:{工艺路线}字段中有值在工艺路线表:{工艺路线(唯一)}中不存在" },
            await Errors(api, "16", p + "r.xls", $"0|1|{p}R|{p}X|x|1|是", $"1|1|{p}Q|1|{p}S|x|否|1|1|1"));
        // The standard names unknown material X, step S that route R is not linked to, and unknown
        // check item Q.
        Assert.Equal(new[] { $"质检标准表:{{物料编码}}字段{p}X不存在", $"工艺路线关联工序:{{工艺路线}}字段:【{p}R】对应工序编码：【{p}S】未关联",
            $"检验项目表:{{检验项目}}字段{p}Q不存在" },
            await Errors(api, "17", p + "q.xls", $"0|1|{p}X|x|首检|{p}R|{p}S|x|是", $"1|1|1|1|{p}Q|A|x|x||"));
        // Only sheet 0 gets a row here, with unknown item I; the standards sheet has none, and the
        // check reports its code field as empty.
        Assert.Equal(new[] { $"设备点检项目表:{{点检项目编号(唯一)}}字段{p}I不存在", "点检标准:{点检标准编号(唯一)}字段不能为空" },
            await Errors(api, "22", p + "c.xls", $"0|1|{p}I|x|日|是|x"));
    }
}
