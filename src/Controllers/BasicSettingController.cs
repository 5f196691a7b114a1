/*
 * Web API controller for basic settings: organizations, users, user groups, roles and role rights,
 * counterparty units, and andon types and responders. Each action gathers its input from the query
 * string, a JSON body or the "admin" cookie. It hands that input unchanged to a static
 * BasicSettingBLL method and returns the resulting ToMessage through TJson.toJson. List actions
 * turn page and rows into inclusive row bounds before the call. Only the Excel upload and the
 * role-type dropdown set code "300" and a message on the shared mes field themselves; every other
 * action just replaces mes with the BLL result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using VueWebApi.DLL.BLL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// Every Route below is relative to this prefix, so the list action is reached at
    /// api/BasicSetting/OrganizationSearch.
    /// </summary>
    [RoutePrefix("api/BasicSetting")]
    [ControllerGroup("基础设置", "在线接口")]
    [ChannelActionFilter()]
    public class BasicSettingController : ApiController
    {
        /// <summary>
        /// Response object reused within an action; most actions overwrite it with the BLL result,
        /// and the initial instance is only filled in directly on the upload's early exits or a
        /// caught exception.
        /// </summary>
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();
        #region  组织机构维护

        /// <summary>
        /// 组织机构列表
        /// </summary>
        [Route("OrganizationSearch")]
        [HttpGet]
        public HttpResponseMessage OrganizationSearch(string OrgCode = null, string OrgName = null, string OrgType = null, string UserName = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Converts a 1-based page number into inclusive row bounds: page 3 with rows 20 gives
            // startpage 41 and endpage 60. With the defaults page 0 and rows 0 this yields
            // startpage 1 and endpage 0.
            int startpage = rows * (page - 1) + 1;
            int endpage = rows * page;
            // Filters left null mean they were not supplied; prop and order are passed through
            // untouched for the BLL to apply as the sort column and direction.
            mes = BasicSettingBLL.OrganizationSearch(OrgCode, OrgName, OrgType, UserName, startpage, endpage, prop, order);
            return TJson.toJson(mes);

        }

        /// <summary>
        /// 上级单位
        /// </summary>
        [Route("PrentOrganization")]
        [HttpGet]
        public HttpResponseMessage PrentOrganization(string orgcode)
        {
            // The organization code comes from the query string and is forwarded without checks.
            mes = BasicSettingBLL.PrentOrganization(orgcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 组织机构的添加和修改
        /// </summary>
        [Route("AddUpdateOrganization")]
        [HttpPost]
        public HttpResponseMessage AddUpdateOrganization([FromBody] JObject obj)
        {
            // Each key read here must exist in the JSON body; a missing key makes the JObject
            // indexer return null, and the ToString call then throws before the BLL is reached.
            string OrganType = obj["OrganType"].ToString();
            string OrganCode = obj["OrganCode"].ToString();
            string OrganName = obj["OrganName"].ToString();
            string Operator = obj["Operator"].ToString();
            // SupUnit must be numeric text: "12" becomes 12, while non-numeric text throws
            // FormatException and values beyond Int32 throw OverflowException.
            int SupUnit = Convert.ToInt32(obj["SupUnit"].ToString());
            string RightCode = obj["RightCode"].ToString();

            string numvalue = obj["numvalue"].ToString();
            // The controller does not branch on OperType; add versus update is decided after the
            // handoff, so the same endpoint serves both.
            string OperType = obj["OperType"].ToString();


            // Arguments are positional strings, so their order here must match the BLL signature
            // exactly.
            mes = BasicSettingBLL.AddUpdateOrganization(OrganType, OrganCode, OrganName, Operator, SupUnit, RightCode, numvalue, OperType);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 组织机构的删除
        /// </summary>
        [Route("DeleteOrganization")]
        [HttpPost]
        public HttpResponseMessage DeleteOrganization(int orgid)
        {
            // A simple int parameter on a POST action is bound from the query string by default,
            // so orgid arrives in the URL rather than the body.
            mes = BasicSettingBLL.DeleteOrganization(orgid);
            return TJson.toJson(mes);
        }

        #endregion

        #region  用户维护


        /// <summary>
        /// 用户列表
        /// </summary>
        [Route("UserSearch")]
        [HttpGet]
        public HttpResponseMessage UserSearch(string UserCode = null, string UserName = null, string StuOrg = null, string wagetype = null, string Enable = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same page-to-row conversion as the organization list: page 1 with rows 10 gives rows
            // 1 through 10.
            int startpage = rows * (page - 1) + 1;
            int endpage = rows * page;
            mes = BasicSettingBLL.UserSearch(UserCode, UserName, StuOrg, wagetype, Enable, startpage, endpage, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 查询组织机构内容
        /// </summary>
        [Route("UserOrganization")]
        [HttpGet]
        public HttpResponseMessage UserOrganization()
        {
            mes = BasicSettingBLL.UserOrganization();
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 选择用户组
        /// </summary>
        [Route("UserGroup")]
        [HttpGet]
        public HttpResponseMessage UserGroup()
        {
            mes = BasicSettingBLL.UserGroup();
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 用户的添加和修改
        /// </summary>
        [Route("AddUpdateUser")]
        [HttpPost]
        public HttpResponseMessage AddUpdateUser([FromBody] JObject obj)
        {
            // The id is kept as text and passed on without parsing.
            string id = obj["id"].ToString();
            string UserCode = obj["UserCode"].ToString();
            string UserName = obj["UserName"].ToString();
            // The password is forwarded exactly as received; no hashing or transformation happens
            // in this action.
            string Password = obj["Password"].ToString();
            string Enable = obj["Enable"].ToString();
            string StuOrg = obj["StuOrg"].ToString();

            string groupcode = obj["groupcode"].ToString();
            string wagetype = obj["wagetype"].ToString();
            string Mobile = obj["Mobile"].ToString();
            string Email = obj["Email"].ToString();
            string Operator = obj["Operator"].ToString();
            string OperType = obj["OperType"].ToString();

            // All twelve values go to the BLL positionally; OperType travels with them to select
            // add or update.
            mes = BasicSettingBLL.AddUpdateUser(id, UserCode, UserName, Password, Enable, StuOrg, groupcode, wagetype, Mobile, Email, Operator, OperType);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 用户的删除
        /// </summary>
        [Route("DeleteUser")]
        [HttpPost]
        public HttpResponseMessage DeleteUser(int Userid)
        {
            // Userid is bound from the query string, like the other single-value delete
            // parameters.
            mes = BasicSettingBLL.DeleteUser(Userid);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 用户关联角色
        /// </summary>
        [Route("UserAssociationRole")]
        [HttpGet]
        public HttpResponseMessage UserAssociationRole(string usercode)
        {
            // Returns the role associations for the given user code from the query string.
            mes = BasicSettingBLL.UserAssociationRole(usercode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 用户关联角色的保存
        /// </summary>
        [Route("SaveUserAssoctRole")]
        [HttpPost]
        public HttpResponseMessage SaveUserAssoctRole(string usercode, List<RoleUserSubmit> json)
        {
            // usercode comes from the URI and the role list from the body, since Web API binds at
            // most one complex parameter from the body.
            mes = BasicSettingBLL.SaveUserAssoctRole(usercode, json);
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 上传表格
        /// </summary>
        [Route("ImportUserExcel")]
        [HttpPost]
        public HttpResponseMessage ImportUserExcel(HttpPostedFileBase files, string username)
        {
            // Rejects a missing or zero-length upload before any path or disk work, returning code
            // "300".
            if (files == null || files.ContentLength <= 0)
            {
                mes.code = "300";
                mes.Message = "上传文件内容不能为空!";
                return TJson.toJson(mes);
            }
            string filename = Path.GetFileName(files.FileName);
            // Maps the application-relative folder to a physical directory on the server.
            string duixiang = HttpContext.Current.Server.MapPath(@"/File/excel/");
            int filesize = files.ContentLength;

            //获取文件扩展名  

            string fileExtension = Path.GetExtension(filename);

            // 1024 * 4000 is 4,096,000 bytes, a little under 4 MiB (4,194,304 bytes).
            int MaxContentLength = 1024 * 4000;   //设置文件大小为4M   
            string AllowFileExtensions = ".xls,.xlsx"; //设置文件类型  

            // The allow list splits into ".xls" and ".xlsx" and is matched exactly, so ".xlsm" or
            // a name with no extension (empty string) is rejected.
            if (!((IList<string>)AllowFileExtensions.Split(',')).Contains(fileExtension.ToLower()))
            {
                mes.code = "300"; mes.Message = "文件类型不对，只能导入xls和xlsx格式的文件！";
                return TJson.toJson(mes);
            }

            // Uses >=, so a file of exactly 4,096,000 bytes is also refused; the type check runs
            // before this size check.
            if (filesize >= MaxContentLength)
            {
                mes.code = "300"; mes.Message = "上传文件超过4M，不能上传!";
                return TJson.toJson(mes);
            }
            // Creates the target folder on first use so SaveAs has somewhere to write.
            if (!Directory.Exists(duixiang))
            {
                Directory.CreateDirectory(duixiang);
            }
            string filesavepath = Path.Combine(duixiang, filename);
            //检查服务器上是否存在同名的文件  
            if (File.Exists(filesavepath))
            {
                mes.code = "300"; mes.Message = "已存在同名文件";
                return TJson.toJson(mes);
            }
            // The file must be on disk before the import call, because the BLL receives a path
            // rather than the stream.
            files.SaveAs(filesavepath);

            // Resolves to the same physical path as filesavepath.
            string filepath = HttpContext.Current.Server.MapPath(@"/File/excel/" + filename); ;
            // On success the saved file stays in the folder after the import, which is what the
            // duplicate-name check above relies on.
            mes = BasicSettingBLL.ImportUserExcel(username, filepath);
            return TJson.toJson(mes);
        }

        #endregion

        #region 用户组维护

        /// <summary>
        /// 用户组列表
        /// </summary>
        [Route("UserGroupSearch")]
        [HttpGet]
        public HttpResponseMessage UserGroupSearch(int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same row-bound conversion; this list takes no filters, only paging and sorting.
            int startpage = rows * (page - 1) + 1;
            int endpage = rows * page;
            mes = BasicSettingBLL.UserGroupSearch(startpage, endpage, prop, order);
            return TJson.toJson(mes);

        }

        /// <summary>
        /// 用户组的添加和修改
        /// </summary>
        [Route("UserGroupAdd")]
        [HttpPost]
        public HttpResponseMessage UserGroupAdd(List<StepDefect> json)
        {
            // The acting user is read from the "admin" cookie rather than the body; the request
            // must carry that cookie.
            string user = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = BasicSettingBLL.UserGroupAdd(json, user);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 用户组的删除
        /// </summary>
        [Route("UserGroupDelete")]
        [HttpPost]
        public HttpResponseMessage UserGroupDelete(string UserGrupCode)
        {
            // The group code arrives in the query string.
            mes = BasicSettingBLL.UserGroupDelete(UserGrupCode);
            return TJson.toJson(mes);
        }
        #endregion

        #region  角色维护


        /// <summary>
        /// 角色类型列表
        /// </summary>
        [Route("RoleTypeSearch")]
        [HttpGet]
        public HttpResponseMessage RoleTypeSearch(int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same conversion: page 2 with rows 15 gives rows 16 through 30.
            int startpage = rows * (page - 1) + 1;
            int endpage = rows * page;
            mes = BasicSettingBLL.RoleTypeSearch(startpage, endpage, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色类型的添加和修改
        /// </summary>
        [Route("RoleTypeAdd")]
        [HttpPost]
        public HttpResponseMessage RoleTypeAdd(List<ObjectData> json)
        {
            // The whole list from the body is handed over in one call; no per-item validation
            // happens here.
            mes = BasicSettingBLL.RoleTypeAdd(json);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色类型的删除
        /// </summary>
        [Route("RoleTypeDelete")]
        [HttpPost]
        public HttpResponseMessage RoleTypeDelete(string RoleTypeCode)
        {
            // The role type code is taken from the query string.
            mes = BasicSettingBLL.RoleTypeDelete(RoleTypeCode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色类型下拉框查询
        /// </summary>
        [Route("RoleTypeSelect")]
        [HttpGet]
        public HttpResponseMessage RoleTypeSelect()
        {
            // This is the only action that guards its BLL call; an exception's message is placed
            // in mes with code "300", so the client still receives a JSON message instead of an
            // error response.
            try
            {
                mes = BasicSettingBLL.RoleTypeSelect();
            }
            catch (Exception Ex)
            {
                mes.code = "300"; mes.Message = Ex.Message;
            }

            return TJson.toJson(mes);
        }


        /// <summary>
        /// 角色列表
        /// </summary>
        [Route("RoleSearch")]
        [HttpGet]
        public HttpResponseMessage RoleSearch(string RoleCode = null, string RoleName = null, string RoleTypeCode = null, string CreateUser = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {

            // Same row-bound conversion applied to the role list filters.
            int startpage = rows * (page - 1) + 1;
            int endpage = rows * page;
            mes = BasicSettingBLL.RoleSearch(RoleCode, RoleName, RoleTypeCode, CreateUser, startpage, endpage, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色的添加和修改
        /// </summary>
        [Route("AddUpdateRole")]
        [HttpPost]
        public HttpResponseMessage AddUpdateRole([FromBody] JObject obj)
        {
            string RoleId = obj["RoleId"].ToString();
            string RoleCode = obj["RoleCode"].ToString();
            string RoleName = obj["RoleName"].ToString();
            string RoleTypeCode = obj["RoleTypeCode"].ToString();
            string description = obj["description"].ToString();

            // The creating or editing user comes from the "admin" cookie, not from the body, so a
            // client cannot set it through the JSON.
            string usercode = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string OperType = obj["OperType"].ToString();

            // OperType is forwarded with the role fields to choose between add and update.
            mes = BasicSettingBLL.AddUpdateRole(RoleId, RoleCode, RoleName, RoleTypeCode, description, usercode, OperType);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色的删除
        /// </summary>
        [Route("DeleteRole")]
        [HttpPost]
        public HttpResponseMessage DeleteRole(string RoleCode)
        {
            // The role code is bound from the query string.
            mes = BasicSettingBLL.DeleteRole(RoleCode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色分配用户
        /// </summary>
        [Route("RoleAssociationUser")]
        [HttpGet]
        public HttpResponseMessage RoleAssociationUser(string rolecode = null, string usercode = null, string username = null, string orgcode = null,string isrole = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Row bounds are computed as elsewhere; isrole is passed through as an extra filter
            // alongside the user fields.
            int startpage = rows * (page - 1) + 1;
            int endpage = rows * page;
            mes = BasicSettingBLL.RoleAssociationUser(rolecode, usercode, username, orgcode, isrole, startpage, endpage, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色排班页面人员多选框
        /// </summary>
        [Route("RoleAssociationUserTwo")]
        [HttpGet]
        [HiddenApi]
        public HttpResponseMessage RoleAssociationUserTwo(string rolecode = null)
        {
            // Only the role code is forwarded; no paging is applied for this lookup.
            mes = BasicSettingBLL.RoleAssociationUserTwo(rolecode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色分配用户的保存
        /// </summary>
        [Route("SaveRoleAssoctUser")]
        [HttpPost]
        public HttpResponseMessage SaveRoleAssoctUser(string rolecode, List<ObjectData> json)
        {
            // rolecode comes from the URI and the user list from the body.
            mes = BasicSettingBLL.SaveRoleAssoctUser(rolecode, json);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 角色授权权限
        /// </summary>
        [Route("RoleAssociationRight")]
        [HttpGet]
        public HttpResponseMessage RoleAssociationRight(string rolecode, string type = null)
        {
            // type is optional and passed as null when omitted.
            mes = BasicSettingBLL.RoleAssociationRight(rolecode, type);
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 角色授权权限的保存
        /// </summary>
        [Route("SaveUserAssoctRight")]
        [HttpPost]
        public HttpResponseMessage SaveUserAssoctRight(string rolecode, string usercode, List<TreeDM> json)
        {
            // Both codes are bound from the URI, while the tree of rights comes from the body.
            mes = BasicSettingBLL.SaveUserAssoctRight(rolecode, usercode, json);
            return TJson.toJson(mes);
        }

        #endregion

        #region   当事单位

        /// <summary>
        /// 当事单位参照列表（current）
        /// </summary>
        [Route("CurrentUnitSearch")]
        [HttpGet]
        public HttpResponseMessage CurrentUnitSearch(string CuntUnitCode = null, string CuntUnitName = null, string UnitAttr = null, string CreateUser = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same page-to-row conversion for the counterparty unit list.
            int startpage = rows * (page - 1) + 1;
            int endpage = rows * page;
            mes = BasicSettingBLL.CurrentUnitSearch(CuntUnitCode, CuntUnitName, UnitAttr, CreateUser, startpage, endpage, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 当事单位添加与修改（current）
        /// </summary>
        [Route("AddUpdateCurrentUnit")]
        [HttpPost]
        public HttpResponseMessage AddUpdateCurrentUnit([FromBody] JObject obj)
        {
            string id = obj["id"].ToString();
            string unitcode = obj["unitcode"].ToString();
            string unitname = obj["unitname"].ToString();
            string mtypecode = obj["mtypecode"].ToString();
            string btypecode = obj["btypecode"].ToString();
            string htypecode = obj["htypecode"].ToString();
            string person = obj["person"].ToString();
            string contact = obj["contact"].ToString();
            string description = obj["description"].ToString();
            // createuser is taken from the "admin" cookie, so the body never supplies it.
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string OperType = obj["OperType"].ToString();

            // Eleven positional arguments; their order must match the BLL signature.
            mes = BasicSettingBLL.AddUpdateCurrentUnit(id, unitcode, unitname, mtypecode, btypecode, htypecode, person, contact, description, createuser, OperType);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 当事单位删除（current）
        /// </summary>
        [Route("DeleteCurrentUnit")]
        [HttpPost]
        public HttpResponseMessage DeleteCurrentUnit(string unitcode)
        {
            // The unit code comes from the query string.
            mes = BasicSettingBLL.DeleteCurrentUnit(unitcode);
            return TJson.toJson(mes);
        }

        #endregion

        #region 暗灯设置


        /// <summary>
        /// 暗灯类型列表
        /// </summary>
        [Route("AnDengTypeSearch")]
        [HttpGet]
        public HttpResponseMessage AnDengTypeSearch()
        {
            // Takes no parameters and returns the full type list without paging.
            mes = BasicSettingBLL.AnDengTypeSearch();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 添加暗灯类型
        /// </summary>
        [Route("AddUpdateAnDengType")]
        [HttpPost]
        public HttpResponseMessage AddUpdateAnDengType(List<ObjectData> json)
        {
            // The acting user is taken from the "admin" cookie, as in the other andon writes.
            string user = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = BasicSettingBLL.AddUpdateAnDengType(json, user);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 暗灯类型的删除
        /// </summary>
        [Route("DeleteAnDengType")]
        [HttpPost]
        public HttpResponseMessage DeleteAnDengType(string andengtypecode)
        {
            // The andon type code is bound from the query string.
            mes = BasicSettingBLL.DeleteAnDengType(andengtypecode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 根据车间和类型查找暗灯响应人或echo回显
        /// </summary>
        [Route("AnDengResponUserSearch")]
        [HttpGet]
        public HttpResponseMessage AnDengResponUserSearch(string wkshopcode, string calltypecode)
        {
            // Both workshop and call type codes are required query values.
            mes = BasicSettingBLL.AnDengResponUserSearch(wkshopcode, calltypecode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 暗灯响应人选择下拉框查询
        /// </summary>
        [Route("AnDengDigoResponUserSearch")]
        [HttpGet]
        public HttpResponseMessage AnDengDialogResponUserSearch(string wkshopcode, string calltypecode)
        {
            // Clients call the route text "AnDengDigoResponUserSearch", not the method name, since
            // the Route attribute decides the URL.
            mes = BasicSettingBLL.AnDengDialogResponUserSearch(wkshopcode, calltypecode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 暗灯响应人的保存
        /// </summary>
        [Route("AnDengDigoResponUserSeave")]
        [HttpPost]
        public HttpResponseMessage AnDengDigoResponUserSeave(string wkshopcode, string calltypecode, string enable, DataTable json)
        {
            // The responder rows arrive as a DataTable bound from the body, while the workshop,
            // type and enable flag come from the URI.
            string usercode = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = BasicSettingBLL.AnDengDigoResponUserSeave(wkshopcode, calltypecode, enable, usercode, json);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 按车间和暗灯类型关闭暗灯
        /// </summary>
        [Route("AnDengResponUserCloseSeave")]
        [HttpPost]
        public HttpResponseMessage AnDengResponUserCloseSeave(string wkshopcode, string calltypecode, string enable)
        {
            string usercode = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // No responder list is sent here; only the workshop, type, enable flag and cookie user
            // are forwarded.
            mes = BasicSettingBLL.AnDengResponUserCloseSeave(wkshopcode, calltypecode, enable, usercode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 暗灯响应人删除保存
        /// </summary>
        [Route("AnDengResponUserDeleteSeave")]
        [HttpPost]
        public HttpResponseMessage AnDengResponUserDeleteSeave(string id, string ando_cogfigid)
        {
            // Both identifiers are strings from the query string and are forwarded without
            // parsing.
            mes = BasicSettingBLL.AnDengResponUserDeleteSeave(id, ando_cogfigid);
            return TJson.toJson(mes);
        }

        #endregion

    }
}
