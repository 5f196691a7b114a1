/*
 * Runs the api/BasicSetting endpoints end to end against a live server: each test creates its own
 * organizations, users, groups, roles, partners or andon settings under a fresh prefix, reads them
 * back through the list, tree and menu endpoints, and then checks deletes and the refusals that
 * guard them. The private helpers build request bodies and first-page query strings and unwrap the
 * response envelope, whose code is "200" on success and whose Message carries any refusal text.
 * The role tests also read the login menu through a separate client, which ties the role, user and
 * right links to what a user actually sees. The tests share one database, so where other records
 * could show up, assertions filter by the test's own prefix.
 */
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;

namespace VueWebApi.Tests;

/// <summary>Basic settings (api/BasicSetting): organizations, users, user groups, roles and rights, partners, andon.</summary>
public class BasicSettingTests
{
    /// <summary>
    /// Route prefix that every helper puts before the action name.
    /// </summary>
    private const string B = "api/BasicSetting/";


    /// <summary>
    /// Asserts the envelope code before the cast, so a failed call fails the test here with its
    /// code instead of later on a null data field.
    /// </summary>
    private static JArray Data(JToken answer)
    {
        Assert.Equal("200", (string)answer["code"]);
        return (JArray)answer["data"];
    }

    /// <summary>A list's query string with its first page, sorted as the front end asks (prop, order) unless given.</summary>
    private static string Page(params (string, object)[] args) =>
        Api.Query(args.Concat(new (string, object)[] { ("page", 1), ("rows", 50) })
            .Concat(args.Any(a => a.Item1 == "prop") ? new (string, object)[0] : new (string, object)[] { ("prop", "lm_date"), ("order", "desc") }).ToArray());

    /// <summary>
    /// A missing body is sent as an empty string, so delete calls that carry their arguments in the
    /// query string still post a body.
    /// </summary>
    private static async Task<JToken> Post(Api api, string route, object body = null) => await api.Post(B + route, body ?? "");

    /// <summary>
    /// Checks only the envelope code; whatever data the action returns is dropped.
    /// </summary>
    private static async Task Ok(Api api, string route, object body = null) =>
        Assert.Equal("200", (string)(await Post(api, route, body))["code"]);

    /// <summary>
    /// A refusal is recognised by its Message text alone; the code is not checked.
    /// </summary>
    private static async Task Refused(Api api, string route, object body, string message) =>
        Assert.Contains(message, (string)(await Post(api, route, body))["Message"]);

    /// <summary>
    /// SupUnit is the parent's numeric id as a string, and the tests pass 0 for a top-level unit;
    /// operType is "Add" or "Update", and an update finds its row by OrganCode.
    /// </summary>
    private static object Org(string type, string code, string name, int parent, string operType) => new
    {
        OrganType = type, OrganCode = code, OrganName = name, Operator = "admin", SupUnit = parent.ToString(),
        RightCode = "", numvalue = "", OperType = operType
    };

    /// <summary>
    /// The search may match codes by part, so the exact code is picked out of the page; the result
    /// is null when the unit is gone, and SingleOrDefault throws if two rows carry the same code.
    /// </summary>
    private static async Task<JObject> FindOrg(Api api, string code) =>
        (JObject)Data(await api.Get(B + "OrganizationSearch?" + Page(("OrgCode", code)))).SingleOrDefault(o => (string)o["org_code"] == code);

    /// <summary>
    /// The mobile number is "138" followed by the code's length, so a 9-character code gives
    /// "1389"; an update passes the row id and "Update".
    /// </summary>
    private static object User(string code, string name, string org, string group, string id = "", string operType = "Add") => new
    {
        id, UserCode = code, UserName = name, Password = "pw", Enable = "Y", StuOrg = org, groupcode = group,
        wagetype = "JJ", Mobile = "138" + code.Length, Email = code + "@mes", Operator = "admin", OperType = operType
    };

    /// <summary>
    /// Sorted by user code ascending, so a test's users suffixed 1 and 2 come back in that order
    /// and can be read by index.
    /// </summary>
    private static async Task<JArray> Users(Api api, string codePart) =>
        Data(await api.Get(B + "UserSearch?" + Page(("UserCode", codePart), ("prop", "usercode"), ("order", "asc"))));

    /// <summary>
    /// Uses a fresh client that has not logged in and passes the user code in the query; the result
    /// is the list of top-level menu entries, each with its children.
    /// </summary>
    private static async Task<JArray> Menu(string usercode, string type = "PC") =>
        Data(await new Api().Get("api/Login/LoginMenu?" + Api.Query(("usertype", type), ("usercode", usercode))));

    [Fact]
    public async Task OrganizationsAreATreeOfUnitsWithTheirParents()
    {
        var api = await Api.Admin();
        var f = Api.Unique("F");
        // The factory is top level (parent 0); its departments below need its database id, which
        // only the search returns.
        await Ok(api, "AddUpdateOrganization", Org("F", f, "工厂" + f, 0, "Add"));
        // A second add with the same code is refused, even though the name differs.
        await Refused(api, "AddUpdateOrganization", Org("F", f, "again", 0, "Add"), "编码重复");
        var fid = (int)(await FindOrg(api, f))["id"];
        await Ok(api, "AddUpdateOrganization", Org("D", f + "D1", "部门1", fid, "Add"));
        await Ok(api, "AddUpdateOrganization", Org("D", f + "D2", "部门2", fid, "Add"));
        // An update with an existing code renames that unit instead of adding a new one.
        await Ok(api, "AddUpdateOrganization", Org("D", f + "D2", "部门2改", fid, "Update"));

        // Narrowed to type D under this test's prefix and sorted by code, so D1 comes before D2.
        var list = Data(await api.Get(B + "OrganizationSearch?" + Page(("OrgCode", f), ("OrgType", "D"), ("prop", "org_code"), ("order", "asc"))));
        Assert.Equal(new[] { f + "D1", f + "D2" }, list.Select(o => (string)o["org_code"]));
        Assert.All(list, o => Assert.Equal(f, (string)o["parentorg_code"]));
        Assert.Equal("部门2改", (string)list[1]["org_name"]);
        // lm_user holds the operator's display name, not the "admin" code sent in the body.
        Assert.Equal("管理员", (string)list[1]["lm_user"]);
        // Asking for the parents of a department lists factories, which is where the new factory
        // appears.
        Assert.Contains(Data(await api.Get(B + "PrentOrganization?orgcode=D")), o => (string)o["org_code"] == f);

        // The tree nodes carry code and children; the children are sorted before the comparison
        // because the test does not fix their order.
        var tree = Data(await api.Get(B + "UserOrganization"));
        var node = tree.Single(n => (string)n["code"] == f);
        Assert.Equal(new[] { f + "D1", f + "D2" }, node["children"].Select(c => (string)c["code"]).OrderBy(c => c));

        // The order matters: the parent is refused while departments remain, so the children are
        // deleted first and only then the factory.
        await Refused(api, "DeleteOrganization?orgid=" + fid, null, "请先删除下级组织");
        foreach (var d in list) await Ok(api, "DeleteOrganization?orgid=" + d["id"]);
        await Ok(api, "DeleteOrganization?orgid=" + fid);
        Assert.Null(await FindOrg(api, f));
    }

    [Fact]
    public async Task ParentUnitsAreTheLevelAboveTheChosenType()
    {
        var api = await Api.Admin();
        var code = Api.Unique("P");
        // Both units are top level, so only their type decides where they appear below.
        await Ok(api, "AddUpdateOrganization", Org("D", code + "D", "部门", 0, "Add"));
        await Ok(api, "AddUpdateOrganization", Org("W", code + "W", "车间", 0, "Add"));
        // The parent candidates are exactly one level up: departments for a workshop (W) and
        // workshops for a line (K), never the unit's own type and never two levels up.
        var forWorkshop = Data(await api.Get(B + "PrentOrganization?orgcode=W")).Select(o => (string)o["org_code"]).ToList();
        var forLine = Data(await api.Get(B + "PrentOrganization?orgcode=K")).Select(o => (string)o["org_code"]).ToList();
        Assert.Contains(code + "D", forWorkshop);
        Assert.DoesNotContain(code + "W", forWorkshop);
        Assert.Contains(code + "W", forLine);
        Assert.DoesNotContain(code + "D", forLine);
    }

    [Fact]
    public async Task UsersWithOrganizationGroupAndRoles()
    {
        var api = await Api.Admin();
        var u = Api.Unique("us");
        var org = u + "D";
        await Ok(api, "AddUpdateOrganization", Org("D", org, "部门" + u, 0, "Add"));
        // Groups are added as an array; flag is sent empty here.
        await Ok(api, "UserGroupAdd", new[] { new { code = u + "G", name = "组" + u, flag = "" } });
        Assert.Contains(Data(await api.Get(B + "UserGroup")), g => (string)g["group_code"] == u + "G");

        await Ok(api, "AddUpdateUser", User(u + "1", "甲", org, u + "G"));
        await Ok(api, "AddUpdateUser", User(u + "2", "乙", org, ""));
        // A duplicate user code is refused whatever the other fields are.
        await Refused(api, "AddUpdateUser", User(u + "1", "丙", org, ""), "编码重复");
        var users = await Users(api, u);
        Assert.Equal(new[] { u + "1", u + "2" }, users.Select(x => (string)x["usercode"]));
        Assert.Equal("部门" + u, (string)users[0]["org_name"]);
        Assert.Equal("组" + u, (string)users[0]["group_name"]);
        Assert.Equal("管理员", (string)users[0]["lm_user"]);
        // Adding the name filter narrows the prefix search down to the single user named 甲.
        Assert.Equal(u + "1", (string)Data(await api.Get(B + "UserSearch?" + Page(("UserCode", u), ("UserName", "甲")))).Single()["usercode"]);
        // The update finds user 2 by the id from the list and moves it into the group, so both
        // users are in it afterwards.
        await Ok(api, "AddUpdateUser", User(u + "2", "乙改", org, u + "G", (string)users[1]["id"], "Update"));
        // The organization, wage type, enabled and code filters combine, and both users still
        // match them.
        Assert.Equal(2, Data(await api.Get(B + "UserSearch?" + Page(("UserCode", u), ("StuOrg", org), ("wagetype", "JJ"), ("Enable", "Y")))).Count(x => (string)x["group_code"] == u + "G"));

        // roles of the user, grouped by role type
        await Ok(api, "RoleTypeAdd", new[] { new { code = u + "T", name = "类型" + u } });
        foreach (var r in new[] { "R1", "R2" })
            await Ok(api, "AddUpdateRole", new { RoleId = "", RoleCode = u + r, RoleName = r, RoleTypeCode = u + "T", description = "", OperType = "Add" });
        // The body groups role codes under their role type; Code and Name describe the type and
        // Data lists the roles to link.
        await Ok(api, "SaveUserAssoctRole?usercode=" + u + "1", new[] { new { Code = u + "T", Name = "类型", Data = new[] { u + "R1", u + "R2" } } });
        // A role type is flagged Y for this user when its roles are linked, and each linked role
        // child is flagged Y.
        var type = Data(await api.Get(B + "UserAssociationRole?usercode=" + u + "1")).Single(t => (string)t["code"] == u + "T");
        Assert.Equal("Y", (string)type["flag"]);
        Assert.All(type["children"], r => Assert.Equal("Y", (string)r["flag"]));
        Assert.Equal("Y", (string)(await Users(api, u + "1"))[0]["is_role"]);

        // Deleting the group is refused while either user still belongs to it.
        await Refused(api, "UserGroupDelete?UserGrupCode=" + u + "G", null, "有关联的用户");
        await Ok(api, "DeleteUser?Userid=" + users[0]["id"]);
        Assert.Equal(new[] { u + "2" }, (await Users(api, u)).Select(x => (string)x["usercode"]));
        // Deleting user 1 also drops its role links, so its role type reads N again.
        Assert.Equal("N", (string)Data(await api.Get(B + "UserAssociationRole?usercode=" + u + "1")).Single(t => (string)t["code"] == u + "T")["flag"]);
    }

    [Fact]
    public async Task ImportUsersFromAnExcelWorkbook()
    {
        var api = await Api.Admin();
        var u = Api.Unique("xl");
        var book = new XSSFWorkbook();
        var sheet = book.CreateSheet("Sheet1");
        // A header row, then two users; user 2 has an empty mobile number, and the organization
        // code does not need to exist.
        string[][] rows =
        {
            new[] { "序号", "用户编码", "用户名称", "是否启用", "密码", "手机", "邮箱", "工资类型", "组织编码" },
            new[] { "1", u + "1", "导入甲", "Y", "p1", "13900000001", "a@mes", "JJ", u + "D" },
            new[] { "2", u + "2", "导入乙", "N", "p2", "", "b@mes", "JS", u + "D" },
        };
        for (var r = 0; r < rows.Length; r++)
        {
            var row = sheet.CreateRow(r);
            for (var c = 0; c < rows[r].Length; c++)
                if (r > 0 && double.TryParse(rows[r][c], out var number)) row.CreateCell(c).SetCellValue(number); // as typed in Excel
                else if (rows[r][c] != "") row.CreateCell(c).SetCellValue(rows[r][c]);
        }
        var xlsx = new MemoryStream();
        book.Write(xlsx);

        // The workbook goes up as a form file under the field "files", named after the prefix; the
        // file name matters for the second upload below.
        var import = await api.PostFile(B + "ImportUserExcel?username=admin", "files", u + ".xlsx", xlsx.ToArray());
        Assert.Equal("200", (string)import["code"]);
        var users = await Users(api, u);
        Assert.Equal(new[] { u + "1", u + "2" }, users.Select(x => (string)x["usercode"]));
        // The numeric mobile cell comes back as the digits "13900000001", the organization code
        // lands in stu_torgcode, and lm_user shows the administrator's name.
        Assert.Equal(new[] { "导入甲", "Y", "p1", "13900000001", "a@mes", "JJ", u + "D", "管理员" },
            new[] { "username", "enable", "password", "mobile", "email", "wagetype", "stu_torgcode", "lm_user" }.Select(k => (string)users[0][k]));
        Assert.Equal("N", (string)users[1]["enable"]);

        // Uploading the same file name again is refused with the existing-file message.
        var again = await api.PostFile(B + "ImportUserExcel?username=admin", "files", u + ".xlsx", xlsx.ToArray());
        Assert.Equal("已存在同名文件", (string)again["Message"]);
        // A .txt upload is rejected with code "300" because only xls and xlsx are accepted.
        var text = await api.PostFile(B + "ImportUserExcel?username=admin", "files", u + ".txt", "usercode"u8.ToArray());
        Assert.Equal("300", (string)text["code"]);
        Assert.Contains("只能导入xls和xlsx", (string)text["Message"]);
        // Neither rejected upload added users: there are still just the two.
        Assert.Equal(2, (await Users(api, u)).Count);
    }

    [Fact]
    public async Task UserGroupsAreAddedListedAndDeleted()
    {
        var api = await Api.Admin();
        var g = Api.Unique("G");
        // Each group's flag is stored as its description, read back below.
        await Ok(api, "UserGroupAdd", new[] { new { code = g + "1", name = "组1", flag = "白班" }, new { code = g + "2", name = "组2", flag = "夜班" } });
        // One duplicate code refuses the whole batch, so the new code suffixed 3 is not saved
        // either.
        await Refused(api, "UserGroupAdd", new[] { new { code = g + "3", name = "组3", flag = "" }, new { code = g + "1", name = "重复", flag = "" } }, "编码重复");
        var groups = Data(await api.Get(B + "UserGroupSearch?" + Page(("prop", "group_code"), ("order", "desc"))))
            .Where(x => ((string)x["group_code"]).StartsWith(g)).ToList();
        // Sorted by code descending, so the group suffixed 2 comes first and the refused group
        // suffixed 3 is absent.
        Assert.Equal(new[] { g + "2", g + "1" }, groups.Select(x => (string)x["group_code"])); // none of the refused list
        Assert.Equal("白班", (string)groups[1]["description"]);

        // With no users in it, the group is deleted without a refusal.
        await Ok(api, "UserGroupDelete?UserGrupCode=" + g + "1");
        Assert.DoesNotContain(Data(await api.Get(B + "UserGroup")), x => (string)x["group_code"] == g + "1");
        Assert.Contains(Data(await api.Get(B + "UserGroup")), x => (string)x["group_code"] == g + "2");
    }

    [Fact]
    public async Task RoleTypesAreAddedListedAndDeletedWithTheirRoles()
    {
        var api = await Api.Admin();
        var t = Api.Unique("T");
        await Ok(api, "RoleTypeAdd", new[] { new { code = t + "1", name = "类型1" }, new { code = t + "2", name = "类型2" } });
        await Refused(api, "RoleTypeAdd", new[] { new { code = t + "1", name = "重复" } }, "编码重复");
        // Types are sorted by code ascending and filtered by prefix, so type 1 comes before type
        // 2.
        var types = Data(await api.Get(B + "RoleTypeSearch?" + Page(("prop", "roletype_code"), ("order", "asc"))))
            .Where(x => ((string)x["roletype_code"]).StartsWith(t));
        Assert.Equal(new[] { "类型1", "类型2" }, types.Select(x => (string)x["roletype_name"]));
        await Ok(api, "AddUpdateRole", new { RoleId = "", RoleCode = t + "R", RoleName = "角色", RoleTypeCode = t + "1", description = "", OperType = "Add" });

        // The type is deleted even though a role belongs to it.
        await Ok(api, "RoleTypeDelete?RoleTypeCode=" + t + "1");
        var select = Data(await api.Get(B + "RoleTypeSelect")).Select(x => (string)x["roletype_code"]).ToList();
        Assert.DoesNotContain(t + "1", select);
        Assert.Contains(t + "2", select);
        // The role under the deleted type is gone as well.
        Assert.Empty(Data(await api.Get(B + "RoleSearch?" + Page(("RoleCode", t)))));
    }

    [Fact]
    public async Task RolesGetUsersAndRightsThatShowInTheUsersMenu()
    {
        var api = await Api.Admin();
        var r = Api.Unique("R");
        await Ok(api, "RoleTypeAdd", new[] { new { code = r + "T", name = "类型" } });
        await Ok(api, "AddUpdateRole", new { RoleId = "", RoleCode = r + "1", RoleName = "角色1", RoleTypeCode = r + "T", description = "d1", OperType = "Add" });
        await Ok(api, "AddUpdateRole", new { RoleId = "", RoleCode = r + "2", RoleName = "角色2", RoleTypeCode = r + "T", description = "d2", OperType = "Add" });
        await Refused(api, "AddUpdateRole", new { RoleId = "", RoleCode = r + "1", RoleName = "x", RoleTypeCode = r + "T", description = "", OperType = "Add" }, "编码重复");
        // The code, type and creator-name filters combine; sorting by role code puts role 1 first.
        var roles = Data(await api.Get(B + "RoleSearch?" + Page(("RoleCode", r), ("RoleTypeCode", r + "T"), ("CreateUser", "管理员"), ("prop", "role_code"), ("order", "asc"))));
        Assert.Equal(new[] { "角色1", "角色2" }, roles.Select(x => (string)x["role_name"]));
        Assert.Equal("管理员", (string)roles[0]["lm_user"]); // the operator from the cookie
        // The update finds role 2 by its id.
        await Ok(api, "AddUpdateRole", new { RoleId = (string)roles[1]["id"], RoleCode = r + "2", RoleName = "角色2改", RoleTypeCode = r + "T", description = "", OperType = "Update" });
        Assert.Equal("角色2改", (string)Data(await api.Get(B + "RoleSearch?" + Page(("RoleName", "角色2改"), ("RoleCode", r))))[0]["role_name"]);

        foreach (var n in new[] { "1", "2" })
            await Ok(api, "AddUpdateUser", User(r + "u" + n, "用户" + n, "", ""));
        await Ok(api, "SaveRoleAssoctUser?rolecode=" + r + "1", new[] { new { code = r + "u1", name = "用户1" }, new { code = r + "u2", name = "用户2" } });
        // isrole Y lists the users linked to the role and isrole N the others; the prefix keeps
        // other tests' users out of both lists.
        var linked = Data(await api.Get(B + "RoleAssociationUser?" + Page(("rolecode", r + "1"), ("usercode", r), ("isrole", "Y"), ("prop", "usercode"), ("order", "asc"))));
        Assert.Equal(new[] { r + "u1", r + "u2" }, linked.Select(x => (string)x["usercode"]));
        Assert.Empty(Data(await api.Get(B + "RoleAssociationUser?" + Page(("rolecode", r + "1"), ("usercode", r), ("isrole", "N"), ("prop", "usercode"), ("order", "asc")))));
        // This list covers all users, each flagged for the role; admin was not linked, so it reads
        // N.
        var two = Data(await api.Get(B + "RoleAssociationUserTwo?rolecode=" + r + "1"));
        Assert.All(two.Where(x => ((string)x["usercode"]).StartsWith(r)), x => Assert.Equal("Y", (string)x["flag"]));
        Assert.Equal("N", (string)two.Single(x => (string)x["usercode"] == "admin")["flag"]);

        // rights: PC 基础设置 > 组织架构, 用户清单 and APP 设备 > 安灯呼叫
        await Ok(api, "SaveUserAssoctRight?rolecode=" + r + "1&usercode=admin", new[]
        {
            new { code = "PC", children = new[] { new { code = "1000", children = new[] { new { code = "1001" }, new { code = "1002" } } } } },
            new { code = "APP", children = new[] { new { code = "2030", children = new[] { new { code = "2045" } } } } },
        });
        var trees = Data(await api.Get(B + "RoleAssociationRight?rolecode=" + r + "1"));
        // The response nests one array per type, so [0][0] is the PC root node.
        var pc = trees[0][0];
        Assert.Equal("Y", (string)pc["flag"]);
        // Under menu 1000 only the two saved rights are flagged; its other children read N.
        Assert.Equal(new[] { "1001", "1002" }, pc["children"].Single(c => (string)c["code"] == "1000")["children"].Where(c => (string)c["flag"] == "Y").Select(c => (string)c["code"]));
        Assert.All(pc["children"].Where(c => (string)c["code"] != "1000"), c => Assert.Equal("N", (string)c["flag"]));
        // type=APP returns the APP tree, whose root is flagged because right 2045 was saved.
        Assert.Equal("Y", (string)Data(await api.Get(B + "RoleAssociationRight?rolecode=" + r + "1&type=APP"))[0][0]["flag"]);

        // The menu is built from the role's flagged rights: user 2 sees just menu 1000 with rights
        // 1001 and 1002.
        var menu = await Menu(r + "u2");
        Assert.Equal("1000", (string)menu.Single()["code"]);
        Assert.Equal(new[] { "1001", "1002" }, menu[0]["children"].Select(c => (string)c["code"]));
        // User 1 has the same role, so its APP menu holds just one entry, with right 2045.
        Assert.Equal(new[] { "2045" }, (await Menu(r + "u1", "APP")).Single()["children"].Select(c => (string)c["code"]));

        // Deleting role 1 removes the rights it granted, so user 2's menu is empty; role 2
        // remains.
        await Ok(api, "DeleteRole?RoleCode=" + r + "1");
        Assert.Empty(await Menu(r + "u2"));
        Assert.Single(Data(await api.Get(B + "RoleSearch?" + Page(("RoleCode", r)))));
    }

    [Fact]
    public async Task EmptySavesUnlinkRolesUsersAndRights()
    {
        var api = await Api.Admin();
        var r = Api.Unique("E");
        // A role with no type, which the empty-type save below also uses.
        await Ok(api, "AddUpdateRole", new { RoleId = "", RoleCode = r, RoleName = "角色", RoleTypeCode = "", description = "", OperType = "Add" });
        await Ok(api, "AddUpdateUser", User(r + "u", "用户", "", ""));
        // Linking from the user side, with an empty type code and name.
        await Ok(api, "SaveUserAssoctRole?usercode=" + r + "u", new[] { new { Code = "", Name = "", Data = new[] { r } } });
        await Ok(api, "SaveUserAssoctRight?rolecode=" + r + "&usercode=admin",
            new[] { new { code = "PC", children = new[] { new { code = "1000", children = new[] { new { code = "1003" } } } } } });
        Assert.Single(await Menu(r + "u"));
        var role = Data(await api.Get(B + "RoleSearch?" + Page(("RoleCode", r))))[0];
        // The user was linked from the user side, and is_user still reads N here while is_right
        // reads Y.
        Assert.Equal(new[] { "N", "Y" }, new[] { (string)role["is_user"], (string)role["is_right"] });

        // An empty rights list clears the role's rights, and the menu they gave disappears.
        await Ok(api, "SaveUserAssoctRight?rolecode=" + r + "&usercode=admin", new object[0]);
        Assert.Empty(await Menu(r + "u"));
        // Linking from the role side is what sets is_user to Y.
        await Ok(api, "SaveRoleAssoctUser?rolecode=" + r, new[] { new { code = r + "u", name = "用户" } });
        Assert.Equal("Y", (string)Data(await api.Get(B + "RoleSearch?" + Page(("RoleCode", r))))[0]["is_user"]);
        // Empty lists clear the links from both sides, so all three flags end up at N.
        await Ok(api, "SaveRoleAssoctUser?rolecode=" + r, new object[0]);
        await Ok(api, "SaveUserAssoctRole?usercode=" + r + "u", new object[0]);
        role = Data(await api.Get(B + "RoleSearch?" + Page(("RoleCode", r))))[0];
        Assert.Equal(new[] { "N", "N" }, new[] { (string)role["is_user"], (string)role["is_right"] });
        Assert.Equal("N", (string)(await Users(api, r + "u"))[0]["is_role"]);
    }

    [Fact]
    public async Task PartnersAreAddedFilteredByKindAndDeletedWhenUnused()
    {
        var api = await Api.Admin();
        var c = Api.Unique("C");
        // Local body builder: m, b and h are the partner's kind codes, which the UnitAttr filter
        // matches, e.g. WG and WX below and KH after the update.
        object Unit(string code, string name, string m, string b, string h, string id = "", string op = "Add") => new
        {
            id, unitcode = code, unitname = name, mtypecode = m, btypecode = b, htypecode = h,
            person = "联系人" + name, contact = "0571", description = "地址" + name, OperType = op
        };
        await Ok(api, "AddUpdateCurrentUnit", Unit(c + "1", "供方", "WG", "", ""));
        await Ok(api, "AddUpdateCurrentUnit", Unit(c + "2", "外协", "", "WX", ""));
        await Refused(api, "AddUpdateCurrentUnit", Unit(c + "1", "重复", "", "", ""), "编码重复");

        // Filtered by prefix and creator name and sorted by code.
        var all = Data(await api.Get(B + "CurrentUnitSearch?" + Page(("CuntUnitCode", c), ("CreateUser", "管理员"), ("prop", "code"), ("order", "asc"))));
        Assert.Equal(new[] { c + "1", c + "2" }, all.Select(x => (string)x["code"]));
        // The contact person, phone and description are read back as conttacts, conttphone and
        // addr.
        Assert.Equal(new[] { "联系人外协", "0571", "地址外协" }, new[] { "conttacts", "conttphone", "addr" }.Select(k => (string)all[1][k]));
        Assert.Equal(c + "2", (string)Data(await api.Get(B + "CurrentUnitSearch?" + Page(("CuntUnitCode", c), ("UnitAttr", "WX"))))!.Single()["code"]);
        Assert.Equal(c + "1", (string)Data(await api.Get(B + "CurrentUnitSearch?" + Page(("CuntUnitCode", c), ("UnitAttr", "WG"))))!.Single()["code"]);
        // The update finds partner 1 by its id and replaces its name and kind, so it now matches
        // only KH.
        await Ok(api, "AddUpdateCurrentUnit", Unit(c + "1", "客户", "", "", "KH", (string)all[0]["id"], "Update"));
        Assert.Equal("客户", (string)Data(await api.Get(B + "CurrentUnitSearch?" + Page(("CuntUnitName", "客户"), ("UnitAttr", "KH"), ("CuntUnitCode", c))))!.Single()["name"]);

        // an outsourced step names the supplier (api/ProductModel)
        await Make.Step(api, c + "S", "电镀", "W", c + "2");
        // The supplier named by the outsourced step cannot be deleted while that step exists.
        await Refused(api, "DeleteCurrentUnit?unitcode=" + c + "2", null, "已关联外协工序");
        // Partner 1 is not used anywhere, so its delete goes through.
        await Ok(api, "DeleteCurrentUnit?unitcode=" + c + "1");
        Assert.Equal(new[] { c + "2" }, Data(await api.Get(B + "CurrentUnitSearch?" + Page(("CuntUnitCode", c)))).Select(x => (string)x["code"]));
    }

    [Fact]
    public async Task AndonTypesAreAddedAndDeletedWhenNotConfigured()
    {
        var api = await Api.Admin();
        var a = Api.Unique("A");
        // Types are added as an array of code and name.
        await Ok(api, "AddUpdateAnDengType", new[] { new { code = a + "1", name = "缺料" }, new { code = a + "2", name = "设备故障" } });
        // This search takes no paging, so the result is filtered by prefix.
        Assert.Equal(new[] { "缺料", "设备故障" }, Data(await api.Get(B + "AnDengTypeSearch")).Where(x => ((string)x["code"]).StartsWith(a)).Select(x => (string)x["name"]));

        // Links a responder for one workshop and call type, which makes type 1 a configured type.
        await Ok(api, "AnDengDigoResponUserSeave?" + Api.Query(("wkshopcode", a + "W"), ("calltypecode", a + "1"), ("enable", "Y")), new[] { new { code = "admin", name = "管理员" } });
        Assert.Equal("admin", (string)Data(await api.Get(B + "AnDengResponUserSearch?" + Api.Query(("wkshopcode", a + "W"), ("calltypecode", a + "1")))).Single()["usercode"]);
        // Type 1 is refused because a call configuration uses it; type 2 has none and is deleted.
        await Refused(api, "DeleteAnDengType?andengtypecode=" + a + "1", null, "已关联呼叫配置");
        await Ok(api, "DeleteAnDengType?andengtypecode=" + a + "2");
        Assert.Equal(new[] { a + "1" }, Data(await api.Get(B + "AnDengTypeSearch")).Select(x => (string)x["code"]).Where(x => x.StartsWith(a)));
    }

    [Fact]
    public async Task AndonRespondersPerWorkshopAndCallType()
    {
        var api = await Api.Admin();
        var w = Api.Unique("W");
        foreach (var n in new[] { "1", "2", "3" })
            await Ok(api, "AddUpdateUser", User(w + "u" + n, "响应" + n, "", ""));
        // Builds the workshop and call-type query; enable is added only for saves, and searches
        // leave it out.
        string Args(string type, string enable = null) =>
            Api.Query(new[] { ("wkshopcode", (object)w), ("calltypecode", type) }.Concat(enable == null ? new (string, object)[0] : new[] { ("enable", (object)enable) }).ToArray());
        async Task<JArray> Responders(string type) => Data(await api.Get(B + "AnDengResponUserSearch?" + Args(type)));

        // two new configurations: each keeps its own responders
        await Ok(api, "AnDengDigoResponUserSeave?" + Args("T1", "Y"), new[] { new { code = w + "u1", name = "" }, new { code = w + "u2", name = "" } });
        await Ok(api, "AnDengDigoResponUserSeave?" + Args("T2", "Y"), new[] { new { code = w + "u3", name = "" } });
        Assert.Equal(new[] { "响应1", "响应2" }, (await Responders("T1")).Select(x => (string)x["username"]).OrderBy(x => x));
        Assert.Equal(new[] { w + "u3" }, (await Responders("T2")).Select(x => (string)x["usercode"]));
        // This search lists users with a flag for the T1 configuration; sorted by code, the two
        // linked users read Y and the third N.
        var flags = Data(await api.Get(B + "AnDengDigoResponUserSearch?" + Args("T1"))).Where(x => ((string)x["usercode"]).StartsWith(w));
        Assert.Equal(new[] { "Y", "Y", "N" }, flags.OrderBy(x => (string)x["usercode"]).Select(x => (string)x["flag"]));

        // saving again replaces the responders of the configuration
        await Ok(api, "AnDengDigoResponUserSeave?" + Args("T1", "Y"), new[] { new { code = w + "u2", name = "" }, new { code = w + "u3", name = "" } });
        var t1 = await Responders("T1");
        Assert.Equal(new[] { w + "u2", w + "u3" }, t1.Select(x => (string)x["usercode"]).OrderBy(x => x));

        // Closing sets enable to N only on the T1 configuration, while T2 keeps Y.
        await Ok(api, "AnDengResponUserCloseSeave?" + Args("T1", "N"));
        Assert.All(await Responders("T1"), x => Assert.Equal("N", (string)x["enable"]));
        Assert.Equal("Y", (string)(await Responders("T2"))[0]["enable"]);

        // deleting the last responder deletes the configuration
        var config = (int)t1[0]["ando_cogfigid"];
        await Ok(api, "AnDengResponUserDeleteSeave?" + Api.Query(("id", t1[0]["id"]), ("ando_cogfigid", config)));
        Assert.Single(await Responders("T1"));
        // Removing the second and last responder leaves T1 empty.
        await Ok(api, "AnDengResponUserDeleteSeave?" + Api.Query(("id", t1[1]["id"]), ("ando_cogfigid", config)));
        Assert.Empty(await Responders("T1"));
        // The configuration row itself is checked in the table directly, because the API list only
        // shows responders.
        Assert.Empty(Api.Sql("select * from TAnDon_Roul_ConFig where id=@config", new { config }).Rows);
    }
}
