using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace VueWebApi.Tests;

/// <summary>Excel import of master data (api/ImportExcel): templates, upload and template check, row check, import.</summary>
public class ImportExcelTests
{
    private const string B = "api/ImportExcel/";

    /// <summary>Tools/ExcelList.cs: each template's FileCode and name.</summary>
    private static readonly (string code, string name)[] Templates =
    {
        ("1", "角色清单"), ("2", "用户清单"), ("3", "工位清单"), ("4", "往来单位"), ("6", "仓库库位清单"), ("7", "容器定义"),
        ("8", "存货档案"), ("9", "设备清单"), ("10", "设备点检项目"), ("22", "设备点检标准"), ("11", "设备保养项目"),
        ("23", "设备保养标准"), ("12", "工装清单"), ("13", "工装点检"), ("14", "工装保养"), ("15", "工序定义"), ("16", "工艺路线"),
        ("24", "节拍工价"), ("17", "质检标准"), ("18", "缺陷定义"), ("19", "生产订单"), ("20", "库存查询"), ("21", "物料清单")
    };

    /// <summary>Logged in as admin, with the cookie "admin" (the operator's usercode) that the front end sends.</summary>
    private static async Task<Api> Admin()
    {
        var api = await Api.Admin();
        api.Http.DefaultRequestHeaders.Add("Cookie", "admin=admin");
        return api;
    }

    /// <summary>The template as DownLoadExcel hands out its address.</summary>
    private static async Task<byte[]> Template(Api api, string code)
    {
        var answer = await api.Get(B + "DownLoadExcel?FileCode=" + code);
        Assert.Equal("200", (string)answer["code"]);
        var url = (string)answer["data"];
        Assert.EndsWith("/Excel/" + Templates.Single(t => t.code == code).name + ".xls", url);
        var response = await api.Http.GetAsync(url);
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsByteArrayAsync();
    }

    /// <summary>The template filled with rows ("sheet index", cells...), as .xls or, with xlsx, copied into an .xlsx.</summary>
    private static byte[] Fill(byte[] template, bool xlsx, params string[][] rows)
    {
        IWorkbook wb = new HSSFWorkbook(new MemoryStream(template));
        if (xlsx)
        {
            var copy = new XSSFWorkbook();
            for (int s = 0; s < wb.NumberOfSheets; s++)
            {
                var sheet = copy.CreateSheet(wb.GetSheetName(s));
                var header = wb.GetSheetAt(s).GetRow(0);
                if (header == null) continue;
                var row = sheet.CreateRow(0);
                for (int c = 0; c < header.LastCellNum; c++) row.CreateCell(c).SetCellValue(header.GetCell(c).StringCellValue);
            }
            wb = copy;
        }
        foreach (var r in rows)
        {
            var sheet = wb.GetSheetAt(int.Parse(r[0]));
            var row = sheet.CreateRow(sheet.LastRowNum + 1);
            for (int c = 1; c < r.Length; c++) row.CreateCell(c - 1).SetCellValue(r[c]);
        }
        var ms = new MemoryStream();
        wb.Write(ms);
        return ms.ToArray();
    }

    /// <summary>ExcelModelCheck: the upload as a browser sends it (FileCode and the file, multipart).</summary>
    private static Task<JToken> Upload(Api api, string code, string fileName, byte[] bytes) =>
        api.PostFile(B + "ExcelModelCheck", "file", fileName, bytes, ("FileCode", code));

    private static Task<JToken> CheckData(Api api, string code, string fileName) =>
        api.Post(B + "ExcelCheckData?" + Api.Query(("FileCode", code), ("FileName", fileName)));

    private static Task<JToken> Submit(Api api, string code, string fileName) =>
        api.Post(B + "ExcelImportSubmit?" + Api.Query(("FileCode", code), ("FileName", fileName)));

    /// <summary>Upload, template check, row check and import of a workbook that passes them all.</summary>
    private static async Task Import(Api api, string code, string fileName, byte[] bytes)
    {
        var check = await Upload(api, code, fileName, bytes);
        Assert.Equal(new[] { "200", "200", "200" }, new[] { "json1", "json2", "json3" }.Select(j => (string)check[j]["code"]));
        var data = await CheckData(api, code, fileName);
        Assert.Equal("数据验证成功", (string)data["Message"]);
        Assert.Empty((JArray)data["list"]);
        var submit = await Submit(api, code, fileName);
        Assert.Equal("导入成功！", (string)submit["Message"]);
    }

    private static async Task<JArray> Search(Api api, string path, params (string, object)[] args)
    {
        var answer = await api.Get(path + "?" + Api.Query(args.Concat(new (string, object)[] { ("page", 1), ("rows", 50), ("order", "asc") }).ToArray()));
        Assert.Equal("200", (string)answer["code"]);
        return (JArray)answer["data"];
    }

    /// <summary>A workshop (organization of type W): code prefix + "W", name prefix + "车间".</summary>
    private static async Task Workshop(Api api, string p)
    {
        var org = await api.Post("api/BasicSetting/AddUpdateOrganization", new
        {
            OrganType = "W", OrganCode = p + "W", OrganName = p + "车间", Operator = "admin", SupUnit = "0", RightCode = "", numvalue = "", OperType = "Add"
        });
        Assert.Equal("200", (string)org["code"]);
    }

    [Fact]
    public async Task EveryTemplateIsServedAtItsAddressAndPassesItsOwnTemplateCheck()
    {
        var api = await Admin();
        foreach (var (code, name) in Templates)
        {
            var check = await Upload(api, code, Api.Unique("t") + ".xls", await Template(api, code));
            Assert.Equal("文件上传成功！", (string)check["json1"]["Message"]);
            Assert.True((string)check["json2"]["code"] == "200", name + ": " + check["json2"]["Message"]);
            // only the header rows: the data count check refuses it
            Assert.Equal("文件不能为空！", (string)check["json3"]["Message"]);
        }
    }

    [Fact]
    public async Task EquipmentWorkbookImportsTypesGroupsAndEquipmentAndRefusesItsCodesTheSecondTime()
    {
        var api = await Admin();
        var p = Api.Unique("X");
        await Workshop(api, p);
        var bytes = Fill(await Template(api, "9"), true,
            new[] { "0", "1", p + "T1", "类型一", "d1" }, new[] { "0", "2", p + "T2", "类型二", "d2" },
            new[] { "1", "1", p + "G1", "组一", p + "T1", "g1" }, new[] { "1", "2", p + "G2", "组二", p + "T2", "g2" },
            new[] { "2", "1", p + "E1", "设备一", p + "T1", p + "G1", "2024-01-05", p + "车间", "Y", "85" },
            new[] { "2", "2", p + "E2", "设备二", p + "T2", p + "G2", "2024-02-06", p + "车间", "N", "90.5" });
        await Import(api, "9", p + ".xlsx", bytes);

        var eqp = await Search(api, "api/DeviceManager/DeviceMangerSearch", ("DeviceCode", p), ("prop", "code"));
        Assert.Equal(new[] { p + "E1", p + "E2" }, eqp.Select(e => (string)e["code"]));
        Assert.Equal(new[] { "类型一", "类型二" }, eqp.Select(e => (string)e["eqptype_name"]));
        Assert.Equal(new[] { "组一", "组二" }, eqp.Select(e => (string)e["eqpgroup_name"]));
        Assert.All(eqp, e => Assert.Equal(p + "W", (string)e["wksp_code"])); // the workshop's code, found by its name
        Assert.All(eqp, e => Assert.Equal(p + "车间", (string)e["wksp_name"]));
        Assert.Equal(new[] { 85m, 90.5m }, eqp.Select(e => (decimal)e["operation_ration"]));
        Assert.Equal("2024-02-06 00:00:00", (string)eqp[1]["input_date"]);

        // the same workbook again: every code already exists
        Assert.Equal("200", (string)(await Upload(api, "9", p + "b.xlsx", bytes))["json2"]["code"]);
        var again = await CheckData(api, "9", p + "b.xlsx");
        Assert.Equal("301", (string)again["code"]);
        Assert.Equal(6, ((JArray)again["list"]).Count(e => ((string)e["ErrorCont"]).EndsWith("已存在")));
        Assert.Equal("300", (string)(await Submit(api, "9", p + "b.xlsx"))["code"]); // the refused file is gone
    }

    [Fact]
    public async Task ImportedColumnsLandWhereTheSearchesReadThem()
    {
        var api = await Admin();
        var p = Api.Unique("C");
        // partners: each kind in its own column (mtype WG, btype WX, htype KH)
        await Import(api, "4", p + ".xls", Fill(await Template(api, "4"), false,
            new[] { "0", "1", p + "1", "外购一", "外购供方", "张", "1", "a1" },
            new[] { "0", "2", p + "2", "外协二", "外协供方", "李", "2", "a2" },
            new[] { "0", "3", p + "3", "客户三", "客户", "王", "3", "a3" }));
        foreach (var (kind, code) in new[] { ("WG", p + "1"), ("WX", p + "2"), ("KH", p + "3") })
            Assert.Equal(code, (string)(await Search(api, "api/BasicSetting/CurrentUnitSearch", ("CuntUnitCode", p), ("UnitAttr", kind), ("prop", "code"))).Single()["code"]);

        // maintenance items: 是否扫码 and 保养项目要求 as the template check names them
        await Import(api, "11", p + "m.xls", Fill(await Template(api, "11"), false,
            new[] { "0", "1", p + "M1", "保养一", "是", "要求一" }, new[] { "0", "2", p + "M2", "保养二", "否", "要求二" }));
        var items = await Search(api, "api/DeviceManager/DeviceMaiItemSearch", ("maiitemcode", p), ("prop", "code"));
        Assert.Equal(new[] { "Y", "N" }, items.Select(i => (string)i["isscan"]));
        Assert.Equal(new[] { "要求一", "要求二" }, items.Select(i => (string)i["description"]));
    }

    [Fact]
    public async Task BeatAndPriceImportAddsNewRowsAndUpdatesExistingOnes()
    {
        var api = await Admin();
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
        string[] Row(string n, string price, string qty) => new[] { "0", n, p + "产品", p + "路线", p + "工序" + n, p + "设备" + n, price, "30", "35", qty };
        var template = await Template(api, "24");
        await Import(api, "24", p + "1.xls", Fill(template, false, Row("1", "1.5", "2"), Row("2", "2.5", "1")));
        await Import(api, "24", p + "2.xls", Fill(template, false, Row("1", "1.8", "4"), Row("2", "2.5", "1")));

        var rates = await Search(api, "api/ProductModel/BeatRateSearch", ("partcode", p + "P"), ("prop", "stepcode"));
        Assert.Equal(new[] { p + "S1", p + "S2" }, rates.Select(r => (string)r["stepcode"]));
        Assert.Equal(new[] { 1.8m, 2.5m }, rates.Select(r => (decimal)r["unprice"]));
        Assert.Equal(new[] { 4m, 1m }, rates.Select(r => (decimal)r["cavity_qty"]));
        Assert.All(rates, r => Assert.Equal(p + "W", (string)r["wksp_code"]));
    }

    [Fact]
    public async Task WrongFilesAndTemplatesAreRefusedBeforeTheRowCheck()
    {
        var api = await Admin();
        var roles = Fill(await Template(api, "1"), false, new[] { "0", "1", Api.Unique("r"), "类型" });

        var text = await Upload(api, "1", Api.Unique("f") + ".txt", "序号,角色类型编号(唯一)"u8.ToArray());
        Assert.Equal(("300", "文件类型不对,上传失败！"), ((string)text["json1"]["code"], (string)text["json1"]["Message"]));
        Assert.Null((string)text["json2"]);

        var sheets = await Upload(api, "4", Api.Unique("f") + ".xls", roles); // four sheets where two are expected
        Assert.Equal(("300", "导入模板不符合规范,请检查sheet数"), ((string)sheets["json2"]["code"], (string)sheets["json2"]["Message"]));
        Assert.Null((string)sheets["json3"]);

        var station = new HSSFWorkbook(new MemoryStream(await Template(api, "3")));
        station.GetSheetAt(0).GetRow(0).GetCell(2).SetCellValue("工位名称"); // without （唯一）
        var ms = new MemoryStream();
        station.Write(ms);
        var header = await Upload(api, "3", Api.Unique("f") + ".xls", ms.ToArray());
        Assert.Equal(("300", "模板不符合规范,请检查列名"), ((string)header["json2"]["code"], (string)header["json2"]["Message"]));

        var code = await Upload(api, "5", Api.Unique("f") + ".xls", roles); // no template has code 5
        Assert.Equal(("300", "模板编码错误！"), ((string)code["json2"]["code"], (string)code["json2"]["Message"]));
    }

    [Fact]
    public async Task RowCheckReportsEmptyDuplicateAndUnknownCodesInExcelErroForm()
    {
        var api = await Admin();
        var p = Api.Unique("S");
        var file = p + ".xls";
        var check = await Upload(api, "6", file, Fill(await Template(api, "6"), false,
            new[] { "0", "1", p + "1", "仓一", "" }, new[] { "0", "2", p + "1", "仓一又", "" },
            new[] { "1", "1", "", "位一", p + "1", "" }, new[] { "1", "2", p + "L2", "位二", p + "9", "" }));
        Assert.Equal("200", (string)check["json3"]["code"]);

        var data = await CheckData(api, "6", file);
        Assert.Equal(("301", "数据验证失败", 0), ((string)data["code"], (string)data["Message"], (int)data["Count"]));
        var list = data["list"].Select(e => ((string)e["Seq"], (string)e["RoeNumber"], (string)e["ErrorField"], (string)e["ErrorCont"])).ToList();
        Assert.Equal(new[]
        {
            ("1", "3", "{仓库编号(唯一)}", "仓库清单:{仓库编号(唯一)}字段" + p + "1重复"),
            ("2", "2", "{库位编号(唯一)}", "库位清单:{库位编号(唯一)}字段不能为空"),
            ("3", "/", "{所属仓库编码}", "库位表:{所属仓库编码}字段中有值在仓库表:{仓库编号(唯一)}中不存在")
        }, list);

        // the refused file is deleted: nothing is imported
        Assert.Equal("300", (string)(await Submit(api, "6", file))["code"]);
        Assert.Empty(await Search(api, "api/MaterialManager/WareHouseDefSearch", ("warehousecode", p), ("prop", "code")));
    }
}
