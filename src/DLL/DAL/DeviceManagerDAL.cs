/*
 * Data access for equipment management: device types, groups, the device ledger, check and
 * maintenance items, check and maintenance standards with their device links, and the check,
 * maintenance and repair records. Each public method builds parameterised SQL, runs it through
 * DapperHelper and returns a ToMessage. The code is "200" on success. It is "300" for a rule
 * rejection, a failed write or any caught exception, and then Message holds the exception text.
 * Paged searches hand their base query to GetPageList and report the total match count.
 * Multi-statement writes are collected as SQL/parameter pairs and passed to DoTransaction in one
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VueWebApi.Tools;
using Dapper;
using System.Data;
using System.Data.SqlClient;
using VueWebApi.Models;


namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// Every member is static, so callers use the type directly without creating an instance, and
    /// the methods below keep their working values in locals.
    /// </summary>
    public class DeviceManagerDAL
    {
        /// <summary>
        /// These static fields are shared by every caller in the process. Inside the methods below,
        /// locals with the same name, such as the DataTable dt in the delete methods, hide the
        /// static field for the rest of that method.
        /// </summary>
        public static string strProcName = "";
        public static DataTable dt;
        public static bool res;
        /// <summary>
        /// Created once when the type is initialised and shared across all calls, so anything added
        /// to it stays until removed.
        /// </summary>
        public static List<SqlParameter> listStr = new List<SqlParameter>();
        public static SqlParameter[] parameters;
        #region 设备类型
        /// <summary>
        /// 设备类型查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceTypeSearch(int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            // The type search takes no filters, but GetPageList still needs a parameter object, so
            // an empty one is passed.
            DynamicParameters p = new DynamicParameters();

            try
            {
                int totalCount = 0;
                // Rows flagged is_delete = '1' are excluded. The query has no ORDER BY of its own;
                // sorting comes from the prop and order values handed to GetPageList with it.
                string strSql = @"select id, code,name,remark 
                            from TEqpType 
                            where  is_delete<>'1' ";

                // GetPageList gets the base query, its parameters, the sort column and direction,
                // and the startNum..endNum window. It returns the rows of that window and writes
                // the number of all matching rows to totalCount through the out argument.
                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                // count carries the overall match total, not the page size. Example: 45
                // non-deleted types read with a 1..20 window give 20 rows in data and 45 in count,
                // which the client needs to draw its pager.
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                // Any exception from the query or the helper ends here. The caller never sees a
                // thrown error, only code 300, count 0, no data and the raw exception message.
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备类型编辑
        /// </summary>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceType(List<ObjectDataCont> json, string username)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                list.Clear();
                // Each entry in json becomes one insert statement. This method has no update
                // branch, so an entry whose code already exists is still sent as an insert. An
                // empty json list produces an empty batch, and the outcome then rests on how
                // DoTransaction treats no statements.
                for (int i = 0; i < json.Count; i++)
                {
                    strSql = "insert into TEqpType(code,name,lm_user,lm_date,remark) values(@code,@name,@username,@createdate,@description)";
                    // Each batch item pairs the SQL text (SQL) with an object (DATE) whose
                    // property names match the @ placeholders. lm_date is DateTime.Now rendered by
                    // ToString, so the stored text follows the server's current culture format.
                    list.Add(new { SQL = strSql, DATE = new { code = json[i].code, name = json[i].name, username = username, createdate = DateTime.Now.ToString(), description = json[i].description } });
                }


                // The whole batch goes to DoTransaction in a single call, and only its bool result
                // is checked. A false return gives the fixed failure message; an exception gives
                // the exception text instead. Both report code 300.
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "操作成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备类型删除
        /// </summary>
        /// <param name="devicetypecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceType(string devicetypecode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                list.Clear();
                // First guard: any non-deleted group still referencing this type code blocks the
                // delete and returns at once without touching TEqpType.
                strSql = @"select *  from TEqpGroup where eqptype_code=@devicetypecode and is_delete<>'1'";
                p.Add("@devicetypecode", devicetypecode);
                // selectdata returns a DataTable for the parameterised query; only its row count
                // is used here.
                DataTable dt = DapperHelper.selectdata(strSql, p);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前设备类型已有关联设备组,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                else
                {
                    // Second guard: non-deleted devices in TEqpInfo with this type also block the
                    // delete. The rejection text is the same as for the group guard, so the caller
                    // cannot tell from Message which table held the reference.
                    strSql = @"select *  from TEqpInfo where eqptype_code=@devicetypecode and is_delete<>'1'";
                    // Adding @devicetypecode again to the same DynamicParameters replaces the
                    // earlier entry of that name in Dapper, here with the same value, so the
                    // second query binds normally.
                    p.Add("@devicetypecode", devicetypecode);
                    DataTable dt1 = DapperHelper.selectdata(strSql, p);
                    if (dt1.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "当前设备类型已有关联设备组,不允许删除!";
                        mes.data = null;
                        return mes;
                    }
                }
                // Only after both guards pass is the type row removed. This is a physical delete,
                // unlike the is_delete flag the searches filter on. Groups or devices already
                // flagged deleted do not block it and keep their eqptype_code.
                strSql = "delete TEqpType where code=@devicetypecode";
                list.Add(new { SQL = strSql, DATE = new { devicetypecode = devicetypecode } });
                // Even a single statement goes through DoTransaction, so every write in this class
                // reports success the same way, as a bool.
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除失败!";
                    mes.data = null;
                }

            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备类型下拉列表
        /// </summary>
        /// <returns></returns>
        public static ToMessage DeviceTypeSelect()
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            List<TreeObejct> list = new List<TreeObejct>();
            try
            {
                // Unpaged code/name pairs of all non-deleted types for a dropdown. selecttable
                // runs it with no parameters.
                strSql = @"select code,name from TEqpType where is_delete<>'1'";
                DataTable dt = DapperHelper.selecttable(strSql);
                mes.code = "200";
                mes.Message = "查询成功!";
                // data is the DataTable itself. count is never set on this path and stays at its
                // default, because nothing is paged.
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
        #region 设备组
        /// <summary>
        /// 设备组查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceGroupSearch(int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();

            try
            {
                int totalCount = 0;
                // The inner join drops any group whose eqptype_code has no TEqpType row, both from
                // the page and from the total count. TEqpType is not filtered on is_delete, so a
                // group under a soft-deleted type still appears with that type's name.
                string strSql = @"select A.code,A.name,A.eqptype_code,B.name as eqptype_name,A.remark  
                            from TEqpGroup A
                            inner join TEqpType B on A.eqptype_code=B.code 
                            where  A.is_delete<>'1' ";

                // No filter parameters are added for groups, so p reaches GetPageList empty;
                // sorting and the row window work as in the type search.
                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备组编辑
        /// </summary>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceGroup(List<ObjectDataCont> json, string username)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                list.Clear();
                for (int i = 0; i < json.Count; i++)
                {
                    strSql = "insert into TEqpGroup(code,name,lm_user,lm_date,remark,eqptype_code) values(@code,@name,@username,@createdate,@description,@eqptype_code)";
                    // The group's type code is read from the entry's group property and stored in
                    // eqptype_code. As with types, each entry is inserted, whether or not the code
                    // exists already.
                    list.Add(new { SQL = strSql, DATE = new { code = json[i].code, name = json[i].name, username = username, createdate = DateTime.Now.ToString(), description = json[i].description, eqptype_code = json[i].group } });
                }


                // All group inserts are submitted together, so the whole json list is reported as
                // one success or one failure.
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "操作成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备组删除
        /// </summary>
        /// <param name="devicegroupcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceGroup(string devicegroupcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                list.Clear();
                // A group can be deleted only when no non-deleted device in TEqpInfo references
                // it; groups have no other guard here.
                strSql = @"select *  from TEqpInfo where eqpgroup_code=@devicegroupcode and is_delete<>'1'";
                p.Add("@devicegroupcode", devicegroupcode);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前设备组已有关联设备组,不允许删除!";
                    mes.data = null;
                    return mes;
                }

                // The group row is then physically deleted by code. Devices flagged deleted keep
                // their eqpgroup_code after this.
                strSql = "delete TEqpGroup where code=@devicegroupcode";
                list.Add(new { SQL = strSql, DATE = new { devicegroupcode = devicegroupcode } });
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除失败!";
                    mes.data = null;
                }

            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备组联动设备类型
        /// </summary>
        /// <param name="eqptypecode"></param>
        /// <returns></returns>
        public static ToMessage DeviceTypeSelectGroup(string eqptypecode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            List<TreeObejct> list = new List<TreeObejct>();
            try
            {
                // Source for a cascading dropdown: given a type code, returns the non-deleted
                // groups of that type. An unknown, empty or null code yields an empty table, still
                // with code 200.
                strSql = @"select code,name from TEqpGroup where eqptype_code=@eqptypecode and is_delete<>'1'";

                p.Add("@eqptypecode", eqptypecode);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
        #region 设备台帐
        /// <summary>
        /// 设备台帐车间下拉
        /// </summary>
        /// <returns></returns>
        public static ToMessage WorkShopSelect()
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            try
            {
                // Workshops are the TOrganization rows whose description is 'W'. The same test
                // picks workshops in the association trees and record searches below. Columns are
                // aliased to code and name so the table has the same shape as the other dropdowns.
                strSql = "select org_code as code,org_name as name from TOrganization where description='W' and is_delete<>'1'";
                DataTable dt = DapperHelper.selecttable(strSql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 车间联动线别
        /// </summary>
        /// <param name="workshopcode"></param>
        /// <returns></returns>
        public static ToMessage WorkShopSelectLine(string workshopcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            List<TreeObejct> list = new List<TreeObejct>();
            try
            {
                // Lines for a workshop come from the stored procedure h_p_T_WorkShopSelectLine.
                // This method only supplies @workshop_code and wraps whatever table the procedure
                // returns.
                p.Add("@workshop_code", workshopcode);
                // selectProcedure runs the named procedure with p. The list declared above is
                // never filled; data is the procedure's table.
                DataTable dt = DapperHelper.selectProcedure("h_p_T_WorkShopSelectLine", p);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备台帐查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceMangerSearch(string deviceCode, string deviceName, string status, string workShop, string deviceType, string deviceGroup, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            // Collects optional AND clauses. Each clause is paired with a parameter of the same
            // name, so user text is bound as a value and never spliced into the SQL string.
            string strCondient = "";
            try
            {
                // A filter is skipped only when it is null or exactly empty. Whitespace is not
                // trimmed, so a single space still becomes a LIKE filter that matches codes
                // containing a space.
                if (deviceCode != "" && deviceCode != null)
                {
                    // Substring match built inside SQL Server. Example: deviceCode "A1" matches
                    // "A1", "XA1" and "A10". A % or _ typed by the user acts as a LIKE wildcard.
                    strCondient += "and A.code like '%'+@deviceCode+'%' ";
                    p.Add("@deviceCode", deviceCode);
                }
                if (deviceName != "" && deviceName != null)
                {
                    strCondient += "and A.name like '%'+@deviceName+'%' ";
                    p.Add("@deviceName", deviceName);
                }
                if (status != "" && status != null)
                {
                    // status, workshop, device type and device group use exact equality, against
                    // enable, wksp_code, eqptype_code and eqpgroup_code of the device row.
                    strCondient += "and A.enable=@status ";
                    p.Add("@status", status);
                }
                if (workShop != "" && workShop != null)
                {
                    strCondient += "and A.wksp_code=@workShop ";
                    p.Add("@workShop", workShop);
                }
                if (deviceType != "" && deviceType != null)
                {
                    strCondient += "and A.eqptype_code=@deviceType ";
                    p.Add("@deviceType", deviceType);
                }
                if (deviceGroup != "" && deviceGroup != null)
                {
                    strCondient += "and A.eqpgroup_code=@deviceGroup ";
                    p.Add("@deviceGroup", deviceGroup);
                }
                // 'and 1=1' is always true, so with no filters the where clause selects exactly
                // what is_delete<>'1' alone would.
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // Left joins keep every non-deleted device even when its type, group, workshop,
                // line or user code has no matching row; those name columns come back NULL.
                // TOrganization is joined twice, as T for the workshop and L for the line, and
                // lm_user is shown as the user's name from TUser.
                string strSql = @"select A.id,A.code,A.name,A.eqptype_code,B.name as eqptype_name,A.eqpgroup_code,G.name as eqpgroup_name,A.enable,
                            A.input_date,A.wksp_code,T.org_name as wksp_name,A.Line_code,L.org_name as Line_name,A.opc_uom,A.operation_ration,U.username as lm_user,A.lm_date
                            from TEqpInfo A
                            left join TEqpType B on A.eqptype_code=B.code
                            left join TEqpGroup G on A.eqpgroup_code=G.code
                            left join TOrganization T on A.wksp_code=T.org_code
                            left join TOrganization L on A.Line_code=L.org_code
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + strCondient;

                // p carries only the parameters of the filters that were added, matching the
                // clauses appended to the query text.
                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                // The page rows go back as a list of dynamic objects whose properties are the
                // column names and aliases of the select.
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备台帐编辑
        /// </summary>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceManger(string deviceid, string devicecode, string devicename, string devicetype, string devicegroup, string importdate, string workshop, string linecode, string status, string ratio, string usercode, string operType)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
       
            try
            {
                // operType selects the statement by exact, case-sensitive comparison. "add" or any
                // other value runs neither branch, and the method returns a ToMessage left at its
                // defaults, with code and Message unset.
                if(operType=="Add")
                {
                    // The insert sets a new device's code; the update branch below never changes
                    // code, so a device code is fixed once added.
                    string strSql = @"insert into TEqpInfo(code,name,eqptype_code,eqpgroup_code,wksp_code,line_code,input_date,operation_ration,enable,opc_uom,lm_user,lm_date) 
                            values(@devicecode,@devicename,@devicetype,@devicegroup,@workshop,@linecode,@importdate,@ratio,@status,@uom,@usercode,@CreateDate)";
                    p.Add("@devicecode", devicecode);
                    p.Add("@devicename", devicename);
                    p.Add("@devicetype", devicetype);
                    p.Add("@devicegroup", devicegroup);
                    p.Add("@workshop", workshop);
                    p.Add("@linecode", linecode);
                    p.Add("@importdate", importdate);
                    p.Add("@ratio", ratio);
                    p.Add("@status", status);
                    // opc_uom is not taken from the caller: every new device gets this fixed unit
                    // text, and updates leave it as it is.
                    p.Add("@uom", "台");
                    p.Add("@usercode", usercode);
                    // Dates and the ratio arrive as strings and are bound as strings, so SQL
                    // Server converts them to the column types. Text it cannot convert raises an
                    // error that ends in the catch with code 300.
                    p.Add("@CreateDate", DateTime.Now.ToString());

                    // DapperHelper.SQL returns an affected-row count; anything but a positive
                    // count is reported with the insert failure message.
                    int num = DapperHelper.SQL(strSql, p); 
                    if (num > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "新增操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败!";
                        mes.data = null;
                    }
                }
                if (operType == "Update")
                {
                    // The update is keyed by the numeric id, not by code. An id that matches no
                    // row changes nothing, gives num 0 and the failure message.
                    string strSql = @"update TEqpInfo set name=@devicename,eqptype_code=@devicetype,eqpgroup_code=@devicegroup,input_date=@importdate,
                                wksp_code=@workshop,line_code=@linecode,enable=@status,operation_ration=@ratio,lm_user=@usercode,lm_date=@CreateDate
                                where id=@deviceid";
                    p.Add("@deviceid", deviceid);
                    p.Add("@devicename", devicename);
                    p.Add("@devicetype", devicetype);
                    p.Add("@devicegroup", devicegroup);
                    p.Add("@workshop", workshop);
                    p.Add("@linecode", linecode);
                    p.Add("@importdate", importdate);
                    p.Add("@ratio", ratio);
                    p.Add("@status", status);
                    p.Add("@usercode", usercode);
                    p.Add("@CreateDate", DateTime.Now.ToString());
                    // The same positive-count test decides between the update success and failure
                    // messages.
                    int num = DapperHelper.SQL(strSql, p);
                    if (num > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "修改操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "修改操作失败!";
                        mes.data = null;
                    }
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备台帐删除
        /// </summary>
        /// <param name="devicecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceManger(string devicecode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                list.Clear();
                // First guard follows the chain device → process-equipment link (TFlw_Rteqp) →
                // step → route detail → route → work order (TK_Wrk_Man). Any row means a work
                // order's route uses a step this device is assigned to, and the delete is refused.
                strSql = @"select A.code,M.wo_code,R.name  from TEqpInfo A
                        inner join TFlw_Rteqp B on A.code=B.eqp_code 
                        inner join TStep C on B.step_code=C.stepcode 
                        inner join TFlw_Rtdt D on C.stepcode=D.step_code
                        inner join TFlw_Rout R on D.rout_code=R.code 
                        inner join TK_Wrk_Man M on R.code=M.route_code 
                        where  A.code=@devicecode";
                p.Add("@devicecode", devicecode);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                if(dt.Rows.Count>0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前设备被工单引用,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // Second guard: any TFlw_Rteqp row for the device blocks the delete. The first
                // query starts from an inner join on this same table, so every device the first
                // guard catches would also fail here. Running the work-order chain first lets that
                // case return its more specific message.
                strSql = @"select *  from TFlw_Rteqp
                        where eqp_code=@devicecode";
                p.Add("@devicecode", devicecode);
                DataTable dt1 = DapperHelper.selectdata(strSql, p);
                if (dt1.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前设备已关联工序,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // Third guard: a row in TPrteEqp_Stad for the device blocks the delete as well. p
                // already holds @devicecode, and re-adding it replaces it with the same value.
                strSql = @"select *  from TPrteEqp_Stad
                        where eqp_code=@devicecode";
                p.Add("@devicecode", devicecode);
                DataTable dt2 = DapperHelper.selectdata(strSql, p);
                if (dt2.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前设备已指定节拍工价,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // The device row is only flagged is_delete = '1', so it leaves the searches and
                // trees but keeps its data. Its links to check standards (TEqpchk_Eqp) and
                // maintenance standards (TEqpmai_Eqp) are removed outright in the same batch.
                strSql = @"update TEqpInfo set is_delete='1' where code=@devicecode";
                list.Add(new { SQL = strSql, DATE = new { devicecode = devicecode } });
                strSql = @"delete TEqpchk_Eqp  where eqp_code=@devicecode";
                list.Add(new { SQL = strSql, DATE = new { devicecode = devicecode } });
                strSql = @"delete TEqpmai_Eqp  where eqp_code=@devicecode";
                list.Add(new { SQL = strSql, DATE = new { devicecode = devicecode } });
                // The flag update and both link deletes go to DoTransaction together, in the order
                // they were added.
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null; 
            }
            return mes;
        }
        #endregion
        #region 设备点检项目
        /// <summary>
        /// 设备点检项目查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckItemSearch(string checkitemcode, string checkitemname, string checkdescr, string isqrcode, string cycle, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // Check-item filters follow the same pattern as the device search: each non-empty
                // value adds one bound clause.
                if (checkitemcode != "" && checkitemcode != null)
                {
                    strCondient += "and A.code like '%'+@checkitemcode+'%' ";
                    p.Add("@checkitemcode", checkitemcode);
                }
                if (checkitemname != "" && checkitemname != null)
                {
                    strCondient += "and A.name like '%'+@checkitemname+'%' ";
                    p.Add("@checkitemname", checkitemname);
                }
                if (checkdescr != "" && checkdescr != null)
                {
                    strCondient += "and A.description like '%'+@checkdescr+'%' ";
                    p.Add("@checkdescr", checkdescr);
                }
                // isqrcode filters the isscan column and cycle filters cycle, both by exact value;
                // code, name and description are substring matches.
                if (isqrcode != "" && isqrcode != null)
                {
                    strCondient += "and A.isscan=@isqrcode ";
                    p.Add("@isqrcode", isqrcode);
                }
                if (cycle != "" && cycle != null)
                {
                    strCondient += "and A.cycle=@cycle ";
                    p.Add("@cycle", cycle);
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // Non-deleted check items with the editor shown by user name. The left join keeps
                // items whose lm_user has no TUser row, with lm_user NULL.
                string strSql = @"select A.id,A.code,A.name,A.description,A.isscan,A.cycle,U.username as lm_user,A.lm_date 
                            from TEqpchk_Item A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + strCondient;

                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 设备点检项目编辑
        /// </summary>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceCheckItem(string checkitemid, string checkitemcode, string checkitemname, string checkitemdescr, string cycle, string isqrcode, string usercode, string operType)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            try
            {
                // Add and Update are matched exactly; any other operType value returns the
                // untouched default ToMessage.
                if (operType == "Add")
                {
                    string strSql = @"insert into TEqpchk_Item(code,name,description,isscan,cycle,lm_user,lm_date) 
                              values(@checkitemcode,@checkitemname,@checkitemdescr,@isqrcode,@cycle,@usercode,@CreateDate)";
                    p.Add("@checkitemcode", checkitemcode);
                    p.Add("@checkitemname", checkitemname);
                    p.Add("@checkitemdescr", checkitemdescr);
                    p.Add("@isqrcode", isqrcode);
                    p.Add("@cycle", cycle);
                    p.Add("@usercode", usercode);
                    p.Add("@CreateDate", DateTime.Now.ToString());

                    int num = DapperHelper.SQL(strSql, p);
                    if (num > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "新增操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败!";
                        mes.data = null;
                    }
                }
                if (operType == "Update")
                {
                    // Update is keyed by id and rewrites everything except code, stamping the
                    // caller as editor with the current time.
                    string strSql = @"update TEqpchk_Item set name=@checkitemname,description=@checkitemdescr,isscan=@isqrcode,cycle=@cycle,
                                lm_user=@usercode,lm_date=@CreateDate
                                where id=@checkitemid";
                    p.Add("@checkitemid", checkitemid);
                    p.Add("@checkitemname", checkitemname);
                    p.Add("@checkitemdescr", checkitemdescr);
                    p.Add("@isqrcode", isqrcode);
                    p.Add("@cycle", cycle);
                    p.Add("@usercode", usercode);
                    p.Add("@CreateDate", DateTime.Now.ToString());
                    int num = DapperHelper.SQL(strSql, p);
                    if (num > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "修改操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "修改操作失败!";
                        mes.data = null;
                    }
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 设备点检项目删除
        /// </summary>
        /// <param name="checkitemcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceCheckItem(string checkitemcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                list.Clear();
                // An item referenced by any check-standard detail row blocks its own delete;
                // TEqpchk_Deta.code holds the item code, and details have no is_delete test here.
                strSql = @"select *  from TEqpchk_Deta
                        where  code=@checkitemcode";
                p.Add("@checkitemcode", checkitemcode);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前点检项目已关联标准,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // The check item is then physically deleted by code, not flagged.
                strSql = @"delete TEqpchk_Item  where code=@checkitemcode";
                list.Add(new { SQL = strSql, DATE = new { checkitemcode = checkitemcode } });
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
        #region 设备保养项目
        /// <summary>
        /// 设备保养项目查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceMaiItemSearch(string maiitemcode, string maiitemname, string maidescr, string isqrcode, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // Maintenance-item filters mirror the check items, without the cycle filter.
                if (maiitemcode != "" && maiitemcode != null)
                {
                    strCondient += "and A.code like '%'+@maiitemcode+'%' ";
                    p.Add("@maiitemcode", maiitemcode);
                }
                if (maiitemname != "" && maiitemname != null)
                {
                    strCondient += "and A.name like '%'+@maiitemname+'%' ";
                    p.Add("@maiitemname", maiitemname);
                }
                if (maidescr != "" && maidescr != null)
                {
                    strCondient += "and A.description like '%'+@maidescr+'%' ";
                    p.Add("@maidescr", maidescr);
                }
                // isqrcode again filters isscan by exact value.
                if (isqrcode != "" && isqrcode != null)
                {
                    strCondient += "and A.isscan=@isqrcode ";
                    p.Add("@isqrcode", isqrcode);
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // Same shape as the check-item search over TEqpmai_Item, without a cycle column.
                string strSql = @"select A.id,A.code,A.name,A.description,A.isscan,U.username as lm_user,A.lm_date 
                            from TEqpmai_Item A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + strCondient;

                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 设备保养项目编辑
        /// </summary>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceMaiItem(string maiitemid, string maiitemcode, string maiitemname, string maiitemdescr, string isqrcode, string usercode, string operType)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            try
            {
                if (operType == "Add")
                {
                    // Maintenance items have no cycle column; the rest of the insert mirrors the
                    // check items.
                    string strSql = @"insert into TEqpmai_Item(code,name,description,isscan,lm_user,lm_date) 
                              values(@maiitemcode,@maiitemname,@maiitemdescr,@isqrcode,@usercode,@CreateDate)";
                    p.Add("@maiitemcode", maiitemcode);
                    p.Add("@maiitemname", maiitemname);
                    p.Add("@maiitemdescr", maiitemdescr);
                    p.Add("@isqrcode", isqrcode);
                    p.Add("@usercode", usercode);
                    p.Add("@CreateDate", DateTime.Now.ToString());

                    int num = DapperHelper.SQL(strSql, p);
                    if (num > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "新增操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败!";
                        mes.data = null;
                    }
                }
                if (operType == "Update")
                {
                    // Update by id rewrites name, description, isscan and the editor stamp,
                    // leaving code unchanged.
                    string strSql = @"update TEqpmai_Item set name=@maiitemname,description=@maiitemdescr,isscan=@isqrcode,
                                lm_user=@usercode,lm_date=@CreateDate
                                where id=@maiitemid";
                    p.Add("@maiitemid", maiitemid);
                    p.Add("@maiitemname", maiitemname);
                    p.Add("@maiitemdescr", maiitemdescr);
                    p.Add("@isqrcode", isqrcode);
                    p.Add("@usercode", usercode);
                    p.Add("@CreateDate", DateTime.Now.ToString());
                    int num = DapperHelper.SQL(strSql, p);
                    if (num > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "修改操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "修改操作失败!";
                        mes.data = null;
                    }
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养项目删除
        /// </summary>
        /// <param name="maiitemcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceMaiItem(string maiitemcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                list.Clear();
                // A maintenance item used by any maintenance-standard detail row
                // (TEqpmai_Deta.code) cannot be deleted.
                strSql = @"select *  from TEqpmai_Deta
                        where  code=@maiitemcode";
                p.Add("@maiitemcode", maiitemcode);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前保养项目已关联标准,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // Physical delete of the maintenance item once no detail row refers to it.
                strSql = @"delete TEqpmai_Item  where code=@maiitemcode";
                list.Add(new { SQL = strSql, DATE = new { maiitemcode = maiitemcode } });
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
        #region 设备点检标准
        /// <summary>
        /// 设备点检标准查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckStandArdSearch(string checkstandcode, string checkstandname, string checkcontr, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // Check-standard search: code and name by substring, iscontr by exact value.
                if (checkstandcode != "" && checkstandcode != null)
                {
                    strCondient += "and A.code like '%'+@checkstandcode+'%' ";
                    p.Add("@checkstandcode", checkstandcode);
                }
                if (checkstandname != "" && checkstandname != null)
                {
                    strCondient += "and A.name like '%'+@checkstandname+'%' ";
                    p.Add("@checkstandname", checkstandname);
                }
                if (checkcontr != "" && checkcontr != null)
                {
                    // checkcontr is matched exactly against iscontr, so it must use the same
                    // stored values as the standard rows.
                    strCondient += "and A.iscontr=@checkcontr ";
                    p.Add("@checkcontr", checkcontr);
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // is_checkeqp is set to 'Y' or 'N' by SaveDeviceCheckStanedAssociationEqp, so the
                // list shows whether a standard has any device linked.
                string strSql = @"select A.id,A.code,A.name,A.description,A.iscontr,A.is_checkeqp,U.username as lm_user,A.lm_date 
                            from TEqpchk_Main A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + strCondient;

                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备点检项目下拉
        /// </summary>
        /// <returns></returns>
        public static ToMessage DeviceCheckItemSelect()
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            try
            {
                // Unpaged list of non-deleted check items with their descriptions, for picking
                // detail lines of a standard.
                strSql = "select code,name,description from TEqpchk_Item where is_delete<>'1' ";
                DataTable dt = DapperHelper.selecttable(strSql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备点检标准显示
        /// </summary>
        /// <param name="checkstand_code"></param>
        /// <returns></returns>
        public static ToMessage ViewDeviceCheckStanedSearch(string checkstand_code)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            try
            {
                // Header of one non-deleted standard, looked up by code.
                strSql = @"select code,name,description,iscontr
                        from TEqpchk_Main
                        where code=@checkstand_code and is_delete<>'1'";
                p.Add("@checkstand_code", checkstand_code);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                // RoutEdit carries the standard: its enable property holds iscontr, the same
                // mapping AddUpdateDeviceCheckStandArd uses when it writes json.enable back to
                // iscontr.
                RoutEdit item = new RoutEdit();
                if (dt.Rows.Count > 0)
                {
                    // DataTable column lookup by name ignores case when no two columns differ only
                    // by case, so "CODE" finds the code column.
                    item.code = dt.Rows[0]["CODE"].ToString();
                    item.name = dt.Rows[0]["NAME"].ToString();
                    item.description = dt.Rows[0]["DESCRIPTION"].ToString();
                    item.enable = dt.Rows[0]["ISCONTR"].ToString();
                }
                else
                {
                    // An unknown or soft-deleted standard stops here with code 300; the detail
                    // query never runs.
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "无点检标准信息!";
                    mes.data = null;
                    return mes;
                }

                // Detail lines in seq order. Code and name come from the item master via the left
                // join and are NULL if that item row is missing. chkdesc, isscan and cycle come
                // from the detail row itself.
                strSql = @"select B.code,B.name,A.chkdesc,A.isscan,A.cycle  from TEqpchk_Deta A
                        left join TEqpchk_Item  B on A.code=B.code
                        where  A.eqpchk_main_code=@checkstaned_code order by A.seq asc";
                p.Add("@checkstaned_code", item.code);
                DataTable dt1 = DapperHelper.selectdata(strSql, p);
                item.Data = dt1;
                mes.code = "200";
                mes.Message = "查询成功!";
                // data is the RoutEdit object: header fields plus the detail DataTable in Data.
                mes.data = item;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备点检标准编辑
        /// </summary>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceCheckStandArd(string opertype, RoutEdit json, string username)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            List<object> list = new List<object>();
            try
            {
                // opertype must be exactly "Add" or "Update"; anything else skips both branches
                // and returns the default ToMessage.
                if (opertype == "Add")
                {
                    // The header insert is added to the batch first, then one insert per detail
                    // row, all stamped with the caller's name.
                    strSql = @"insert into TEqpchk_Main(code,name,description,iscontr,lm_user,lm_date) values(@code,@name,@descr,@iscontr,@lm_user,@lm_date)";
                    list.Add(new
                    {
                        SQL = strSql,
                        DATE = new
                        {
                            code = json.code,
                            name = json.name,
                            descr = json.description,
                            iscontr = json.enable,
                            lm_user = username,
                            lm_date = DateTime.Now.ToString()
                        }
                    });
                    // json.Data must be a DataTable with columns CHECKITEM_SEQ, CHECKITEM_CODE,
                    // CHECKITEM_NAME, CYCLE, CHECKITEM_DESCR and ISSCAN. A missing column throws
                    // while the batch is being built, before anything reaches the database.
                    for (int i = 0; i < json.Data.Rows.Count; i++)
                    {
                        strSql = @"insert TEqpchk_Deta (seq,code,name,eqpchk_main_code,cycle,chkdesc,isscan,lm_user,lm_date) 
                                values(@checkitem_seq,@checkitem_code,@checkitem_name,@code,@cycle,@chkdesc,@isscan,@lm_user,@lm_date)";

                        // CHECKITEM_SEQ must be integer text: "3" becomes 3, while "" or "3a"
                        // throws a FormatException, caught as code 300 with nothing written. Each
                        // detail row stores the standard's code in eqpchk_main_code, the key used
                        // by View and Delete.
                        list.Add(new {
                            SQL = strSql,
                            DATE = new
                            {
                                checkitem_seq = Convert.ToInt32(json.Data.Rows[i]["CHECKITEM_SEQ"].ToString()),
                                checkitem_code = json.Data.Rows[i]["CHECKITEM_CODE"].ToString(),
                                checkitem_name = json.Data.Rows[i]["CHECKITEM_NAME"].ToString(),
                                code = json.code,
                                cycle = json.Data.Rows[i]["CYCLE"].ToString(),
                                chkdesc = json.Data.Rows[i]["CHECKITEM_DESCR"].ToString(),
                                isscan = json.Data.Rows[i]["ISSCAN"].ToString(),
                                lm_user = username,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                    // Header and detail inserts are submitted as one batch.
                    bool b = DapperHelper.DoTransaction(list);
                    if (b)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败!";
                        mes.data = null;
                    }
                }
                if (opertype == "Update")
                {
                    // Update replaces the details wholesale. All existing detail rows of the
                    // standard are deleted, then every row of json.Data is inserted again. The
                    // delete must stay ahead of the inserts in the list, or the new rows would be
                    // removed with the old ones.
                    strSql = "delete from TEqpchk_Deta where eqpchk_main_code=@checkstaned_code";
                    list.Add(new { SQL = strSql, DATE = new { checkstaned_code = json.code } });
                    // The header update changes name, description and iscontr only. Its lm_user
                    // and lm_date keep their earlier values, while every re-inserted detail row
                    // gets the current user and time.
                    strSql = "update  TEqpchk_Main set name=@checkstaned_name,description=@checkstaned_desc,iscontr=@iscontr where code=@checkstaned_code";
                    list.Add(new
                    {
                        SQL = strSql,
                        DATE = new
                        {
                            checkstaned_code = json.code,
                            checkstaned_name = json.name,
                            checkstaned_desc = json.description,
                            iscontr = json.enable
                        }
                    });
                    // An empty json.Data on update leaves the standard with no detail rows after
                    // the batch runs.
                    for (int i = 0; i < json.Data.Rows.Count; i++)
                    {
                        strSql = @"insert TEqpchk_Deta (seq,code,name,eqpchk_main_code,cycle,chkdesc,isscan,lm_user,lm_date) 
                                values(@checkitem_seq,@checkitem_code,@checkitem_name,@code,@cycle,@chkdesc,@isscan,@lm_user,@lm_date)";

                        list.Add(new
                        {
                            SQL = strSql,
                            DATE = new
                            {
                                checkitem_seq = Convert.ToInt32(json.Data.Rows[i]["CHECKITEM_SEQ"].ToString()),
                                checkitem_code = json.Data.Rows[i]["CHECKITEM_CODE"].ToString(),
                                checkitem_name = json.Data.Rows[i]["CHECKITEM_NAME"].ToString(),
                                code = json.code,
                                cycle = json.Data.Rows[i]["CYCLE"].ToString(),
                                chkdesc = json.Data.Rows[i]["CHECKITEM_DESCR"].ToString(),
                                isscan = json.Data.Rows[i]["ISSCAN"].ToString(),
                                lm_user = username,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                    bool b = DapperHelper.DoTransaction(list);
                    if (b)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败!";
                        mes.data = null;
                    }
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备点检标准删除
        /// </summary>
        /// <param name="checkstand_code"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceCheckStaned(string checkstand_code)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                // Any check record in TEqpchk_Proc_Main pointing to this standard blocks the
                // delete.
                strSql = @"select * from  TEqpchk_Proc_Main  where eqpchkmain_code=@checkstand_code";
                p.Add("@checkstand_code", checkstand_code);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前点检标准已生成点检记录,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // Header and details are both physically deleted in one batch. Device links in
                // TEqpchk_Eqp for this standard are not removed by this method.
                strSql = @"delete TEqpchk_Main  where code=@checkstand_code";
                list.Add(new { SQL = strSql, DATE = new { checkstand_code = checkstand_code } });
                strSql = @"delete TEqpchk_Deta  where eqpchk_main_code=@checkstand_code";
                list.Add(new { SQL = strSql, DATE = new { checkstand_code = checkstand_code } });
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "设备点检标准删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "设备点检标准删除失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备点检标准与设备关联
        /// </summary>
        /// <param name="checkstand_code"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckStanedAssociationEqp(string checkstand_code)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            // The result is a two-level tree: one StandEqp per workshop, each holding StandEqpCn
            // children for that workshop's devices.
            List<StandEqp> list = new List<StandEqp>();
            try
            {
                // Workshop level. Every non-deleted 'W' organisation appears once. flag is 'Y'
                // when at least one non-deleted device there has a non-deleted link to this
                // standard, else 'N'. distinct folds the one row per linked device that the left
                // join would produce.
                strSql = @"select distinct T.org_code as wksp_code,T.org_name as wksp_name,'E' as type,(case when B.eqp_code is null then 'N' else 'Y' end) flag 
                        from TOrganization T
                        left join(
                        select distinct A.eqp_code,B.wksp_code  from TEqpchk_Eqp A 
                        inner join TEqpInfo B on A.eqp_code=B.code 
                        where A.eqpchkmain_code=@checkstand_code and A.is_delete<>'1' and B.is_delete<>'1'
                        ) B on T.org_code=B.wksp_code where T.description='W' and T.is_delete<>'1'";
                p.Add("@checkstand_code", checkstand_code);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    StandEqp item = new StandEqp();
                    item.code = dt.Rows[i]["WKSP_CODE"].ToString();
                    item.name = dt.Rows[i]["WKSP_NAME"].ToString();
                    // type is the constant 'E' from the query, the same for every workshop and
                    // device node.
                    item.type = dt.Rows[i]["TYPE"].ToString();
                    item.flag = dt.Rows[i]["FLAG"].ToString();
                    item.children = new List<StandEqpCn>();

                    // Device level. AA lists each non-deleted device of the workshop with every
                    // standard it is linked to, or NULL; BB keeps its links to this standard only.
                    // flag means linked here, flage1 linked anywhere. Rows with flag 'N' and
                    // flage1 'Y' are dropped. Example, this standard S1: X linked to S1 shows flag
                    // 'Y'; Y linked only to S2 is hidden; Z with no link shows 'N'.
                    strSql = @"select *  from(
                            select AA.code,AA.name,'E' as type,(case when BB.eqpchkmain_code is null then 'N' else 'Y' end) flag,(case when AA.eqpchkmain_code  is null then 'N' else 'Y' end) flage1
                            from(
                            select A.code,A.name,B.eqpchkmain_code
                            from TEqpInfo A
                            left join TEqpchk_Eqp B on A.code=B.eqp_code
                            where A.wksp_code=@wkspcode and A.is_delete<>'1' 
                            ) as AA
                            left join (
                             select A.code,A.name,B.eqpchkmain_code
                             from TEqpInfo A
                             inner join TEqpchk_Eqp B on A.code=B.eqp_code
                             where A.wksp_code=@wkspcode and B.eqpchkmain_code=@checkstand_code and A.is_delete<>'1'
                            ) as BB on AA.code=BB.code
                            ) as CC where case when flag ='N' and flage1 ='Y' then 0 else 1 end=1";
                    // Both parameters are added on every pass through the loop. In Dapper's
                    // DynamicParameters a repeated name replaces the earlier value, so each pass
                    // queries the current workshop.
                    p.Add("@checkstand_code", checkstand_code);
                    p.Add("@wkspcode", dt.Rows[i]["WKSP_CODE"].ToString());
                    DataTable dt1 = DapperHelper.selectdata(strSql, p);
                    for (int j = 0; j < dt1.Rows.Count; j++)
                    {
                        StandEqpCn item1 = new StandEqpCn();
                        item1.code = dt1.Rows[j]["CODE"].ToString();
                        item1.name = dt1.Rows[j]["NAME"].ToString();
                        item1.type = dt1.Rows[j]["TYPE"].ToString();
                        // Only flag is copied into the child; flage1 is used solely by the query's
                        // filter.
                        item1.flag = dt1.Rows[j]["FLAG"].ToString();
                        item.children.Add(item1);
                    }
                    list.Add(item);
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                // With no workshops the list is empty and the call still returns code 200.
                mes.data = list;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备点检标准关联保存
        /// </summary>
        /// <param name="checkstand_code"></param>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveDeviceCheckStanedAssociationEqp(string checkstand_code, string username, List<ObjectData> json)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                // A null or empty selection clears every device link of this standard and sets
                // is_checkeqp to 'N'.
                if (json == null || !(json.Count > 0))
                {
                    strSql = "delete TEqpchk_Eqp where eqpchkmain_code=@checkstand_code";
                    list.Add(new { SQL = strSql, DATE = new { checkstand_code = checkstand_code } });
                    strSql = "update TEqpchk_Main set is_checkeqp='N' where code=@checkstand_code";
                    list.Add(new { SQL = strSql, DATE = new { checkstand_code = checkstand_code } });
                }
                else
                {
                    // Otherwise the links are replaced: all existing links are deleted, one row is
                    // inserted per selected code, then is_checkeqp is set to 'Y'. Devices linked
                    // before but missing from json end up unlinked.
                    strSql = "delete TEqpchk_Eqp where eqpchkmain_code=@checkstand_code";
                    list.Add(new { SQL = strSql, DATE = new { checkstand_code = checkstand_code } });
                    for (int i = 0; i < json.Count; i++)
                    {
                        strSql = "insert into TEqpchk_Eqp(eqpchkmain_code,eqp_code,lm_user,lm_date) values(@checkstand_code,@eqp_code,@lm_user,@lm_date)";
                        // Only the code of each ObjectData entry is read, and it is stored as
                        // eqp_code; each entry gives one row.
                        list.Add(new
                        {
                            SQL = strSql,
                            DATE = new
                            {
                                eqp_code = json[i].code,
                                checkstand_code = checkstand_code,
                                lm_user = username,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                    // The flag update comes last in the batch, after the inserts.
                    strSql = "update TEqpchk_Main set is_checkeqp='Y' where code=@checkstand_code";
                    list.Add(new { SQL = strSql, DATE = new { checkstand_code = checkstand_code } });
                }
                // Both branches end in the same DoTransaction call; the flag and the link rows are
                // written in the one batch.
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "操作成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
        #region 设备保养标准
        /// <summary>
        /// 设备保养标准查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairStandArdSearch(string repairstandcode, string repairstandname, string repairstanddescr, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // Maintenance-standard search: code, name and description are substring matches;
                // there is no exact-value filter.
                if (repairstandcode != "" && repairstandcode != null)
                {
                    strCondient += "and A.code like '%'+@repairstandcode+'%' ";
                    p.Add("@repairstandcode", repairstandcode);
                }
                if (repairstandname != "" && repairstandname != null)
                {
                    strCondient += "and A.name like '%'+@repairstandname+'%' ";
                    p.Add("@repairstandname", repairstandname);
                }
                if (repairstanddescr != "" && repairstanddescr != null)
                {
                    strCondient += "and A.description like '%'+@repairstanddescr+'%' ";
                    p.Add("@repairstanddescr", repairstanddescr);
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // is_repaireqp is the device-link flag that SaveDeviceRepairStanedAssociationEqp
                // sets; main_cycle is the standard-level maintenance cycle.
                string strSql = @"select A.id,A.code,A.name,A.description,A.is_repaireqp,A.main_cycle,U.username as lm_user,A.lm_date 
                            from TEqpmai_Main A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + strCondient;

                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养项目下拉
        /// </summary>
        /// <returns></returns>
        public static ToMessage DeviceRepairItemSelect()
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            try
            {
                // Unpaged non-deleted maintenance items for picking the detail lines of a
                // maintenance standard.
                strSql = "select code,name,description from TEqpmai_Item where is_delete<>'1' ";
                DataTable dt = DapperHelper.selecttable(strSql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养标准显示
        /// </summary>
        /// <param name="repairstand_code"></param>
        /// <returns></returns>
        public static ToMessage ViewDeviceRepairStanedSearch(string repairstand_code)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            try
            {
                // Header of one non-deleted maintenance standard, looked up by code; main_cycle is
                // read along with it.
                strSql = @"select code,name,description,main_cycle
                        from TEqpmai_Main
                        where code=@repairstand_code and is_delete<>'1'";
                p.Add("@repairstand_code", repairstand_code);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                EqpRepair item = new EqpRepair();
                if (dt.Rows.Count > 0)
                {
                    item.code = dt.Rows[0]["CODE"].ToString();
                    item.name = dt.Rows[0]["NAME"].ToString();
                    // The standard's cycle is carried in EqpRepair's repaircycle property, which
                    // AddUpdateDeviceRepairStandArd writes back to main_cycle.
                    item.repaircycle = dt.Rows[0]["MAIN_CYCLE"].ToString();
                    item.description = dt.Rows[0]["DESCRIPTION"].ToString();
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "无保养标准信息!";
                    mes.data = null;
                    return mes;
                }

                // Detail lines in seq order, linked to the header through eapmai_code. Code and
                // name come from the item master through the left join; chk_desc, isscan and cycle
                // come from the detail row.
                strSql = @"select B.code,B.name,A.chk_desc,A.isscan,A.cycle  from TEqpmai_Deta A
                        left join TEqpmai_Item  B on A.code=B.code
                        where  A.eapmai_code=@repairstand_code order by A.seq asc";
                // @repairstand_code is added again with the code read from the header. That
                // replaces the earlier value with the same code, because the header was found by
                // it.
                p.Add("@repairstand_code", item.code);
                DataTable dt1 = DapperHelper.selectdata(strSql, p);
                item.Data = dt1;
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = item;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养标准编辑
        /// </summary>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceRepairStandArd(string opertype, EqpRepair json, string username)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            List<object> list = new List<object>();
            try
            {
                if (opertype == "Add")
                {
                    // Add: the header is inserted with main_cycle taken from json.repaircycle,
                    // followed in the same batch by one insert per detail row.
                    strSql = @"insert into TEqpmai_Main(code,name,description,main_cycle,lm_user,lm_date) values(@code,@name,@descr,@main_cycle,@lm_user,@lm_date)";
                    list.Add(new
                    {
                        SQL = strSql,
                        DATE = new
                        {
                            code = json.code,
                            name = json.name,
                            descr = json.description,
                            main_cycle = json.repaircycle,
                            lm_user = username,
                            lm_date = DateTime.Now.ToString()
                        }
                    });
                    // json.Data must have columns REPAIRITEM_SEQ, REPAIRITEM_CODE,
                    // REPAIRITEM_NAME, REPAIRITEM_DESCR and ISSCAN. Unlike check standards, detail
                    // rows carry no cycle of their own.
                    for (int i = 0; i < json.Data.Rows.Count; i++)
                    {
                        strSql = @"insert TEqpmai_Deta (seq,code,name,eapmai_code,chk_desc,isscan,lm_user,lm_date) 
                                values(@repairitem_seq,@repairitem_code,@repairitem_name,@code,@repairdesc,@isscan,@lm_user,@lm_date)";

                        // REPAIRITEM_SEQ goes through Convert.ToInt32, so non-integer text throws
                        // while the batch is being built and nothing is written.
                        list.Add(new
                        {
                            SQL = strSql,
                            DATE = new
                            {
                                repairitem_seq = Convert.ToInt32(json.Data.Rows[i]["REPAIRITEM_SEQ"].ToString()),
                                repairitem_code = json.Data.Rows[i]["REPAIRITEM_CODE"].ToString(),
                                repairitem_name = json.Data.Rows[i]["REPAIRITEM_NAME"].ToString(),
                                code = json.code,
                                repairdesc = json.Data.Rows[i]["REPAIRITEM_DESCR"].ToString(),
                                isscan = json.Data.Rows[i]["ISSCAN"].ToString(),
                                lm_user = username,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                    bool b = DapperHelper.DoTransaction(list);
                    if (b)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败!";
                        mes.data = null;
                    }
                }
                if (opertype == "Update")
                {
                    // Update deletes all detail rows of the standard first, then re-inserts every
                    // row of json.Data. The order in the batch keeps the new rows from being
                    // deleted with the old ones.
                    strSql = "delete from TEqpmai_Deta where eapmai_code=@repairstaned_code";
                    list.Add(new { SQL = strSql, DATE = new { repairstaned_code = json.code } });
                    // The header update changes name, description and main_cycle; the header's
                    // editor stamp is left as it was.
                    strSql = "update  TEqpmai_Main set name=@repairstaned_name,description=@repairstaned_desc,main_cycle=@main_cycle where code=@repairstaned_code";
                    list.Add(new
                    {
                        SQL = strSql,
                        DATE = new
                        {
                            repairstaned_code = json.code,
                            repairstaned_name = json.name,
                            repairstaned_desc = json.description,
                            main_cycle = json.repaircycle
                        }
                    });
                    for (int i = 0; i < json.Data.Rows.Count; i++)
                    {
                        strSql = @"insert TEqpmai_Deta (seq,code,name,eapmai_code,chk_desc,isscan,lm_user,lm_date) 
                                values(@repairitem_seq,@repairitem_code,@repairitem_name,@code,@repairdesc,@isscan,@lm_user,@lm_date)";

                        list.Add(new
                        {
                            SQL = strSql,
                            DATE = new
                            {
                                repairitem_seq = Convert.ToInt32(json.Data.Rows[i]["REPAIRITEM_SEQ"].ToString()),
                                repairitem_code = json.Data.Rows[i]["REPAIRITEM_CODE"].ToString(),
                                repairitem_name = json.Data.Rows[i]["REPAIRITEM_NAME"].ToString(),
                                code = json.code,
                                repairdesc = json.Data.Rows[i]["REPAIRITEM_DESCR"].ToString(),
                                isscan = json.Data.Rows[i]["ISSCAN"].ToString(),
                                lm_user = username,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                    bool b = DapperHelper.DoTransaction(list);
                    if (b)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败!";
                        mes.data = null;
                    }
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养标准删除
        /// </summary>
        /// <param name="repairstand_code"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceRepairStaned(string repairstand_code)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            DynamicParameters p = new DynamicParameters();
            try
            {
                // Any maintenance record in TEqpmaint_Proc_Main that uses this standard blocks the
                // delete.
                strSql = @"select * from  TEqpmaint_Proc_Main  where eqpmaint_code=@repairstand_code";
                p.Add("@repairstand_code", repairstand_code);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前保养标准已生成保养记录,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // Header and details are physically deleted together; device links in TEqpmai_Eqp
                // for this standard stay in place.
                strSql = @"delete TEqpmai_Main  where code=@repairstand_code";
                list.Add(new { SQL = strSql, DATE = new { repairstand_code = repairstand_code } });
                strSql = @"delete TEqpmai_Deta  where eapmai_code=@repairstand_code";
                list.Add(new { SQL = strSql, DATE = new { repairstand_code = repairstand_code } });
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "设备保养标准删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "设备保养标准删除失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养标准与设备关联
        /// </summary>
        /// <param name="repairstand_code"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairStanedAssociationEqp(string repairstand_code)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            List<StandEqp> list = new List<StandEqp>();
            try
            {
                // Workshop level of the maintenance tree: flag 'Y' when a non-deleted device in
                // the workshop has a non-deleted link to this standard through eapmai_code.
                strSql = @"select distinct T.org_code as wksp_code,T.org_name as wksp_name,'E' as type,(case when B.eqp_code is null then 'N' else 'Y' end) flag 
                        from TOrganization T
                        left join(
                        select distinct A.eqp_code,B.wksp_code  from TEqpmai_Eqp A 
                        inner join TEqpInfo B on A.eqp_code=B.code 
                        where A.eapmai_code=@repairstand_code and A.is_delete<>'1' and B.is_delete<>'1'
                        ) B on T.org_code=B.wksp_code where T.description='W' and T.is_delete<>'1'";
                p.Add("@repairstand_code", repairstand_code);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    StandEqp item = new StandEqp();
                    item.code = dt.Rows[i]["WKSP_CODE"].ToString();
                    item.name = dt.Rows[i]["WKSP_NAME"].ToString();
                    item.type = dt.Rows[i]["TYPE"].ToString();
                    item.flag = dt.Rows[i]["FLAG"].ToString();
                    item.children = new List<StandEqpCn>();

                    // Device level, same rule as for check standards: devices linked only to other
                    // maintenance standards are hidden. Devices with no link show flag 'N', and
                    // devices linked to this one show 'Y'.
                    strSql = @"select *  from(
                            select AA.code,AA.name,'E' as type,(case when BB.eapmai_code is null then 'N' else 'Y' end) flag,(case when AA.eapmai_code  is null then 'N' else 'Y' end) flage1
                            from(
                            select A.code,A.name,B.eapmai_code
                            from TEqpInfo A
                            left join TEqpmai_Eqp B on A.code=B.eqp_code
                            where A.wksp_code=@wkspcode and A.is_delete<>'1' 
                            ) as AA
                            left join (
                             select A.code,A.name,B.eapmai_code
                             from TEqpInfo A
                             inner join TEqpmai_Eqp B on A.code=B.eqp_code
                             where A.wksp_code=@wkspcode and B.eapmai_code=@repairstand_code and A.is_delete<>'1'
                            ) as BB on AA.code=BB.code
                            ) as CC where case when flag ='N' and flage1 ='Y' then 0 else 1 end=1";
                    // Re-adding both names each pass replaces their values, so every pass reads
                    // the devices of the current workshop.
                    p.Add("@repairstand_code", repairstand_code);
                    p.Add("@wkspcode", dt.Rows[i]["WKSP_CODE"].ToString());
                    DataTable dt1 = DapperHelper.selectdata(strSql, p);
                    for (int j = 0; j < dt1.Rows.Count; j++)
                    {
                        StandEqpCn item1 = new StandEqpCn();
                        item1.code = dt1.Rows[j]["CODE"].ToString();
                        item1.name = dt1.Rows[j]["NAME"].ToString();
                        item1.type = dt1.Rows[j]["TYPE"].ToString();
                        // flag becomes the node's checked state; flage1 is only used inside the
                        // query.
                        item1.flag = dt1.Rows[j]["FLAG"].ToString();
                        item.children.Add(item1);
                    }
                    list.Add(item);
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = list;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养标准关联保存
        /// </summary>
        /// <param name="repairstand_code"></param>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveDeviceRepairStanedAssociationEqp(string repairstand_code, string username, List<ObjectData> json)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                // An empty or null selection removes every device link of this maintenance
                // standard and sets is_repaireqp to 'N'.
                if (json == null || !(json.Count > 0))
                {
                    strSql = "delete TEqpmai_Eqp where eapmai_code=@repairstand_code";
                    list.Add(new { SQL = strSql, DATE = new { repairstand_code = repairstand_code } });
                    strSql = "update TEqpmai_Main set is_repaireqp='N' where code=@repairstand_code";
                    list.Add(new { SQL = strSql, DATE = new { repairstand_code = repairstand_code } });
                }
                else
                {
                    // A non-empty selection replaces the link set: delete all, insert one row per
                    // entry code, then set is_repaireqp to 'Y'.
                    strSql = "delete TEqpmai_Eqp where eapmai_code=@repairstand_code";
                    list.Add(new { SQL = strSql, DATE = new { repairstand_code = repairstand_code } });
                    for (int i = 0; i < json.Count; i++)
                    {
                        strSql = "insert into TEqpmai_Eqp(eapmai_code,eqp_code,lm_user,lm_date) values(@repairstand_code,@eqp_code,@lm_user,@lm_date)";
                        list.Add(new
                        {
                            SQL = strSql,
                            DATE = new
                            {
                                eqp_code = json[i].code,
                                repairstand_code = repairstand_code,
                                lm_user = username,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                    // The flag is written in the same batch as the link rows, after them.
                    strSql = "update TEqpmai_Main set is_repaireqp='Y' where code=@repairstand_code";
                    list.Add(new { SQL = strSql, DATE = new { repairstand_code = repairstand_code } });
                }
                bool b = DapperHelper.DoTransaction(list);
                if (b)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "操作成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
        #region 设备点检单
        /// <summary>
        /// 设备点检单查询
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="stanedname"></param>
        /// <param name="checkuser"></param>
        /// <param name="checkopendate"></param>
        /// <param name="checkclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckTakeSearch(string wkshopcode, string eqpcode, string eqpname, string stanedname, string checkuser, string checkopendate, string checkclosedate, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // The workshop filter tests the organisation joined through the device's
                // wksp_code, not a column of the check record.
                if (wkshopcode != "" && wkshopcode != null)
                {
                    strCondient += "and T.org_code=@wkshopcode ";
                    p.Add("@wkshopcode", wkshopcode);
                }
                if (eqpcode != "" && eqpcode != null)
                {
                    strCondient += "and A.eqp_code like '%'+@eqpcode+'%' ";
                    p.Add("@eqpcode", eqpcode);
                }
                if (eqpname != "" && eqpname != null)
                {
                    strCondient += "and E.name like '%'+@eqpname+'%' ";
                    p.Add("@eqpname", eqpname);
                }
                if (stanedname != "" && stanedname != null)
                {
                    strCondient += "and M.name like '%'+@stanedname+'%' ";
                    p.Add("@stanedname", stanedname);
                }
                if (checkuser != "" && checkuser != null)
                {
                    strCondient += "and A.chk_user like '%'+@checkuser+'%' ";
                    p.Add("@checkuser", checkuser);
                }
                // Only checkopendate decides whether a date range applies. Both ends are widened
                // to whole days: day D to day E becomes "D 00:00:00" through "E 23:59:59", and
                // BETWEEN includes both ends.
                if (checkopendate != "" && checkopendate != null)
                {
                    strCondient += "and A.chk_date between @checkopendate and @checkclosedate ";
                    p.Add("@checkopendate", checkopendate + " 00:00:00");
                    p.Add("@checkclosedate", checkclosedate + " 23:59:59");
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // The where clause tests T.description, a column of a left-joined table. Records
                // whose device or workshop row is missing get NULL there and are excluded, so this
                // join acts as an inner join. Check records have no is_delete test.
                string strSql = @"select A.djwo,T.org_code,T.org_name,A.eqp_code,E.name as eqp_name,M.code as stanedcode,M.name as stanedname,
                            A.chk_user,A.chk_result,A.chk_date
                            from TEqpchk_Proc_Main A
                            left join TEqpInfo E on A.eqp_code=E.code
                            left join TEqpchk_Main M on A.eqpchkmain_code=M.code
                            left join TOrganization T on E.wksp_code=T.org_code
                            where T.description='W' " + strCondient;

                // The export below uses the same filters without paging; this search returns one
                // page plus the total count.
                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备点检单详细查询
        /// </summary>
        /// <param name="djwo"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckSubTakeSearch( string djwo)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            try
            {
                // Detail lines of one check record, with code and name from the item master
                // matched on eqpchkdeta_code. No ORDER BY is given, so the row order is up to SQL
                // Server.
                strSql = @"select A.seq,T.code as itemcode,T.name as itemname,A.result,A.chk_value,A.remark
                        from TEqpchk_Proc_Deta A
                        left join TEqpchk_Item T on A.eqpchkdeta_code=T.code
                        where A.djwo=@djwo";
                p.Add("@djwo", djwo);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备点检单部分打印数据
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="stanedname"></param>
        /// <param name="checkuser"></param>
        /// <param name="checkopendate"></param>
        /// <param name="checkclosedate"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckTakeOutExcel(string wkshopcode, string eqpcode, string eqpname, string stanedname, string checkuser, string checkopendate, string checkclosedate)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // The export reuses the search filters clause for clause, so a sheet holds exactly
                // the records the search would list across all pages.
                if (wkshopcode != "" && wkshopcode != null)
                {
                    strCondient += "and T.org_code=@wkshopcode ";
                    p.Add("@wkshopcode", wkshopcode);
                }
                if (eqpcode != "" && eqpcode != null)
                {
                    strCondient += "and A.eqp_code like '%'+@eqpcode+'%' ";
                    p.Add("@eqpcode", eqpcode);
                }
                if (eqpname != "" && eqpname != null)
                {
                    strCondient += "and E.name like '%'+@eqpname+'%' ";
                    p.Add("@eqpname", eqpname);
                }
                if (stanedname != "" && stanedname != null)
                {
                    strCondient += "and M.name like '%'+@stanedname+'%' ";
                    p.Add("@stanedname", stanedname);
                }
                if (checkuser != "" && checkuser != null)
                {
                    strCondient += "and A.chk_user like '%'+@checkuser+'%' ";
                    p.Add("@checkuser", checkuser);
                }
                if (checkopendate != "" && checkopendate != null)
                {
                    strCondient += "and A.chk_date between @checkopendate and @checkclosedate ";
                    p.Add("@checkopendate", checkopendate + " 00:00:00");
                    p.Add("@checkclosedate", checkclosedate + " 23:59:59");
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // One output row per detail line; the left join to TEqpchk_Proc_Deta still yields
                // one row for a record with no details. A ROW_NUMBER of 1 shows a header value on
                // the first row of its partition and blanks the rest, giving a merged-cell look.
                // The Chinese aliases become the sheet's column headers.
                string strSql = @"select 
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.djwo ORDER BY B.eqpchkdeta_code) = 1 THEN A.djwo
                            ELSE ''END AS '点检单号',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.djwo ORDER BY B.eqpchkdeta_code) = 1 THEN T.org_name
                            ELSE ''END AS '生产车间',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.eqp_code ORDER BY B.eqpchkdeta_code) = 1 THEN A.eqp_code
                            ELSE ''END AS '设备编号',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.eqp_code ORDER BY B.eqpchkdeta_code) = 1 THEN E.name
                            ELSE ''END AS '设备名称',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.eqpchkmain_code ORDER BY B.eqpchkdeta_code) = 1 THEN A.eqpchkmain_code
                            ELSE ''END AS '点检标准编码',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.eqpchkmain_code ORDER BY B.eqpchkdeta_code) = 1 THEN M.name
                            ELSE ''END AS '点检标准名称',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.djwo ORDER BY B.eqpchkdeta_code) = 1 THEN A.chk_user
                            ELSE ''END AS '检验人员',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.djwo ORDER BY B.eqpchkdeta_code) = 1 THEN A.chk_result
                            ELSE ''END AS '检验结果',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.chk_date ORDER BY B.eqpchkdeta_code) = 1 THEN A.chk_date
                            END AS '检验时间',
                            B.seq as '点检部位序号',H.code '点检部位编码',H.name '点检部位名称',B.result '点检结果',B.chk_value '数值',B.remark '备注'
                            from TEqpchk_Proc_Main A
                            left join TEqpchk_Proc_Deta B on A.djwo=B.djwo
                            left join TEqpInfo E on A.eqp_code=E.code
                            left join TEqpchk_Main M on A.eqpchkmain_code=M.code
                            left join TOrganization T on E.wksp_code=T.org_code
                            left join TEqpchk_Item H on B.eqpchkdeta_code=H.code
                            where T.description='W' " + strCondient;
                // Partitions differ by column. Record number, workshop, user and result restart
                // per djwo, device columns per eqp_code, standard columns per eqpchkmain_code, all
                // across the whole result. Example: two records of one device, three lines each,
                // show djwo twice but the device code once in six rows. The time column has no
                // ELSE, so repeats are NULL, not ''.
                DataTable ds = DapperHelper.selectdata(strSql, p);
                // The table is named "Table" before DownLoad.DataTableToExcel turns it into a
                // file; the path string that call returns is sent back in data.
                ds.TableName = "Table";
                string path = DownLoad.DataTableToExcel(ds, "工序检验记录");
                mes.code = "200";
                mes.Message = "查询成功!";
                // totalCount is never passed to a paging call here, so count is always 0 for
                // exports.
                mes.count = totalCount;
                mes.data = path;

            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
        #region 设备保养单
        /// <summary>
        /// 设备保养单查询
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="stanedname"></param>
        /// <param name="repairuser"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="repairresult"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairTakeSearch(string wkshopcode, string eqpcode, string eqpname, string stanedname, string repairuser, string repairopendate, string repairclosedate, string repairresult, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // Maintenance-record filters mirror the check-record search, with maint_user and
                // maint_date in place of the check columns and one extra exact filter on the
                // result.
                if (wkshopcode != "" && wkshopcode != null)
                {
                    strCondient += "and T.org_code=@wkshopcode ";
                    p.Add("@wkshopcode", wkshopcode);
                }
                if (eqpcode != "" && eqpcode != null)
                {
                    strCondient += "and A.eqp_code like '%'+@eqpcode+'%' ";
                    p.Add("@eqpcode", eqpcode);
                }
                if (eqpname != "" && eqpname != null)
                {
                    strCondient += "and E.name like '%'+@eqpname+'%' ";
                    p.Add("@eqpname", eqpname);
                }
                if (stanedname != "" && stanedname != null)
                {
                    strCondient += "and M.name like '%'+@stanedname+'%' ";
                    p.Add("@stanedname", stanedname);
                }
                if (repairuser != "" && repairuser != null)
                {
                    strCondient += "and A.maint_user like '%'+@repairuser+'%' ";
                    p.Add("@repairuser", repairuser);
                }
                if (repairopendate != "" && repairopendate != null)
                {
                    strCondient += "and A.maint_date between @repairopendate and @repairclosedate ";
                    p.Add("@repairopendate", repairopendate + " 00:00:00");
                    p.Add("@repairclosedate", repairclosedate + " 23:59:59");
                }
                // repairresult must equal maint_result exactly; there is no substring matching for
                // the result.
                if (repairresult != "" && repairresult != null)
                {
                    strCondient += "and A.maint_result=@repairresult ";
                    p.Add("@repairresult", repairresult);
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // The same left-join-plus-where pattern applies: records without a 'W' workshop
                // behind their device are left out. maint_cyc is the record's own cycle value.
                string strSql = @"select A.bywo,T.org_code,T.org_name,A.eqp_code,E.name as eqp_name,M.code as stanedcode,M.name as stanedname,A.maint_cyc,
                            A.maint_user,A.maint_result,A.maint_date
                            from TEqpmaint_Proc_Main A
                            left join TEqpInfo E on A.eqp_code=E.code
                            left join TEqpmai_Main M on A.eqpmaint_code=M.code
                            left join TOrganization T on E.wksp_code=T.org_code
                            where T.description='W' " + strCondient;

                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养单详细查询
        /// </summary>
        /// <param name="bywo"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairSubTakeSearch(string bywo)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            try
            {
                // Detail lines of one maintenance record, matched to TEqpmai_Item on
                // eqpmaideta_code, with no ordering in the SQL.
                strSql = @"select A.seq,T.code as itemcode,T.name as itemname,A.result,A.maint_value,A.remark
                        from TEqpmaint_Proc_Deta A
                        left join TEqpmai_Item T on A.eqpmaideta_code=T.code
                        where A.bywo=@bywo";
                p.Add("@bywo", bywo);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备保养单部分打印数据
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="stanedname"></param>
        /// <param name="repairuser"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="repairresult"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairTakeOutExcel(string wkshopcode, string eqpcode, string eqpname, string stanedname, string repairuser, string repairopendate, string repairclosedate, string repairresult)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // Same filters as DeviceRepairTakeSearch, applied to the unpaged export.
                if (wkshopcode != "" && wkshopcode != null)
                {
                    strCondient += "and T.org_code=@wkshopcode ";
                    p.Add("@wkshopcode", wkshopcode);
                }
                if (eqpcode != "" && eqpcode != null)
                {
                    strCondient += "and A.eqp_code like '%'+@eqpcode+'%' ";
                    p.Add("@eqpcode", eqpcode);
                }
                if (eqpname != "" && eqpname != null)
                {
                    strCondient += "and E.name like '%'+@eqpname+'%' ";
                    p.Add("@eqpname", eqpname);
                }
                if (stanedname != "" && stanedname != null)
                {
                    strCondient += "and M.name like '%'+@stanedname+'%' ";
                    p.Add("@stanedname", stanedname);
                }
                if (repairuser != "" && repairuser != null)
                {
                    strCondient += "and A.maint_user like '%'+@repairuser+'%' ";
                    p.Add("@repairuser", repairuser);
                }
                if (repairopendate != "" && repairopendate != null)
                {
                    strCondient += "and A.maint_date between @repairopendate and @repairclosedate ";
                    p.Add("@repairopendate", repairopendate + " 00:00:00");
                    p.Add("@repairclosedate", repairclosedate + " 23:59:59");
                }
                if (repairresult != "" && repairresult != null)
                {
                    strCondient += "and A.maint_result=@repairresult ";
                    p.Add("@repairresult", repairresult);
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // Same blanking scheme as the check export, plus a cycle column partitioned by the
                // maint_cyc value. Because that partition spans records, a cycle value shows only
                // on the first row that carries it in the whole sheet.
                string strSql = @"select 
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.bywo ORDER BY B.eqpmaideta_code) = 1 THEN A.bywo
                            ELSE ''END AS '保养单号',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.bywo ORDER BY B.eqpmaideta_code) = 1 THEN T.org_name
                            ELSE ''END AS '生产车间',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.eqp_code ORDER BY B.eqpmaideta_code) = 1 THEN A.eqp_code
                            ELSE ''END AS '设备编号',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.eqp_code ORDER BY B.eqpmaideta_code) = 1 THEN E.name
                            ELSE ''END AS '设备名称',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.eqpmaint_code ORDER BY B.eqpmaideta_code) = 1 THEN A.eqpmaint_code
                            ELSE ''END AS '保养标准编码',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.eqpmaint_code ORDER BY B.eqpmaideta_code) = 1 THEN M.name
                            ELSE ''END AS '保养标准名称',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.maint_cyc ORDER BY B.eqpmaideta_code) = 1 THEN A.maint_cyc
                            ELSE ''END AS '保养周期',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.bywo ORDER BY B.eqpmaideta_code) = 1 THEN A.maint_user
                            ELSE ''END AS '保养人员',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.bywo ORDER BY B.eqpmaideta_code) = 1 THEN A.maint_result
                            ELSE ''END AS '保养结果',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.maint_date ORDER BY B.eqpmaideta_code) = 1 THEN A.maint_date
                            END AS '保养时间',
                            B.seq as '保养部位序号',H.code '保养部位编码',H.name '保养部位名称',B.result '保养结果',B.maint_value '数值',B.remark '备注'
                            from TEqpmaint_Proc_Main A
                            left join TEqpmaint_Proc_Deta B on A.bywo=B.bywo
                            left join TEqpInfo E on A.eqp_code=E.code
                            left join TEqpmai_Main M on A.eqpmaint_code=M.code
                            left join TOrganization T on E.wksp_code=T.org_code
                            left join TEqpmai_Item H on B.eqpmaideta_code=H.code
                            where T.description='W' " + strCondient;
                // selectdata returns every matching row at once; the file is produced from that
                // full table.
                DataTable ds = DapperHelper.selectdata(strSql, p);
                ds.TableName = "Table";
                string path = DownLoad.DataTableToExcel(ds, "工序检验记录");
                mes.code = "200";
                mes.Message = "查询成功!";
                // count is sent as 0 here, since no paging or counting runs for exports.
                mes.count = totalCount;
                mes.data = path;

            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
        #region 设备维修记录
        /// <summary>
        /// 设备维修记录查询
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="reportuser"></param>
        /// <param name="repairuser"></param>
        /// <param name="vrifcatuser"></param>
        /// <param name="reportopendate"></param>
        /// <param name="reportclosedate"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="vrifcatopendate"></param>
        /// <param name="vrifcatclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceUpdateSearch(string wkshopcode, string eqpcode, string eqpname, string reportuser, string repairuser, string vrifcatuser, string reportopendate, string reportclosedate, string repairopendate, string repairclosedate, string vrifcatopendate, string vrifcatclosedate, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // The repair search filters the workshop on the repair row's own wksp_code, unlike
                // the check and maintenance searches, which go through the device.
                if (wkshopcode != "" && wkshopcode != null)
                {
                    strCondient += "and A.wksp_code=@wkshopcode ";
                    p.Add("@wkshopcode", wkshopcode);
                }
                if (eqpcode != "" && eqpcode != null)
                {
                    strCondient += "and A.eqp_code like '%'+@eqpcode+'%' ";
                    p.Add("@eqpcode", eqpcode);
                }
                if (eqpname != "" && eqpname != null)
                {
                    strCondient += "and E.name like '%'+@eqpname+'%' ";
                    p.Add("@eqpname", eqpname);
                }
                // Reporter name and report time come from the repair request row, matched through
                // source_wo = docu_code.
                if (reportuser != "" && reportuser != null)
                {
                    strCondient += "and B.request_person like '%'+@reportuser+'%' ";
                    p.Add("@reportuser", reportuser);
                }
                if (repairuser != "" && repairuser != null)
                {
                    strCondient += "and A.repair_person like '%'+@repairuser+'%' ";
                    p.Add("@repairuser", repairuser);
                }
                if (vrifcatuser != "" && vrifcatuser != null)
                {
                    strCondient += "and A.verify_person like '%'+@vrifcatuser+'%' ";
                    p.Add("@vrifcatuser", vrifcatuser);
                }
                // Three independent date ranges (report, repair, verify). Each is gated by its own
                // start value, widened to whole days and joined with AND to the others.
                if (reportopendate != "" && reportopendate != null)
                {
                    strCondient += "and B.request_date between @reportopendate and @reportclosedate ";
                    p.Add("@reportopendate", reportopendate + " 00:00:00");
                    p.Add("@reportclosedate", reportclosedate + " 23:59:59");
                }
                if (repairopendate != "" && repairopendate != null)
                {
                    strCondient += "and A.repair_date between @repairopendate and @repairclosedate ";
                    p.Add("@repairopendate", repairopendate + " 00:00:00");
                    p.Add("@repairclosedate", repairclosedate + " 23:59:59");
                }
                if (vrifcatopendate != "" && vrifcatopendate != null)
                {
                    strCondient += "and A.verify_date between @vrifcatopendate and @vrifcatclosedate ";
                    p.Add("@vrifcatopendate", vrifcatopendate + " 00:00:00");
                    p.Add("@vrifcatclosedate", vrifcatclosedate + " 23:59:59");
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // cycleDate is hours from request to repair: whole minutes between the two times
                // divided by 60.0, cast to decimal(9,1), which rounds. Example: request 08:00,
                // repair 10:35 gives 155 minutes, 2.583 hours, shown as 2.6; NULL when no request
                // row matches. verify_result 'OK' and 'NG' get display labels; other values give
                // NULL.
                string strSql = @"select A.repair_code,A.wksp_code,T.org_name as wksp_name,A.eqp_code,E.name as eqp_name,B.request_person,B.request_date,
                            A.repair_person,A.repair_date,CAST(datediff(minute, B.request_date,A.repair_date)/60.0 AS decimal(9,1)) as cycleDate,
                            A.verify_person,A.verify_date,(case when A.verify_result='OK' then '通过' when  A.verify_result='NG' then '不通过' end)as verify_result 
                            from TEqp_Repair A
                            left join TEqp_RepairRequest B on A.source_wo=B.docu_code 
                            left join TEqpInfo E on A.eqp_code=E.code
                            left join TOrganization T on A.wksp_code=T.org_code
                            where T.description='W' " + strCondient;

                // Repair rows whose wksp_code has no 'W' organisation fail the where test on T and
                // are not counted.
                IEnumerable<dynamic> list = DapperHelper.GetPageList<dynamic>(strSql, p, prop, order, startNum, endNum, out totalCount).ToList();

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备维修记录订单详细查询
        /// </summary>
        /// <param name="repair_code"></param>
        /// <returns></returns>
        public static ToMessage DeviceUpdateSubSearch(string repair_code)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters p = new DynamicParameters();
            // The result is a dictionary with two entries: data1 for the repair request side and
            // data2 for the repair itself.
            Dictionary<object, object> d = new Dictionary<object, object>();
            try
            {
                // The request's source letter A to D is mapped to a display label. Another letter,
                // or no matching request row, gives NULL, which becomes an empty string through
                // DBNull's ToString.
                strSql = @"select B.docu_code,
                        (
                        case when B.source='A' then '设备点检'
                        when B.source='B' then '设备保养'
                        when B.source='C' then '安灯呼叫'
                        when B.source='D' then '手工创建' end
                        ) as source,B.failure_descript from TEqp_Repair A
                        left join TEqp_RepairRequest B on A.source_wo=B.docu_code
                        where A.repair_code=@repair_code";
                p.Add("@repair_code", repair_code);
                DataTable dt = DapperHelper.selectdata(strSql, p);
                DeviceReport report = new DeviceReport();
                // Rows[0] is read without a count check. An unknown repair_code gives an empty
                // table, the index throws, and the catch returns code 300 with that exception's
                // message.
                report.faultsource = dt.Rows[0]["source"].ToString();
                report.faultdescr = dt.Rows[0]["failure_descript"].ToString();
                // Request photos are images stored against the request's docu_code with wo_type
                // 'REPA'. The wo_type test in WHERE drops the left join's NULL rows, so a request
                // without images gives an empty table.
                strSql = @"select M.img1url from TEqp_Repair A
                        left join TEqp_RepairRequest B on A.source_wo=B.docu_code
                        left join TEqp_RepairImage M on B.docu_code=M.source_wo
                        where A.repair_code=@repair_code and M.wo_type='REPA'";
                // Re-adding @repair_code keeps one parameter of that name with the same value, so
                // each later query binds it unchanged.
                p.Add("@repair_code", repair_code);
                DataTable dt1 = DapperHelper.selectdata(strSql, p);
                report.faultimage = dt1;
                d.Add("data1", report);
                // The repair row is read again for its own failure description, shutdown flag,
                // content and replaced part; the join to the request adds no columns here.
                strSql = @"select A.failure_descript,A.is_shutdown,A.repair_content,A.repair_part from TEqp_Repair A
                        left join TEqp_RepairRequest B on A.source_wo=B.docu_code
                        where A.repair_code=@repair_code";
                p.Add("@repair_code", repair_code);
                DataTable dt2 = DapperHelper.selectdata(strSql, p);
                DeviceRepair repair = new DeviceRepair();
                repair.faultdescr = dt2.Rows[0]["failure_descript"].ToString();
                repair.isstoprepair = dt2.Rows[0]["is_shutdown"].ToString();
                repair.repaircontent = dt2.Rows[0]["repair_content"].ToString();
                repair.repairpart = dt2.Rows[0]["repair_part"].ToString();
                // Completion photos are keyed by the repair_code itself with wo_type 'COMP' and
                // carry two URL columns instead of one.
                strSql = @"select M.img1url,M.img2url from TEqp_Repair A
                        left join TEqp_RepairImage M on A.repair_code=M.source_wo
                        where A.repair_code=@repair_code and M.wo_type='COMP'";
                p.Add("@repair_code", repair_code);
                DataTable dt3 = DapperHelper.selectdata(strSql, p);
                repair.repairimage = dt3;
                // data2 holds the repair details and completion photos, next to the request
                // details already stored as data1.
                d.Add("data2", repair);
                mes.code = "200";
                mes.Message = "查询成功!";
                // data is the dictionary, so the response has a data1 object and a data2 object.
                mes.data = d;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 设备维修记录打印数据
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="reportuser"></param>
        /// <param name="repairuser"></param>
        /// <param name="vrifcatuser"></param>
        /// <param name="reportopendate"></param>
        /// <param name="reportclosedate"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="vrifcatopendate"></param>
        /// <param name="vrifcatclosedate"></param>
        /// <returns></returns>
        public static ToMessage DeviceUpdateOutExcel(string wkshopcode, string eqpcode, string eqpname, string reportuser, string repairuser, string vrifcatuser, string reportopendate, string reportclosedate, string repairopendate, string repairclosedate, string vrifcatopendate, string vrifcatclosedate)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters p = new DynamicParameters();
            string strCondient = "";
            try
            {
                // The repair export reuses every filter of DeviceUpdateSearch, including the three
                // gated date ranges.
                if (wkshopcode != "" && wkshopcode != null)
                {
                    strCondient += "and A.wksp_code=@wkshopcode ";
                    p.Add("@wkshopcode", wkshopcode);
                }
                if (eqpcode != "" && eqpcode != null)
                {
                    strCondient += "and A.eqp_code like '%'+@eqpcode+'%' ";
                    p.Add("@eqpcode", eqpcode);
                }
                if (eqpname != "" && eqpname != null)
                {
                    strCondient += "and E.name like '%'+@eqpname+'%' ";
                    p.Add("@eqpname", eqpname);
                }
                if (reportuser != "" && reportuser != null)
                {
                    strCondient += "and B.request_person like '%'+@reportuser+'%' ";
                    p.Add("@reportuser", reportuser);
                }
                if (repairuser != "" && repairuser != null)
                {
                    strCondient += "and A.repair_person like '%'+@repairuser+'%' ";
                    p.Add("@repairuser", repairuser);
                }
                if (vrifcatuser != "" && vrifcatuser != null)
                {
                    strCondient += "and A.verify_person like '%'+@vrifcatuser+'%' ";
                    p.Add("@vrifcatuser", vrifcatuser);
                }
                if (reportopendate != "" && reportopendate != null)
                {
                    strCondient += "and B.request_date between @reportopendate and @reportclosedate ";
                    p.Add("@reportopendate", reportopendate + " 00:00:00");
                    p.Add("@reportclosedate", reportclosedate + " 23:59:59");
                }
                if (repairopendate != "" && repairopendate != null)
                {
                    strCondient += "and A.repair_date between @repairopendate and @repairclosedate ";
                    p.Add("@repairopendate", repairopendate + " 00:00:00");
                    p.Add("@repairclosedate", repairclosedate + " 23:59:59");
                }
                if (vrifcatopendate != "" && vrifcatopendate != null)
                {
                    strCondient += "and A.verify_date between @vrifcatopendate and @vrifcatclosedate ";
                    p.Add("@vrifcatopendate", vrifcatopendate + " 00:00:00");
                    p.Add("@vrifcatclosedate", vrifcatclosedate + " 23:59:59");
                }
                if (strCondient == "")
                {
                    strCondient = "and 1=1 ";
                }
                int totalCount = 0;
                // Flat export with one row per repair and no blanking. The Chinese aliases become
                // the sheet headers, and the hours column uses the same minutes divided by 60.0
                // rounding as cycleDate in the search.
                string strSql = @"select 
                            A.repair_code as '维修单号',
                            T.org_name as '所属车间',
                            A.eqp_code as '设备编码',
                            E.name as '设备名称',
                            B.request_person as '报修人员',
                            B.request_date as '报修时间',
                            A.repair_person as '维修人员',
                            A.repair_date as '维修时间', 
                            cast((DATEDIFF(minute,B.request_date,A.repair_date))/60.0 as decimal(9,1)) as '维修时长(小时)',
                            A.verify_person as '验证人员',
                            A.verify_date as '验证时间',
                            (case when A.verify_result='OK' then '通过' when  A.verify_result='NG' then '不通过' end)as '验证结果' 
                            from TEqp_Repair A
                            left join TEqp_RepairRequest B on A.source_wo=B.docu_code 
                            left join TEqpInfo E on A.eqp_code=E.code
                            left join TOrganization T on A.wksp_code=T.org_code
                            where T.description='W'" + strCondient;
                // All matching repairs are loaded in one table before the file is written; there
                // is no row window.
                DataTable ds = DapperHelper.selectdata(strSql, p);
                ds.TableName = "Table";
                string path = DownLoad.DataTableToExcel(ds, "设备维修记录");
                mes.code = "200";
                mes.Message = "查询成功!";
                // count stays 0 because no total is computed for the export; data holds the file
                // path.
                mes.count = totalCount;
                mes.data = path;

            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        #endregion
    }
}
