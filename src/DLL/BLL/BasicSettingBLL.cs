using System.Collections.Generic;
using System.Data;
using System.Web;
using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Pass-through layer over BasicSettingDAL: nothing is validated, trimmed or transformed before
    /// the DAL call.
    /// </summary>
    public class BasicSettingBLL
    {
        #region 组织(科室)配置
        /// <summary>
        /// 组织查询页面
        /// </summary>
        /// <param name="orgCode"></param>
        /// <param name="orgName"></param>
        /// <param name="orgType"></param>
        /// <param name="userName"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage OrganizationSearch(string orgCode, string orgName, string orgType, string userName, int startNum, int endNum, string prop, string order)
        {
            // startNum and endNum give the page window, and prop and order give the sort column
            // and direction. All four go to the DAL untouched, so any range or column-name checks
            // belong there.
            return BasicSettingDAL.OrganizationSearch(orgCode, orgName, orgType, userName, startNum, endNum, prop, order);
        }
        /// <summary>
        /// 上层组织查询
        /// </summary>
        /// <param name="orgcode"></param>
        /// <returns></returns>
        public static ToMessage PrentOrganization(string orgcode)
        {
            return BasicSettingDAL.PrentOrganization(orgcode);
        }

        /// <summary>
        /// 组织新增修改页面
        /// </summary>
        /// <param name="organType"></param>
        /// <param name="organCode"></param>
        /// <param name="organName"></param>
        /// <param name="Operator"></param>
        /// <param name="supUnit"></param>
        /// <param name="RightCode"></param>
        /// <param name="numvalue"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateOrganization(string organType, string organCode, string organName, string Operator, int supUnit, string RightCode, string numvalue, string operType)
        {
            // One entry point serves both insert and update, and operType decides which. supUnit
            // is the parent organisation id as an int, while numvalue stays a string.
            return BasicSettingDAL.AddUpdateOrganization(organType, organCode, organName, Operator, supUnit, RightCode, numvalue, operType);
        }
        /// <summary>
        /// 删除组织
        /// </summary>
        /// <param name="orgid"></param>
        /// <returns></returns>
        public static ToMessage DeleteOrganization(int orgid)
        {

            // Deletes by numeric id, whereas most other deletes in this class take a code string.
            return BasicSettingDAL.DeleteOrganization(orgid);
        }
        #endregion

        #region 人员配置
        /// <summary>
        /// 人员配置查询
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="UserName"></param>
        /// <param name="StuOrg"></param>
        /// <param name="Enable"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage UserSearch(string UserCode, string UserName, string StuOrg, string wagetype, string Enable, int startNum, int endNum, string prop, string order)
        {

            // wagetype sits between StuOrg and Enable. Every argument here is a positional string,
            // so adding or reordering filters means changing this call and the DAL signature
            // together.
            return BasicSettingDAL.UserSearch(UserCode, UserName, StuOrg, wagetype, Enable, startNum, endNum, prop, order);
        }
        /// <summary>
        /// 人员配置查询的组织树形
        /// </summary>
        /// <returns></returns>
        public static ToMessage UserOrganization()
        {
            return BasicSettingDAL.UserOrganization();
        }
        /// <summary>
        /// 人员配置查询的人员组的下拉框
        /// </summary>
        /// <returns></returns>
        public static ToMessage UserGroup()
        {
            return BasicSettingDAL.UserGroup();
        }
        /// <summary>
        /// 新增修改
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="UserCode"></param>
        /// <param name="UserName"></param>
        /// <param name="Password"></param>
        /// <param name="Enable"></param>
        /// <param name="LoginOrg"></param>
        /// <param name="groupcode"></param>
        /// <param name="wagetype"></param>
        /// <param name="Mobile"></param>
        /// <param name="Email"></param>
        /// <param name="Operator"></param>
        /// <param name="OperType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateUser(string UserId, string UserCode, string UserName, string Password, string Enable, string LoginOrg, string groupcode, string wagetype, string Mobile, string Email, string Operator, string OperType)
        {

            // Add and update share one call keyed by OperType. UserId arrives as a string even
            // though DeleteUser takes an int id.
            return BasicSettingDAL.AddUpdateUser(UserId, UserCode, UserName, Password, Enable, LoginOrg, groupcode, wagetype, Mobile, Email, Operator, OperType);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Userid"></param>
        /// <returns></returns>
        public static ToMessage DeleteUser(int Userid)
        {
            return BasicSettingDAL.DeleteUser(Userid);
        }

        #region 人员关联角色
        /// <summary>
        /// 插叙角色
        /// </summary>
        /// <param name="usercode"></param>
        /// <returns></returns>
        public static ToMessage UserAssociationRole(string usercode)
        {

            return BasicSettingDAL.UserAssociationRole(usercode);
        }
        #endregion
        #region 提交选中的权限集合
        /// <param name="usercode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveUserAssoctRole(string usercode, List<RoleUserSubmit> json)
        {
            // Replaces or records the roles for one user from the submitted list. An empty list is
            // forwarded as is.
            return BasicSettingDAL.SaveUserAssoctRole(usercode, json);
        }
        #endregion
        /// <summary>
        /// 人员配置模板excel
        /// </summary>
        /// <param name="filesName"></param>
        /// <returns></returns>
        public static ToMessage ImportUserExcel(string username,string filesName)
        {

            // filesName is a name or path already chosen by the caller. This method neither reads
            // nor checks the file.
            return BasicSettingDAL.ImportUserExcel(username, filesName);
        }
        #endregion

        #region 人员组配置


        /// <summary>
        /// 人员关系组
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage UserGroupSearch(int startNum, int endNum, string prop, string order)
        {

            return BasicSettingDAL.UserGroupSearch(startNum, endNum, prop, order);
        }
        /// <summary>
        /// 人员关系新增修改
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage UserGroupAdd(List<StepDefect> json,string username)
        {

            // The argument order is (json, username), which is the reverse of the (username, json)
            // order used by the app-side saves.
            return BasicSettingDAL.UserGroupAdd(json,username);
        }
        /// <summary>
        /// 删除人员组
        /// </summary>
        /// <param name="UserGrupCode"></param>
        /// <returns></returns>
        public static ToMessage UserGroupDelete(string UserGrupCode)
        {

            return BasicSettingDAL.UserGroupDelete(UserGrupCode);
        }

        #endregion
        #region 角色类型配置


        /// <summary>
        /// 角色类型查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage RoleTypeSearch(int startNum, int endNum, string prop, string order)
        {

            return BasicSettingDAL.RoleTypeSearch(startNum, endNum, prop, order);
        }
        /// <summary>
        /// 角色类型新增修改
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage RoleTypeAdd(List<ObjectData> json)
        {

            // Takes no operator name, unlike the andon type and device type saves.
            return BasicSettingDAL.RoleTypeAdd(json);
        }
        /// <summary>
        /// 删除角色类型
        /// </summary>
        /// <param name="roleTypeCode"></param>
        /// <returns></returns>
        public static ToMessage RoleTypeDelete(string roleTypeCode)
        {

            return BasicSettingDAL.RoleTypeDelete(roleTypeCode);
        }
        /// <summary>
        /// 角色类型下拉框
        /// </summary>
        /// <returns></returns>
        public static ToMessage RoleTypeSelect()
        {

            return BasicSettingDAL.RoleTypeSelect();
        }


        #endregion
        #region 角色配置


        /// <param name="RoleCode"></param>
        /// <param name="RoleName"></param>
        /// <param name="RoleTypeCode"></param>
        /// <param name="CreateUser"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage RoleSearch(string RoleCode, string RoleName, string RoleTypeCode, string CreateUser, int startNum, int endNum, string prop, string order)
        {

            return BasicSettingDAL.RoleSearch(RoleCode, RoleName, RoleTypeCode, CreateUser, startNum, endNum, prop, order);
        }
        /// <param name="rolecode"></param>
        /// <returns></returns>
        public static ToMessage RoleAssociationUserTwo(string rolecode)
        {

            // Takes only the role code, without the paging and filter arguments that
            // RoleAssociationUser uses.
            return BasicSettingDAL.RoleAssociationUserTwo(rolecode);
        }
        /// <summary>
        /// 角色新增修改
        /// </summary>
        /// <param name="RoleId"></param>
        /// <param name="RoleCode"></param>
        /// <param name="RoleName"></param>
        /// <param name="RoleTypeCode"></param>
        /// <param name="description"></param>
        /// <param name="Usercode"></param>
        /// <param name="OperType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateRole(string RoleId, string RoleCode, string RoleName, string RoleTypeCode, string description, string Usercode, string OperType)
        {

            // Add and update are distinguished by OperType. RoleId is a string that may not be
            // meaningful for an insert.
            return BasicSettingDAL.AddUpdateRole(RoleId, RoleCode, RoleName, RoleTypeCode, description, Usercode, OperType);
        }
        /// <summary>
        /// 角色删除
        /// </summary>
        /// <param name="RoleCode"></param>
        /// <returns></returns>
        public static ToMessage DeleteRole(string RoleCode)
        {

            return BasicSettingDAL.DeleteRole(RoleCode);
        }
        #region 角色关联人员
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="rolecode"></param>
        /// <param name="usercode"></param>
        /// <param name="username"></param>
        /// <param name="orgcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage RoleAssociationUser(string rolecode, string usercode, string username, string orgcode, string isrole, int startNum, int endNum, string prop, string order)
        {

            // isrole is an extra filter inserted before the paging arguments, and it is forwarded
            // as an unparsed string.
            return BasicSettingDAL.RoleAssociationUser(rolecode, usercode, username, orgcode, isrole, startNum, endNum, prop, order);
        }
        /// <summary>
        /// 保存选中的数据
        /// </summary>
        /// <param name="rolecode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveRoleAssoctUser(string rolecode, List<ObjectData> json)
        {
            return BasicSettingDAL.SaveRoleAssoctUser(rolecode, json);
        }
        #endregion
        #region 角色关联权限
        /// <summary>
        /// 查询角色关联权限
        /// </summary>
        /// <param name="rolecode"></param>
        /// <returns></returns>
        public static ToMessage RoleAssociationRight(string rolecode, string type)
        {

            // type is forwarded unparsed, so the DAL decides which permission set it selects.
            return BasicSettingDAL.RoleAssociationRight(rolecode, type);
        }
        /// <summary>
        /// 保存选中权限
        /// </summary>
        /// <param name="rolecode"></param>
        /// <param name="usercode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveUserAssoctRight(string rolecode, string usercode, List<TreeDM> json)
        {

            // The permission tree is submitted as TreeDM nodes together with the operating user's
            // code.
            return BasicSettingDAL.SaveUserAssoctRight(rolecode, usercode, json);
        }

        #endregion

        #endregion

        #region 当事单位配置



        /// <summary>
        /// 当事单位基本数据查询页面
        /// </summary>
        /// <param name="cuntUnitCode"></param>
        /// <param name="cuntUnitName"></param>
        /// <param name="unitAttr"></param>
        /// <param name="createUser"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage CurrentUnitSearch(string cuntUnitCode, string cuntUnitName, string unitAttr, string createUser, int startNum, int endNum, string prop, string order)
        {

            // Paged search with the same startNum, endNum, prop and order contract as the other
            // list queries.
            return BasicSettingDAL.CurrentUnitSearch(cuntUnitCode, cuntUnitName, unitAttr, createUser, startNum, endNum, prop, order);
        }
        /// <summary>
        /// 当事单位基本数据查询页面修改新增页面
        /// </summary>
        /// <param name="unitid"></param>
        /// <param name="unitcode"></param>
        /// <param name="unitname"></param>
        /// <param name="mtypecode"></param>
        /// <param name="btypecode"></param>
        /// <param name="htypecode"></param>
        /// <param name="person"></param>
        /// <param name="contact"></param>
        /// <param name="description"></param>
        /// <param name="usercode"></param>
        /// <param name="OperType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateCurrentUnit(string unitid, string unitcode, string unitname, string mtypecode, string btypecode, string htypecode, string person, string contact, string description, string usercode, string OperType)
        {

            // mtypecode, btypecode and htypecode are three separate type codes forwarded
            // positionally. Swapping any two of them would still compile.
            return BasicSettingDAL.AddUpdateCurrentUnit(unitid, unitcode, unitname, mtypecode, btypecode, htypecode, person, contact, description, usercode, OperType);
        }
        /// <summary>
        /// 当事单位删除
        /// </summary>
        /// <param name="unitcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteCurrentUnit(string unitcode)
        {

            return BasicSettingDAL.DeleteCurrentUnit(unitcode);
        }
        #endregion

        #region 安灯配置
        #region 安灯类型配置
        /// <summary>
        /// 安灯类型查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage AnDengTypeSearch()
        {
            return BasicSettingDAL.AnDengTypeSearch();
        }

        /// <summary>
        /// 保存安灯类型
        /// </summary>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateAnDengType(List<ObjectData> json, string username)
        {
            // Saves a batch of andon types, with the operator name passed after the list.
            return BasicSettingDAL.AddUpdateAnDengType(json, username);
        }
        /// <summary>
        /// 删除安灯类型
        /// </summary>
        /// <param name="andengtypecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteAnDengType(string andengtypecode)
        {
            return BasicSettingDAL.DeleteAnDengType(andengtypecode);
        }

        #endregion
        #region 响应配置
        /// <summary>
        /// 安灯响应人员查询
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="calltypecode"></param>
        /// <returns></returns>
        public static ToMessage AnDengResponUserSearch(string wkshopcode, string calltypecode)
        {
            return BasicSettingDAL.AnDengResponUserSearch(wkshopcode, calltypecode);
        }
        /// <summary>
        /// 安灯配置对话框查询
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="calltypecode"></param>
        /// <returns></returns>
        public static ToMessage AnDengDialogResponUserSearch(string wkshopcode, string calltypecode)
        {
            return BasicSettingDAL.AnDengDialogResponUserSearch(wkshopcode, calltypecode);
        }
        /// <summary>
        /// 安灯配置对话框新增
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="calltypecode"></param>
        /// <param name="enable"></param>
        /// <param name="usercode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage AnDengDigoResponUserSeave(string wkshopcode, string calltypecode, string enable, string usercode, DataTable json)
        {
            // Responder rows arrive as a DataTable rather than a typed list, so their column names
            // form an implicit contract with the DAL.
            return BasicSettingDAL.AnDengDigoResponUserSeave(wkshopcode, calltypecode, enable, usercode, json);
        }
        /// <summary>
        /// 响应配置对话框关闭
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="calltypecode"></param>
        /// <param name="enable"></param>
        /// <param name="usercode"></param>
        /// <returns></returns>
        public static ToMessage AnDengResponUserCloseSeave(string wkshopcode, string calltypecode, string enable, string usercode)
        {
            // Carries no row data, only the workshop, call type, enable flag and user.
            return BasicSettingDAL.AnDengResponUserCloseSeave(wkshopcode, calltypecode, enable, usercode);
        }

        /// <summary>
        /// 响应配置的删除
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ando_cogfigid"></param>
        /// <returns></returns>
        public static ToMessage AnDengResponUserDeleteSeave(string id, string ando_cogfigid)
        {
            // Both ids are strings. The second one identifies the parent configuration record.
            return BasicSettingDAL.AnDengResponUserDeleteSeave(id, ando_cogfigid);
        }

        #endregion

        #endregion
    }
}
