/*
 * Static data-access methods for master data: stock types, material types and units, material
 * records with their route links, bill-of-material headers and lines, routes and their ordered
 * steps, steps with linked equipment, outside customers and defects, and per-part rate rows. Each
 * public method takes raw request values and returns a Tools.ToMessage whose code is "200" on
 * success or "300" on refusal or error. Searches build a WHERE fragment from the non-empty filters
 * with matching Dapper parameters, then pass it to DapperHelper.GetPageList for paging and
 * sorting. Single-row writes use DapperHelper.SQL. Multi-statement writes queue anonymous objects
 * (SQL in strsql plus named values) and run them through DapperHelper.DoTransaction. Many adds and
 * deletes first query for duplicate or dependent rows and return early with "300".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using VueWebApi.Models;
using Dapper;

namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// All members are static, so callers use the class without creating instances; each public
    /// method builds and returns its own message object.
    /// </summary>
    public class ProductModelDAL
    {
        /// <summary>
        /// These public static fields are shared by every caller and thread. The methods below
        /// declare their own locals named dt, res and parameters, and those locals, not these
        /// fields, are the ones they read and write.
        /// </summary>
        public static DataTable dt;
        public static bool res;
        public static SqlParameter[] parameters;
        public static string strProcName = "";
        public static List<SqlParameter> listStr = new List<SqlParameter>();

        #region  基础信息--物料类型设置
        //选择--物料
        public static Tools.ToMessage StockTypeSelect()
        {
            // Returns code/name pairs from T_Dict for dict_type 'CHLX', unfiltered and unpaged. On
            // success mes.count is not assigned, so it keeps whatever default ToMessage gives it.
            Tools.ToMessage mes = new Tools.ToMessage();

            string strsql = "";
            DataTable dt = new DataTable();
            try
            {
                strsql = "select code,name from T_Dict where dict_type='CHLX' ";
                // selecttable is the helper for queries without parameters; the SQL here is a
                // fixed literal.
                dt = Tools.DapperHelper.selecttable(strsql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception ex)
            {
                // Any exception from the query or the helper becomes a "300" reply with the
                // exception text and null data; nothing is rethrown. Every public method below
                // ends with the same catch block.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //搜索
        public static Tools.ToMessage MaterialTypeSearch(string materialtypecode, string materialtypename, string stocktypecode, int startNum, int endNum, string prop, string order)
        {
            // Paged search over TMateriel_Type rows whose is_delete is not '1'. The stock type
            // name is left-joined from T_Dict ('CHLX' entries) and the editor name from TUser, so
            // a type with no matching dictionary or user row still appears, with nulls in those
            // columns.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            string wh = "";
            try
            {
                // A filter is added only when its argument is neither null nor "". The value is
                // bound as a parameter and the SQL adds '%' on both sides, so the code filter "01"
                // matches codes such as "A01" or "010".
                if (materialtypecode != ""&&materialtypecode!= null)
                {
                    wh = wh + "and A.code like '%'+@materialtypecode+'%' ";
                    parameters.Add("@materialtypecode", materialtypecode);
                }
                if (materialtypename != ""&&materialtypename!=null)
                {
                    wh = wh + "and A.name like '%'+@materialtypename+'%' ";
                    parameters.Add("@materialtypename", materialtypename);
                }
                if (stocktypecode != "" && stocktypecode != null)
                {
                    // Stock type is an exact match on dict_code, not a LIKE.
                    wh = wh + "and A.dict_code=@stocktypecode ";
                    parameters.Add("@stocktypecode", stocktypecode);
                }
                // Every clause starts with "and" because it is appended after "where
                // A.is_delete<>'1' ". With no filters, the always-true "and 1=1 " is appended
                // instead, so the appended fragment is never empty.
                if (wh == "")
                {
                    wh =  "and 1=1 ";
                }
                int count = 0;
                //总条数
                string strsql2 = @"select A.id,A.code,A.name,A.dict_code as stockcode,B.name as stockname,U.username as lm_user,A.lm_date  
                            from TMateriel_Type A
                            left join T_Dict B on A.dict_code=B.code and B.dict_type='CHLX'
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + wh;
                // GetPageList receives the base SQL, the bound filters, the sort column prop, the
                // direction order and the startNum/endNum window. The number it reports through
                // its out parameter goes to the client in mes.count alongside the page rows.
                var model = Tools.DapperHelper.GetPageList<object>(strsql2, parameters, prop, order, startNum, endNum, out count).ToList();
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = model;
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
        //新增、修改
        public static Tools.ToMessage AddUpdateMaterialType(string materialtypeid, string materialtypecode, string materialtypename,string stocktypecode, string username, string operType)
        {
            // operType chooses the branch. "Add" checks that the code is unused and then inserts.
            // "Update" rewrites the name, stock type and audit columns of the row with this id.
            // Any other value matches neither branch, and the message is returned without its
            // fields being set.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                if (operType == "Add")
                {
                    #region 判断编码是否重复
                    // The duplicate test counts every row with this code, including rows flagged
                    // is_delete='1', so Add refuses a code that exists in any state.
                    string strsql0 = @"select *  from TMateriel_Type where code=@materialtypecode";
                    parameters.Add("@materialtypecode", materialtypecode);
                    DataTable dt1 = Tools.DapperHelper.selectdata(strsql0, parameters);
                    if (dt1.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }
                    #endregion
                    #region 执行新增
                    string strsql = @"insert into TMateriel_Type(dict_code,code,name,lm_user,lm_date) 
                            values(@stocktypecode,@materialtypecode,@materialtypename,@username,@CreateDate)";
                    // The same DynamicParameters object already holds @materialtypecode from the
                    // check. Dapper's Add replaces an entry of the same name, so adding it again
                    // just sets the same value.
                    parameters.Add("@stocktypecode", stocktypecode);
                    parameters.Add("@materialtypecode", materialtypecode);
                    parameters.Add("@materialtypename", materialtypename);
                    parameters.Add("@username", username);
                    // lm_date is sent as DateTime.Now.ToString(), so its text follows the server's
                    // current culture settings; any conversion to the column type happens in the
                    // database.
                    parameters.Add("@CreateDate", DateTime.Now.ToString());
                    int nCont = Tools.DapperHelper.SQL(strsql,parameters);
                    // The helper's integer result is read as the number of rows affected: above
                    // zero reports success, zero reports "300".
                    if (nCont > 0)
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
                    #endregion
                }
                if (operType == "Update")
                {
                    // The code column is not in the SET list, so a type's code cannot change after
                    // creation. The row is found by id; an id that matches no row gives nCont 0
                    // and the failure reply.
                    string strsql = @"update TMateriel_Type set name=@materialtypename,dict_code=@stocktypecode,lm_user=@username,lm_date=@CreateDate where id=@materialtypeid";
                    parameters.Add("@materialtypeid",materialtypeid);
                    parameters.Add("@materialtypename", materialtypename);
                    parameters.Add("@stocktypecode", stocktypecode);
                    parameters.Add("@username", username);
                    parameters.Add("@CreateDate", DateTime.Now.ToString());
                    int nCont = Tools.DapperHelper.SQL(strsql,parameters);
                    if (nCont > 0)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //删除
        public static Tools.ToMessage DeleteMaterialType(string materialtypecode)
        {
            // Refuses to delete a type while a material not flagged deleted points at it through
            // TMateriel_Info.materieltype_code. Otherwise every TMateriel_Type row with that code
            // is physically deleted.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                #region 判断是否已关联物料
                // The inner join requires both the type row and the material to be not flagged
                // deleted. A type already flagged is_delete='1' therefore finds no rows here, and
                // deletion goes ahead.
                strsql = @"select B.partcode,B.partname from TMateriel_Type A
                        inner join TMateriel_Info B on A.code=B.materieltype_code and B.is_delete<>'1'
                        where A.is_delete<>'1' and A.code=@materialtypecode";
                parameters.Add("@materialtypecode", materialtypecode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt1.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "物料类型有关联物料,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                #endregion
                strsql = @"delete TMateriel_Type where code=@materialtypecode";
                // The anonymous object carries the statement in strsql and the value for
                // @materialtypecode under the matching property name. DoTransaction runs the
                // queued list, and its bool result picks the reply.
                list.Add(new { strsql, materialtypecode });
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        //搜索
        public static Tools.ToMessage UomSearch(int startNum, int endNum, string prop, string order)
        {
            // Paged list of every unit whose is_delete is not '1'. There are no filters, so the
            // DynamicParameters passed on stays empty.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                int count = 0;
                //总条数
                string strsql2 = @"select code,name,digdect,r_ule 
                            from TUom 
                            where  is_delete<>'1' ";
                var model = Tools.DapperHelper.GetPageList<object>(strsql2, parameters, prop, order, startNum, endNum, out count).ToList();
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = model;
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
        //批量新增
        public static Tools.ToMessage UomAdd(string username, List<Uom> json)
        {
            // Batch insert of units. Each code is checked against TUom before its insert is
            // queued, and the first duplicate returns "300" before anything is written, because
            // the inserts only run together after the loop. A null json throws, which the catch
            // reports as "300". An empty json sends an empty list to DoTransaction.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                for(int i=0;i<json.Count;i++)
                {
                    #region 判断编码是否重复
                    string strsql0 = @"select *  from TUom where code=@code";
                    // One parameters object is reused on every pass. Re-adding @code replaces the
                    // previous item's value, so each lookup sees only the current code.
                    parameters.Add("@code", json[i].code);
                    DataTable dt1 = Tools.DapperHelper.selectdata(strsql0, parameters);
                    // The lookup includes rows soft-deleted by UomDelete, so a code removed there
                    // cannot be added again through this method.
                    if (dt1.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }
                    #endregion
                    strsql = @"insert into TUom(code,name,digdect,r_ule,lm_user,lm_date) values(@code,@name,@digdect,@r_ule,@username,@CreateDate)";
                    // Property names match the @ placeholders. CreateDate is evaluated for each
                    // item, so items in one batch can carry slightly different timestamps.
                    list.Add(new { strsql, json[i].code, json[i].name, json[i].digdect, json[i].r_ule, username, CreateDate = DateTime.Now.ToString() });
                }
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //删除
        public static Tools.ToMessage UomDelete(string uomcode)
        {
            // Blocks deletion while any TMateriel_Info row uses the unit. If none does, the unit
            // is soft-deleted by setting is_delete='1', which hides it from UomSearch and
            // UomSelect. In the blocked branch only code and Message are set.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            int nCont = 0;
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // The material lookup does not filter on is_delete, so even materials flagged
                // deleted keep the unit in use.
                strsql = @"select * from  TMateriel_Info  where uom_code=@uomcode";
                // The name is given without '@'. Dapper strips a leading '@' when it stores
                // parameter names, so both forms refer to the same entry.
                parameters.Add("uomcode", uomcode);
                // Any value above zero returned by selectcount is treated as "in use" and blocks
                // the delete.
                nCont = Tools.DapperHelper.selectcount(strsql, parameters);
                if (nCont > 0)
                {
                    mes.code = "300";
                    mes.Message = "单位已关联物料,不能删除!";
                }
                else
                {
                    strsql = @"update TUom set is_delete='1'  where code=@uomcode";
                    // Adding the same name again replaces the earlier entry with the same value
                    // before the update runs.
                    parameters.Add("uomcode", uomcode);
                    nCont = Tools.DapperHelper.SQL(strsql, parameters);
                    if (nCont > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "删除操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "删除操作失败!";
                        mes.data = null;
                    }
                }
               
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

        //仓库类型选择
        public static Tools.ToMessage StockTypeSelectMaterialType(string stocktypecode)
        {
            // Lists code/name of material types that belong to the given stock type and are not
            // flagged deleted. The result is unpaged and meant for dependent pick lists.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                strsql = "select code,name from TMateriel_Type where dict_code=@stocktypecode and is_delete<>'1'";
                parameters.Add("@stocktypecode",stocktypecode);
                DataTable dt = Tools.DapperHelper.selectdata(strsql,parameters);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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
        //单位选择
        public static Tools.ToMessage UomSelect()
        {
            // Unpaged code/name list of units not flagged deleted, the same rows UomSearch pages
            // through.
            Tools.ToMessage mes = new Tools.ToMessage();

            string strsql = "";
            DataTable dt = new DataTable();
            try
            {
                strsql = "select code,name from TUom where is_delete<>'1' ";
                dt = Tools.DapperHelper.selecttable(strsql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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

        #region 基础信息 -- 物料档案信息
        //查询主表条件
        public static Tools.ToMessage InventoryFileSelect(string partcode, string partname, string partspec, string stocktypecode, string materialtypecode, string storehousecode, int startNum, int endNum, string prop, string order)
        {
            // Paged material search. It left-joins unit, material type, the 'CHLX' dictionary
            // entry, warehouse (T_Sec_Stck) and editor, so a material whose codes have no match
            // still appears, with null names.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            string wh = "";
            try
            {
                if (partcode != "" && partcode != null)
                {
                    wh = wh + "and A.partcode like '%'+@partcode+'%' ";
                    parameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    wh = wh + "and A.partname like '%'+@partname+'%' ";
                    parameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    wh = wh + "and A.partspec like '%'+@partspec+'%' ";
                    parameters.Add("@partspec", partspec);
                }
                // The stock-type and material-type filters compare the joined D.code and C.code.
                // Once either filter is set, materials whose code has no matching row in that
                // table drop out.
                if (stocktypecode != "" && stocktypecode != null)
                {
                    wh = wh + "and D.code=@stocktypecode ";
                    parameters.Add("@stocktypecode", stocktypecode);
                }
                if (materialtypecode != "" && materialtypecode != null)
                {
                    wh = wh + "and C.code=@materialtypecode ";
                    parameters.Add("@materialtypecode", materialtypecode);
                }
                if (storehousecode != "" && storehousecode != null)
                {
                    // The warehouse filter compares the material's own stck_code, so it works even
                    // when the warehouse row is missing.
                    wh = wh + "and A.stck_code=@storehousecode ";
                    parameters.Add("@storehousecode", storehousecode);
                }
                if (wh == "")
                {
                    wh = "and 1=1 ";
                }
                int count = 0;
                //总条数
                string strsql2 = @"select A.id,A.partcode,A.partname,A.partspec,A.uom_code,B.name as uom_name,D.code as stocktypecode,D.name as stocktypename,
                            C.code as materialtypecode,C.name as materialtypename,A.stck_code,T.name as stck_name,A.maxqty,A.minqty,U.username as lm_user,A.default_route,
                            A.lm_date,A.proute_id
                            from TMateriel_Info A
                            left join TUom B on A.uom_code=B.code
                            left join TMateriel_Type C on A.materieltype_code=C.code
                            left join T_Dict D on A.stocktype_code=D.code and D.dict_type='CHLX'
                            left join T_Sec_Stck T on A.stck_code=T.code 
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + wh;
                // Sorting and the row window are applied by GetPageList. prop must name a column
                // of this select list, such as partcode or lm_date.
                var model = Tools.DapperHelper.GetPageList<object>(strsql2, parameters, prop, order, startNum, endNum, out count).ToList();
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = model;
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
        //新增、修改
        public static Tools.ToMessage AddUpdateInventoryFile(string materialid, string materialcode, string materialname, string materialspec, string uomcode, string warehousecode, string stocktypecode, string materialtypecode, string minstockqty, string maxstockqty, string username, string operType)
        {
            // Add checks that partcode is unused and inserts one TMateriel_Info row. Update
            // rewrites the descriptive, classification, stock-limit and audit columns of the row
            // with this id. The quantities arrive as strings and are bound as strings, so any
            // conversion to the column types happens in the database. A value it cannot convert
            // fails the statement and surfaces as "300".
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                if(operType=="Add")
                {
                    #region 判断编码是否重复
                    // The duplicate test includes rows flagged deleted, so a part code can be used
                    // only once.
                    string strsql0 = @"select *  from TMateriel_Info where partcode=@materialcode";
                    parameters.Add("@materialcode", materialcode);
                    DataTable dt1 = Tools.DapperHelper.selectdata(strsql0, parameters);
                    if (dt1.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }
                    #endregion
                    #region 执行新增
                    string strsql = @"insert into TMateriel_Info(partcode,partname,partspec,uom_code,stocktype_code,materieltype_code,stck_code,maxqty,minqty,lm_user,lm_date) 
                            values(@materialcode,@materialname,@materialspec,@uomcode,@stocktypecode,@materialtypecode,@warehousecode,@maxstockqty,@minstockqty,@username,@CreateDate)";
                    // @materialcode is already present from the duplicate check; this Add replaces
                    // it with the same value.
                    parameters.Add("@materialcode", materialcode);
                    parameters.Add("@materialname", materialname);
                    parameters.Add("@materialspec", materialspec);
                    parameters.Add("@uomcode", uomcode);
                    parameters.Add("@warehousecode", warehousecode);
                    parameters.Add("@stocktypecode", stocktypecode);
                    parameters.Add("@materialtypecode", materialtypecode);
                    parameters.Add("@minstockqty", minstockqty);
                    parameters.Add("@maxstockqty", maxstockqty);
                    parameters.Add("@username", username);
                    parameters.Add("@CreateDate", DateTime.Now.ToString());
                    int nCont = Tools.DapperHelper.SQL(strsql,parameters);
                    // The route columns proute_id and default_route are not part of this insert;
                    // SaveInventoryFile sets them later.
                    if (nCont > 0)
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
                    #endregion
                }
                if(operType=="Update")
                {
                    // partcode is not updated, and proute_id and default_route are left as they
                    // are, so route links set through SaveInventoryFile survive an edit.
                    string strsql = @"update TMateriel_Info set partname=@materialname,partspec=@materialspec,uom_code=@uomcode,stocktype_code=@stocktypecode,materieltype_code=@materialtypecode,stck_code=@warehousecode,
                                maxqty=@maxstockqty,minqty=@minstockqty,lm_user=@username,lm_date=@CreateDate where id=@materialid";
                    parameters.Add("@materialid", materialid);
                    parameters.Add("@materialname", materialname);
                    parameters.Add("@materialspec", materialspec);
                    parameters.Add("@uomcode", uomcode);
                    parameters.Add("@warehousecode", warehousecode);
                    parameters.Add("@stocktypecode", stocktypecode);
                    parameters.Add("@materialtypecode", materialtypecode);
                    parameters.Add("@minstockqty", minstockqty);
                    parameters.Add("@maxstockqty", maxstockqty);
                    parameters.Add("@username", username);
                    parameters.Add("@CreateDate", DateTime.Now.ToString());
                    int nCont = Tools.DapperHelper.SQL(strsql,parameters);
                    if (nCont > 0)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //删除
        public static Tools.ToMessage DeleteInventoryFile(string materialcode)
        {
            // Runs four dependency checks in order: route links, rate rows, BOM headers that have
            // this part as parent, and BOM lines that use it as a child. It returns at the first
            // check that finds a row, and only when all four are clear does it hard-delete the
            // material by partcode.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                #region 产品关联工艺路线
                // The inner joins need the linked route to exist in TFlw_Rout, so a link whose
                // route row is gone does not block. No is_delete flag is checked in any of the
                // four lookups.
                strsql = @"select B.route_code,C.name as route_name  from TMateriel_Info A
                        inner join TMateriel_Route B on A.partcode=B.materiel_code 
                        inner join TFlw_Rout C on B.route_code=C.code 
                        where A.partcode=@materialcode";
                parameters.Add("@materialcode", materialcode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt1.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "物料已关联工艺路线,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                #endregion
                #region 产品关联节拍工价
                strsql = @"select *  from TPrteEqp_Stad
                        where materiel_code=@materialcode";
                // Each check re-adds @materialcode with the same value; the replacement keeps the
                // shared parameter set valid for every query.
                parameters.Add("@materialcode", materialcode);
                DataTable dt2 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt2.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "物料已关联节拍工价,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                #endregion
                #region 产品关联BOM清单【主料】
                strsql = @"select *  from TBom_Main
                        where materiel_code=@materialcode";
                parameters.Add("@materialcode", materialcode);
                DataTable dt3 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt3.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "物料已关联BOM清单【主料】,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                #endregion
                #region 产品关联BOM清单【子料】
                strsql = @"select *  from TBom_Deta
                        where smateriel_code=@materialcode";
                parameters.Add("@materialcode", materialcode);
                DataTable dt4 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt4.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "物料已关联BOM清单【子料】,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                #endregion
                // The delete matches on partcode rather than id, and it removes the row outright
                // instead of setting is_delete.
                strsql = @"delete TMateriel_Info  where partcode=@materialcode";
                list.Add(new { strsql, materialcode });
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //查看选择框工艺路线搜索
        public static Tools.ToMessage InventoryFileAssociationRoute(string partcode)
        {
            // For one part, returns every route with is_delete='0' and enable='Y'. Each route
            // carries flag 'Y' when the part is linked to it in TMateriel_Route and 'N' otherwise,
            // plus a DataTable of that route's steps in seq order. This costs one extra query per
            // route.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<MaterialRout> Mlist = new List<MaterialRout>();
            try
            {
                // The inner subquery reduces the part's links to distinct route codes, so a route
                // linked twice still produces one row, and the flag only tests whether a link
                // exists.
                strsql = @"select distinct A.code as routecode,A.name as routename,(case when B.route_code is null then 'N' else 'Y' end) flag  from TFlw_Rout A 
                        left join (
                          select distinct route_code  from TMateriel_Route where  materiel_code=@partcode and is_delete<>'1'
                        ) B
                        on A.code=B.route_code 
                        where  A.is_delete='0' and A.enable='Y'";
                parameters.Add("@partcode", partcode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    MaterialRout r =new MaterialRout();
                    // The upper-case keys resolve because DataTable column lookup falls back to
                    // case-insensitive matching when no exact-case column exists.
                    r.code = dt1.Rows[i]["ROUTECODE"].ToString();
                    r.name = dt1.Rows[i]["ROUTENAME"].ToString();
                    r.flag = dt1.Rows[i]["FLAG"].ToString();
                    strsql = @"select A.seq,B.stepcode,B.stepname,B.enable from TFlw_Rtdt A
                            inner join TStep B on A.step_code=B.stepcode
                            where A.rout_code=@route_code and B.is_delete<>'1' order by A.seq asc";
                    // @route_code is re-added on each pass and replaces the previous route's
                    // value. @partcode stays in the set; this step query does not use it.
                    parameters.Add("@route_code", r.code);
                    DataTable dt2 = Tools.DapperHelper.selectdata(strsql, parameters);
                    r.Data = dt2;
                    Mlist.Add(r);
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = Mlist;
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
        //产品关联工艺路线保存
        public static Tools.ToMessage SaveInventoryFile(string partcode,string defaultroute_code,string username, List<ObjectData> json)
        {
            // Replaces a part's route links in one batch: delete all its TMateriel_Route rows,
            // insert one row per selected route, then set proute_id='Y' and default_route on the
            // material. A null or empty json only deletes the links and resets proute_id to 'N'
            // with an empty default_route.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                if (json == null||json.Count<=0)
                {
                    strsql = @"delete TMateriel_Route where materiel_code=@partcode";
                    list.Add(new { strsql, partcode });
                    strsql = @"update TMateriel_Info set proute_id='N',default_route='' where partcode=@partcode";
                    list.Add(new { strsql, partcode });
                }
                else
                {
                    // The delete is queued before the inserts so that the saved set replaces the
                    // old one instead of adding to it. Duplicate codes in json are inserted as
                    // separate rows.
                    strsql = @"delete TMateriel_Route where materiel_code=@partcode";
                    list.Add(new {strsql, partcode });

                    for (int i=0;i<json.Count;i++)
                    {
                        strsql = @"insert into TMateriel_Route(materiel_code,route_code,lm_user,lm_date) values(@materiel_code,@route_code,@lm_user,@lm_date)";
                        // Only ObjectData.code is read, and it is stored as the route code. Every
                        // row gets the same editor and a fresh DateTime.Now string.
                        list.Add(new { strsql, materiel_code = partcode, route_code = json[i].code, lm_user = username, lm_date = DateTime.Now.ToString() });

                    }
                    // defaultroute_code is stored exactly as received; this method does not
                    // compare it with the route codes being inserted.
                    strsql = @"update TMateriel_Info set proute_id='Y',default_route=@defaultroute_code where partcode=@partcode";
                    list.Add(new { strsql, partcode, defaultroute_code });
                }
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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

        #region 基础信息 -- BOM清单
        //查询主表条件
        public static Tools.ToMessage BoIventorySelect(string parentpartcode, string parentpartname, string parentpartspec, string parttype, string status, string version, string createusername, string createopendate, string createclosedate, int startNum, int endNum, string prop, string order)
        {
            // Paged search over BOM headers, with left joins to the parent material, its unit, the
            // editor and a dictionary name. The part, name, spec, version and editor filters match
            // substrings; the stock type and status filters match exactly.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            string wh = "";
            try
            {
                if (parentpartcode != "" && parentpartcode != null)
                {
                    wh = wh + "and M.partcode like '%'+@parentpartcode+'%' ";
                    parameters.Add("@parentpartcode", parentpartcode);
                }
                if (parentpartname != "" && parentpartname != null)
                {
                    wh = wh + "and M.partname like '%'+@parentpartname+'%' ";
                    parameters.Add("@parentpartname", parentpartname);
                }
                if (parentpartspec != "" && parentpartspec != null)
                {
                    wh = wh + "and M.partspec like '%'+@parentpartspec+'%' ";
                    parameters.Add("@parentpartspec", parentpartspec);
                }
                // parttype is compared with the parent material's stocktype_code, so headers whose
                // material row is missing drop out once this filter is set.
                if (parttype != "" && parttype != null)
                {
                    wh = wh + "and M.stocktype_code=@parttype ";
                    parameters.Add("@parttype", parttype);
                }
                if (status != "" && status != null)
                {
                    wh = wh + "and A.status=@status ";
                    parameters.Add("@status", status);
                }
                if (version != "" && version != null)
                {
                    wh = wh + "and A.version like '%'+@version+'%' ";
                    parameters.Add("@version", version);
                }
                if (createusername != "" && createusername != null)
                {
                    wh = wh + "and U.username like '%'+@createusername+'%' ";
                    parameters.Add("@createusername", createusername);
                }
                // The date range applies only when createopendate is given. " 00:00:00" is
                // appended to the start date and " 23:59:59" to the end date, so both boundary
                // days are fully included. createclosedate is used as received.
                if (createopendate != "" && createopendate != null)
                {
                    wh = wh + "and A.lm_date between @createopendate and @createclosedate ";
                    parameters.Add("@createopendate", createopendate + " 00:00:00");
                    parameters.Add("@createclosedate", createclosedate + " 23:59:59");
                }
                if (wh == "")
                {
                    wh = "and 1=1 ";
                }
                int count = 0;
                //总条数
                string strsql2 = @"select A.id, M.partcode,M.partname,M.partspec,M.stocktype_code,D.name as stocktype_name,M.uom_code,T.name as uom_name,
                            A.quantity,A.status,A.startdate,A.version,U.username,A.lm_date  
                            from TBom_Main A
                            left join  TMateriel_Info M on A.materiel_code=M.partcode
                            left join  TUom T on M.uom_code=T.code
                            left join  TUser U on A.lm_user=U.usercode
                            left join  T_Dict D on M.stocktype_code=D.code 
                            where A.is_delete<>'1' " + wh;
                // Rows come from TBom_Main; the sort column must be one of the aliases in this
                // select list.
                var model = Tools.DapperHelper.GetPageList<object>(strsql2, parameters, prop, order, startNum, endNum, out count).ToList();
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = model;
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
        //获取当前物料清单版本
        public static Tools.ToMessage MaterielDetailedVsion(string parentpartcode)
        {
            // Computes the next version label for a parent part. For each existing version it
            // takes the text after the first 'V', casts it to int, takes the maximum and adds 1.
            // Example: "V1" and "V3" give substrings "1" and "3", the maximum is 3, and the reply
            // is "V4". A part with no BOM gives max null, isnull turns it into 0, and the reply is
            // "V1". A version whose tail is not an integer makes the cast fail, and the catch
            // returns "300".
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // charindex finds the first 'V'. len(version)-charindex gives the number of
                // characters after it, so the substring is everything following that 'V'.
                strsql = @"select isnull(max(cast(substring(version,charindex('V',version)+1,len(version)-charindex('V',version)) as int)),0)+1 as version    
                        from TBom_Main where materiel_code=@parentpartcode";
                parameters.Add("@parentpartcode", parentpartcode);
                DataTable dt = Tools.DapperHelper.selectdata(strsql,parameters);
                // An aggregate query without GROUP BY returns exactly one row, so the else branch
                // is reached only if the helper returns an empty table.
                if (dt.Rows.Count>0)
                {
                    mes.code = "200";
                    mes.Message = "获取版本号成功!";
                    mes.data = "V"+dt.Rows[0]["version"].ToString(); 
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "获取版本号失败!";
                    mes.data =null;
                }   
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
        //新增、修改
        public static Tools.ToMessage AddUpdateBoIventory(string bomid, string parentpartcode, string parentpartname, string parentpartspec, string status, string uomcode, string quantity, string startdate, string version,string username, string opertype,List<BomSub> objs)
        {
            // Add inserts a TBom_Main header and its TBom_Deta lines in one batch. Update changes
            // quantity, status and audit columns on the header, deletes every line of the BOM and
            // re-inserts the supplied ones. version and startdate are written only on Add. A null
            // objs throws and is reported as "300"; an empty objs leaves a header with no lines.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                if (opertype == "Add")
                {
                    #region 执行新增
                    // The new header's id is read before the insert as
                    // IDENT_CURRENT('TBom_Main')+1, with ISNULL giving 1 when IDENT_CURRENT
                    // returns null, and the lines use this value as m_id. Example: if the last
                    // identity issued was 41, the lines get m_id 42. This matches the header only
                    // when the identity step is 1 and no other insert into TBom_Main takes an
                    // identity value in between.
                    string strsql1 = @"select ISNULL(IDENT_CURRENT('TBom_Main')+1,1) as id";
                    DataTable dt1 = Tools.DapperHelper.selecttable(strsql1);
                    strsql = @"insert into TBom_Main(materiel_code,quantity,status,version,lm_user,lm_date,startdate) 
                            values(@materiel_code,@quantity,@status,@version,@username,@CreateDate,@startdate)";
                    // The header insert is queued first, so the batch writes it before its lines.
                    list.Add(new { strsql, materiel_code = parentpartcode, quantity, status, version, username, CreateDate = DateTime.Now.ToString(), startdate});
                    for(int i=0;i<objs.Count;i++)
                    {
                        strsql = @"insert into TBom_Deta(m_id,seq,smateriel_code,base_quantity,loss_quantity,total_quantity,pn_type) 
                            values(@m_id,@seq,@smateriel_code,@base_quantity,@loss_quantity,@total_quantity,@pn_type)";
                        // Each BomSub field goes through ToString() before being queued; a null
                        // reference field throws here, before DoTransaction runs, so nothing is
                        // written. seq is taken as supplied, not renumbered.
                        list.Add(new { strsql, m_id = dt1.Rows[0]["id"].ToString(), seq = objs[i].seq.ToString(), smateriel_code = objs[i].smaterirl_code.ToString(), base_quantity = objs[i].base_quantity.ToString(), loss_quantity = objs[i].loss_quantity.ToString(), total_quantity = objs[i].total_quantity.ToString(), pn_type = objs[i].pn_type.ToString()});

                    }
                    bool res = Tools.DapperHelper.DoTransaction(list);
                    if (res)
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
                    #endregion
                }
                if (opertype == "Update")
                {
                    // The header update matches both id and materiel_code, while the line delete
                    // and inserts below key on bomid alone. parentpartcode must therefore be the
                    // BOM's own parent part for the header change to apply.
                    strsql = @"update  TBom_Main set quantity=@quantity,status=@status,lm_user=@lm_user,lm_date=@lm_date where materiel_code=@materiel_code and id=@bomid";
                    list.Add(new { strsql, bomid, materiel_code = parentpartcode, quantity, status, lm_user=username, lm_date = DateTime.Now.ToString()});
                    // Lines are replaced wholesale: every row with this m_id is deleted, then objs
                    // is inserted in list order.
                    strsql = @"delete  TBom_Deta  where m_id=@bomid";
                    list.Add(new { strsql, bomid});
                    for (int i = 0; i < objs.Count; i++)
                    {
                        strsql = @"insert into TBom_Deta(m_id,seq,smateriel_code,base_quantity,loss_quantity,total_quantity,pn_type) 
                            values(@m_id,@seq,@smateriel_code,@base_quantity,@loss_quantity,@total_quantity,@pn_type)";
                        list.Add(new { strsql, m_id = bomid, seq = objs[i].seq.ToString(), smateriel_code = objs[i].smaterirl_code.ToString(), base_quantity = objs[i].base_quantity.ToString(), loss_quantity = objs[i].loss_quantity.ToString(), total_quantity = objs[i].total_quantity.ToString(), pn_type = objs[i].pn_type.ToString() });

                    }
                    bool res = Tools.DapperHelper.DoTransaction(list);
                    if (res)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //查看选择详细标签搜索
        public static Tools.ToMessage BoIventorySelectView(string bomid)
        {
            // Returns a BOM's lines with each child's name, spec and unit. It first refuses with
            // "300" when TK_Wrk_Man holds a row with this bom_id whose materiel_code is the BOM's
            // parent part. The refusal wording speaks of editing, so this check guards the edit
            // dialog that loads these lines.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // The subquery limits the match to the parent part of this BOM, so a work order
                // with the same bom_id but a different part does not block.
                strsql = @"select materiel_code from TK_Wrk_Man   where materiel_code in (select materiel_code from TBom_Main  where id=@bomid ) and bom_id=@bomid";
                parameters.Add("@bomid", bomid);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt1.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前物料清单已被工单关联使用,不允许修改!";
                    mes.data = null;
                    return mes;
                }
                // Left joins keep lines whose child material or unit row is missing, showing null
                // names. The lines are not ordered by seq.
                strsql = @"select A.seq,B.partcode,B.partname,B.partspec,B.uom_code,T.name as uom_name,
                         A.base_quantity,A.loss_quantity,A.total_quantity,A.pn_type   
                         from TBom_Deta A
                         left join TMateriel_Info B on A.smateriel_code=B.partcode
                         left join  TUom T on  B.uom_code=T.code
                         where A.m_id=@bomid";
                // Re-adding @bomid replaces the entry with the same value.
                parameters.Add("@bomid", bomid);
                DataTable dt = Tools.DapperHelper.selectdata(strsql, parameters);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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
        //删除
        public static Tools.ToMessage DeleteBoIventory(string bomid)
        {
            // Applies the same work-order check as BoIventorySelectView. When no work order uses
            // the BOM, it deletes the lines and then the header in one batch. The blocked branch
            // sets the refusal and falls through to the return instead of returning early.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                #region 判断是否已被工单使用
                strsql = @"select materiel_code from TK_Wrk_Man   where materiel_code in (select materiel_code from TBom_Main  where id=@bomid ) and bom_id=@bomid";
                parameters.Add("@bomid", bomid);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt1.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前物料清单已被工单关联使用,不允许删除!";
                    mes.data = null;
                }
                else
                {
                    // Lines are queued before the header, so the TBom_Deta rows that refer to the
                    // header through m_id are removed first.
                    strsql = @"delete TBom_Deta where m_id=@bomid";
                    list.Add(new { strsql, bomid });
                    strsql = @"delete TBom_Main where id=@bomid";
                    list.Add(new { strsql, bomid });
                    bool res = Tools.DapperHelper.DoTransaction(list);
                    if (res)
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
                #endregion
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

        #region 基础信息 -- 工艺路线
        //搜索条件
        public static Tools.ToMessage RouteSearch(string routecode, string routename, string description, string createuser, int startNum, int endNum, string prop, string order)
        {
            // Paged search over routes not flagged deleted. Code, name, description and editor
            // name all match substrings; the editor name comes from a left join to TUser.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            string wh = "";
            try
            {
                if (routecode != "" && routecode != null)
                {
                    wh = wh + "and A.code like '%'+@routecode+'%' ";
                    parameters.Add("@routecode", routecode);
                }
                if (routename != "" && routename != null)
                {
                    wh = wh + "and A.name like '%'+@routename+'%' ";
                    parameters.Add("@routename", routename);
                }
                if (description != "" && description != null)
                {
                    wh = wh + "and A.description like '%'+@description+'%' ";
                    parameters.Add("@description", description);
                }
                if (createuser != "" && createuser != null)
                {
                    // The editor filter compares the joined username, so routes whose lm_user has
                    // no TUser row drop out once it is set.
                    wh = wh + "and U.username like '%'+@createuser+'%' ";
                    parameters.Add("@createuser", createuser);
                }
                if (wh == "")
                {
                    wh = "and 1=1 ";
                }
                int count = 0;
                //总条数
                string strsql2 = @"select A.id,A.code,A.name,A.description,A.enable,U.username as lm_user,A.lm_date  from TFlw_Rout A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + wh;
                var model = Tools.DapperHelper.GetPageList<object>(strsql2, parameters, prop, order, startNum, endNum, out count).ToList();
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = model;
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
        //查看编辑获取主表、子表
        public static Tools.ToMessage ViewRoute(string routecode)
        {
            // Looks up non-deleted routes with this code and returns one RoutEdit per row, each
            // with its steps in seq order. AddUpdateRoute refuses duplicate codes on Add, so the
            // list normally holds at most one item; an unknown code returns an empty list with
            // "200".
            Tools.ToMessage mes = new Tools.ToMessage();

            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<RoutEdit> Mlist = new List<RoutEdit>();
            try
            {
                strsql = @"select code,name,description,enable 
                        from TFlw_Rout
                        where code=@routecode and is_delete<>'1'";
                parameters.Add("@routecode",routecode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                // Column keys are upper-case and resolve through DataTable's case-insensitive
                // fallback.
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    RoutEdit r = new RoutEdit();
                    r.code = dt1.Rows[i]["CODE"].ToString();
                    r.name = dt1.Rows[i]["NAME"].ToString();
                    r.enable = dt1.Rows[i]["ENABLE"].ToString();
                    r.description = dt1.Rows[i]["DESCRIPTION"].ToString();
                    strsql = @"select A.seq,B.stepcode,B.stepname,B.enable from TFlw_Rtdt A
                            inner join TStep B on A.step_code=B.stepcode
                            where A.rout_code=@route_code and B.is_delete<>'1' order by A.seq asc";
                    // @routecode and @route_code both stay in the set; the step query uses only
                    // @route_code.
                    parameters.Add("@route_code", r.code);
                    DataTable dt2 = Tools.DapperHelper.selectdata(strsql, parameters);
                    r.Data = dt2;
                    Mlist.Add(r);
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = Mlist;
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
        //新增、修改
        public static Tools.ToMessage AddUpdateRoute(string id, string opertype, string username, RoutEdit json)
        {
            // Add refuses a code already in TFlw_Rout, whether or not it is flagged deleted. It
            // then queues the header insert and one TFlw_Rtdt row per step. Update changes the
            // header by id, deletes the step rows by json.code and re-adds them. The header is
            // found by id but the steps by json.code, so both must identify the same route. The
            // route code itself is never updated.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<object> list = new List<object>();
            try
            {
                if (opertype == "Add")
                {
                    #region 判断编码是否重复
                    // json must not be null; a null json throws on json.code and is reported
                    // through the catch.
                    string strsql0 = @"select *  from TFlw_Rout where code=@code";
                    parameters.Add("@code", json.code);
                    DataTable dt1 = Tools.DapperHelper.selectdata(strsql0, parameters);
                    if (dt1.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }
                    #endregion
                    #region  新增工艺路线主表
                    // Properties projected from json keep their names (code, name, description,
                    // enable), matching the placeholders.
                    strsql = @"insert into TFlw_Rout(code,name,description,enable,lm_user,lm_date) values(@code,@name,@description,@enable,@lm_user,@lm_date)";
                    list.Add(new { strsql, json.code, json.name, json.description, json.enable, lm_user = username, lm_date = DateTime.Now.ToString() });
                    #endregion
                    #region 新增工艺路线子表
                    // AddRouteSteps appends to the same list, after the header insert, so one
                    // DoTransaction call runs the header and all steps.
                    AddRouteSteps(list, json, username);
                    #endregion
                    bool res = Tools.DapperHelper.DoTransaction(list);
                    if (res)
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
                if (opertype == "Update")
                {
                    #region  修改工艺路线主表
                    // The route code is not in the SET list; only name, description, enable and
                    // audit columns change.
                    strsql = @"update TFlw_Rout set name=@name,description=@description,enable=@enable,lm_user=@lm_user,lm_date=@lm_date where id=@id";
                    list.Add(new { strsql, id, json.name, json.description, json.enable, lm_user = username, lm_date = DateTime.Now.ToString() });
                    #endregion
                    #region 替换工艺路线子表
                    // The old steps are deleted before AddRouteSteps queues the new ones, so
                    // saving the same steps twice does not duplicate rows.
                    strsql = @"delete TFlw_Rtdt where rout_code=@rout_code";
                    list.Add(new { strsql, rout_code = json.code });
                    AddRouteSteps(list, json, username);
                    #endregion
                    bool res = Tools.DapperHelper.DoTransaction(list);
                    if (res)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //工艺路线子表：每道工序一行，首道、末道工序标记
        private static void AddRouteSteps(List<object> list, RoutEdit json, string username)
        {
            // Queues one TFlw_Rtdt insert per row of json.Data, marking the first and last steps.
            // SEQ "1" gets first_choke 'Y'; a row whose SEQ equals the row count gets last_choke
            // 'Y'. Example with SEQ 1, 2 and 3: row 1 is Y/N, row 2 is N/N, row 3 is N/Y. Because
            // the last-step test is in the else branch, a single-step route with SEQ 1 is marked
            // first only. json.Data must not be null.
            for (int i = 0; i < json.Data.Rows.Count; i++)
            {
                //新增数据
                string by = "N";
                string bn = "N";
                // The first-step test compares the SEQ text with "1", while the last-step test and
                // the stored seq use Convert.ToInt32. A SEQ of "01" is therefore stored as 1 but
                // not marked first. A non-numeric SEQ throws FormatException, which the caller's
                // catch reports as "300".
                if (json.Data.Rows[i]["SEQ"].ToString() == "1")
                {
                    by = "Y";
                }
                else if (Convert.ToInt32(json.Data.Rows[i]["SEQ"].ToString()) == json.Data.Rows.Count)
                {
                    bn = "Y";
                }

                string strsql = @"insert TFlw_Rtdt (rout_code,seq,step_code,first_choke,last_choke,lm_user,lm_date) values(@rout_code,@seq,@step_code,@first_choke,@last_choke,@lm_user,@lm_date)";
                // The step code is read from the STEPCODE column of each row; the rows keep the
                // order of json.Data, and seq comes from the data rather than from the loop index.
                list.Add(new { strsql, rout_code = json.code, seq = Convert.ToInt32(json.Data.Rows[i]["SEQ"].ToString()), step_code = json.Data.Rows[i]["STEPCODE"].ToString(), first_choke = by, last_choke = bn, lm_user = username, lm_date = DateTime.Now.ToString() });
            }
        }
        //删除
        public static Tools.ToMessage DeleteRoute(string routecode)
        {
            // Refuses when any work order (TK_Wrk_Man) or rate row (TPrteEqp_Stad) refers to the
            // route code. Otherwise it queues deletion of the route's steps, the route header and
            // every material-to-route link, all keyed by route code, and runs them as one batch.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // Work orders in any status block the delete, since no status is tested.
                strsql = @"select *   from TK_Wrk_Man where route_code=@routecode";
                parameters.Add("@routecode", routecode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt1.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工艺路线已被工单引用，不允许删除!";
                    mes.data = null;
                    return mes;
                }
                strsql = @"select *   from TPrteEqp_Stad where route_code=@routecode";
                // Re-adding @routecode replaces the entry with the same value.
                parameters.Add("@routecode", routecode);
                DataTable dt2 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt2.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工艺路线已设置节拍工价，请先删除设置!";
                    mes.data = null;
                    return mes;
                }
                // Steps are deleted before the header. The route's own rows are removed outright
                // instead of being flagged.
                strsql = @"delete TFlw_Rtdt  where rout_code=@routecode";
                list.Add(new { strsql, routecode });
                strsql = @"delete TFlw_Rout  where code=@routecode";
                list.Add(new { strsql, routecode });

                #region 删除物料关联的工艺路线
                // Links in TMateriel_Route go as well. The materials' proute_id and default_route
                // columns are not touched by this batch.
                strsql = @"delete TMateriel_Route  where route_code=@routecode";
                list.Add(new { strsql, routecode });
                #endregion
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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

        #region 基础信息 -- 工序管理
        //选择
        public static Tools.ToMessage StepSelect()
        {
            // Unpaged code/name list of steps that are not flagged deleted and have enable='Y'; it
            // feeds step pickers such as the route editor.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            try
            {
                strsql = @"select stepcode,stepname from TStep where is_delete<>'1' and enable='Y'";
                DataTable dt = Tools.DapperHelper.selecttable(strsql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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
        //搜索条件
        public static Tools.ToMessage StepSearch(string stepcode,string stepname,string enable,string steptypecode,string createuser, int startNum, int endNum, string prop, string order)
        {
            // Paged step search. Code and name match substrings; enable, step type (flwtype) and
            // editor name match exactly.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            string wh = "";
            try
            {
                if (stepcode != "" && stepcode != null)
                {
                    wh = wh + "and A.stepcode like '%'+@stepcode+'%' ";
                    parameters.Add("@stepcode", stepcode);
                }
                if (stepname != "" && stepname != null)
                {
                    wh = wh + "and A.stepname like '%'+@stepname+'%' ";
                    parameters.Add("@stepname", stepname);
                }
                if (enable != "" && enable != null)
                {
                    wh = wh + "and A.enable=@enable ";
                    parameters.Add("@enable", enable);
                }
                if (steptypecode != "" && steptypecode != null)
                {
                    wh = wh + "and A.flwtype=@steptypecode ";
                    parameters.Add("@steptypecode", steptypecode);
                }
                if (createuser != "" && createuser != null)
                {
                    // Unlike RouteSearch, the editor filter here is an exact match on the joined
                    // username.
                    wh = wh + "and U.username=@createuser ";
                    parameters.Add("@createuser", createuser);
                }
                if (wh == "")
                {
                    wh = "and 1=1 ";
                }
                int count = 0;
                //总条数
                string strsql2 = @"select A.id,A.stepcode,A.stepname,A.flwtype,A.enable,A.descr,U.username as lm_user,A.lm_date,A.is_eqp,A.is_defect  from TStep A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + wh;
                var model = Tools.DapperHelper.GetPageList<object>(strsql2, parameters, prop, order, startNum, endNum, out count).ToList();
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = model;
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
        //新增、修改
        public static Tools.ToMessage AddUpdateStep(string stepid, string stepcode, string stepname, string steptypecode, string enable, string description, string username, string operType)
        {
            // Add checks that stepcode is unused and inserts one TStep row through SQL. Update
            // builds a batch: it may first refuse disabling, may queue clearing of equipment links
            // when the step type changes, and finally queues the TStep update by id, all run by
            // DoTransaction.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            List<object> list = new List<object>();
            string strsql = "";
            try
            {
                if (operType == "Add")
                {
                    #region 判断编码是否重复
                    // The duplicate test includes steps soft-deleted by DeleteStep, so their codes
                    // cannot be reused.
                    string strsql0 = @"select *  from TStep where stepcode=@stepcode";
                    parameters.Add("@stepcode", stepcode);
                    DataTable dt1 = Tools.DapperHelper.selectdata(strsql0, parameters);
                    if (dt1.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }
                    #endregion
                    #region 执行新增
                    string strsql10 = @"insert into TStep(stepcode,stepname,flwtype,enable,descr,lm_user,lm_date) 
                            values(@stepcode,@stepname,@steptypecode,@enable,@description,@username,@CreateDate)";
                    // @stepcode was already added by the duplicate check; this Add replaces it
                    // with the same value.
                    parameters.Add("@stepcode", stepcode);
                    parameters.Add("@stepname", stepname);
                    parameters.Add("@steptypecode", steptypecode);
                    parameters.Add("@enable", enable);
                    parameters.Add("@description", description);
                    parameters.Add("@username", username);
                    parameters.Add("@CreateDate", DateTime.Now.ToString());
                    int nCont = Tools.DapperHelper.SQL(strsql10,parameters);
                    if (nCont > 0)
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
                    #endregion
                }
                if (operType == "Update")
                {
                    list.Clear();
                    #region 判断工序状态是否能修改为未启用
                    // Disabling ('N') is refused while any work order not in status 'CLOSED' uses
                    // a route that contains this step. Enabling, or keeping 'Y', skips the check.
                    if (enable == "N")
                    {
                        strsql = @"select *  from TFlw_Rtdt A
                                 inner join TK_Wrk_Man B on A.rout_code=B.route_code
                                 where A.step_code=@stepcode and B.status<>'CLOSED'";
                        parameters.Add("@stepcode", stepcode);
                        DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                        if (dt1.Rows.Count > 0)
                        {
                            mes.code = "300";
                            mes.count = 0;
                            mes.Message = "工序有为执行完的工单,工序状态不能为未启用!";
                            mes.data = null;
                            return mes;
                        }
                    }
                    #endregion

                    #region 更改工序类型，如果之前关联了设备或客户，自动清空设备或客户
                    // Reads the step's current flwtype through its TFlw_Rteqp links, so a step
                    // without links returns no rows and nothing is cleared. The update below is
                    // only queued, so this read still sees the old type.
                    strsql = @"select S.flwtype  from TFlw_Rteqp  A
                                   inner join TStep S on A.step_code=S.stepcode
                                   where A.step_code=@stepcode";
                    parameters.Add("@stepcode",stepcode);
                    DataTable dt2 = Tools.DapperHelper.selectdata(strsql, parameters);
                    // When the stored type differs from the new steptypecode, all of the step's
                    // equipment or customer links are queued for deletion and is_eqp is reset to
                    // 'N'. StepSelectEqpList reads those links by style, and links made under the
                    // old type would not fit the new one.
                    if (dt2.Rows.Count > 0)
                    {
                        //工序类型发生了变化
                        if (dt2.Rows[0]["FLWTYPE"].ToString() != steptypecode)
                        {
                            strsql = @"delete TFlw_Rteqp  where step_code=@stepcode";
                            list.Add(new { strsql, stepcode });
                            strsql = @"update TStep set is_eqp='N' where stepcode=@stepcode";
                            list.Add(new { strsql, stepcode });
                        }
                    }

                    #endregion

                    // Queued last, after any link clearing. The row is chosen by stepid, while the
                    // checks above key on stepcode, so both must refer to the same step; stepcode
                    // itself is never changed.
                    strsql = @"update TStep set stepname=@stepname,flwtype=@steptypecode,enable=@enable,descr=@description,
                                lm_user=@username,lm_date=@CreateDate where id=@stepid";
                    list.Add(new { strsql, stepid, stepname, steptypecode, enable, description, username, CreateDate = DateTime.Now.ToString() });
                    bool res = Tools.DapperHelper.DoTransaction(list);
                    if (res)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //删除
        public static Tools.ToMessage DeleteStep(string stepcode)
        {
            // Refuses while any TFlw_Rtdt row uses the step. Otherwise it deletes the step's rate
            // rows, equipment/customer links and defect links outright, then soft-deletes the step
            // by setting is_delete='1', all in one batch.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                #region 判断是否已关联工艺路线
                // No flags are tested, so a step listed in any route blocks deletion.
                strsql = @"select *  from TFlw_Rtdt 
                        where step_code=@stepcode";
                parameters.Add("@stepcode", stepcode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                if (dt1.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工序已关联工艺路线,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                #endregion
                // Dependent rows are queued before the step's own update, so the step is only
                // flagged once its links are gone.
                strsql = @"delete TPrteEqp_Stad  where step_code=@stepcode";
                list.Add(new { strsql, stepcode });
                strsql = @"delete TFlw_Rteqp   where step_code=@stepcode";
                list.Add(new { strsql, stepcode });
                strsql = @"delete TDefect_Step  where step_code=@stepcode";
                list.Add(new { strsql, stepcode });
                strsql = @"update TStep set is_delete='1' where stepcode=@stepcode";
                list.Add(new { strsql, stepcode });
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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
            catch(Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //查看选择框工序搜索
        public static Tools.ToMessage StepAssociationEqp(string stepcode)
        {
            // Builds a two-level tree for choosing what a step runs on. Each top node is either a
            // workshop (organization with description 'W', type 'E') whose children are its
            // TEqpInfo equipment, or the single customer group (btype 'WX', type 'W') whose
            // children are those customers. Nodes and children carry flag 'Y' when TFlw_Rteqp
            // links them to the step. Each top node costs one extra query.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<StepEqp> Mlist = new List<StepEqp>();
            try
            {
                // In the first union half, a workshop is flagged 'Y' when any linked equipment
                // belongs to it, and distinct collapses the repeated rows. In the second half,
                // distinct collapses all 'WX' customers into one row with a fixed group label,
                // flagged 'Y' when any of them is linked.
                strsql = @"select distinct T.org_code as wksp_code,T.org_name as wksp_name,'E' as type,(case when B.eqp_code is null then 'N' else 'Y' end) flag from TOrganization T
                        left join(
                        select distinct A.eqp_code,B.wksp_code  from TFlw_Rteqp A 
                        inner join TEqpInfo B on A.eqp_code=B.code 
                        where A.step_code=@stepcode and A.is_delete<>'1' and B.is_delete<>'1'
                        ) B on T.org_code=B.wksp_code where T.description='W' and is_delete<>'1'
                        UNION ALL
                        select distinct T.btype as wksp_code,(case T.btype  when 'WX' then '外协供方' end ) as wksp_name,'W' as type,(case when B.btype is null then 'N' else 'Y' end) flag 
                        from TCustomer T
                        left join(
                        select distinct A.eqp_code,B.btype  from TFlw_Rteqp A 
                        inner join TCustomer B on A.eqp_code=B.code 
                        where A.step_code=@stepcode and A.is_delete<>'1' and B.is_delete<>'1'
                        ) B on T.btype=B.btype where T.btype='WX' and T.is_delete<>'1'";
                parameters.Add("@stepcode",stepcode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql, parameters);
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    StepEqp r = new StepEqp();
                    r.code = dt1.Rows[i]["WKSP_CODE"].ToString();
                    r.name = dt1.Rows[i]["WKSP_NAME"].ToString();
                    r.type = dt1.Rows[i]["TYPE"].ToString();
                    r.flag = dt1.Rows[i]["FLAG"].ToString();
                    r.children = new List<StepEqpCn>();
                    // Rows are split by code: the row coded 'WX' loads customer children, and
                    // every other row loads the equipment of that workshop. A workshop whose
                    // org_code is 'WX' would take the customer branch as well.
                    if (r.code == "WX")
                    {
                        strsql = @"select A.code,A.name,'W' as type,(case when B.eqp_code is null then 'N' else 'Y' end) flag
                                from TCustomer A
                                left join(
                                select distinct A.eqp_code  from TFlw_Rteqp A 
                                inner join TCustomer B on A.eqp_code=B.code 
                                where A.step_code=@stepcode and B.btype=@wxcode and A.is_delete<>'1' and B.is_delete<>'1'
                                ) B on A.code=B.eqp_code where A.btype=@wxcode and A.is_delete<>'1'";
                        // @stepcode is already in the set from the outer query, so only @wxcode is
                        // added here.
                        parameters.Add("@wxcode", r.code);
                        DataTable dt2 = Tools.DapperHelper.selectdata(strsql, parameters);
                        for (int j = 0; j < dt2.Rows.Count; j++)
                        {
                            StepEqpCn rr = new StepEqpCn();
                            rr.code = dt2.Rows[j]["CODE"].ToString();
                            rr.name = dt2.Rows[j]["NAME"].ToString();
                            rr.type = dt2.Rows[j]["TYPE"].ToString();
                            rr.flag = dt2.Rows[j]["FLAG"].ToString();
                            r.children.Add(rr);
                        }
                        Mlist.Add(r);
                    }
                    else
                    {
                        strsql = @"select A.code,A.name,'E' as type,(case when B.eqp_code is null then 'N' else 'Y' end) flag
                              from TEqpInfo A
                              left join(
                              select distinct A.eqp_code  from TFlw_Rteqp A 
                              inner join TEqpInfo B on A.eqp_code=B.code 
                              where A.step_code=@stepcode and A.is_delete<>'1' and B.is_delete<>'1'
                              ) B on A.code=B.eqp_code where A.wksp_code=@wkspcode and A.is_delete<>'1'";
                        parameters.Add("@stepcode", stepcode);
                        // @wkspcode is replaced on each pass with the current workshop's code;
                        // re-adding @stepcode just sets the same value.
                        parameters.Add("@wkspcode",dt1.Rows[i]["WKSP_CODE"].ToString());
                        DataTable dt2 = Tools.DapperHelper.selectdata(strsql, parameters);
                        for (int j = 0; j < dt2.Rows.Count; j++)
                        {
                            StepEqpCn rr = new StepEqpCn();
                            rr.code = dt2.Rows[j]["CODE"].ToString();
                            rr.name = dt2.Rows[j]["NAME"].ToString();
                            rr.type = dt2.Rows[j]["TYPE"].ToString();
                            rr.flag = dt2.Rows[j]["FLAG"].ToString();
                            r.children.Add(rr);
                        }
                        Mlist.Add(r);
                    }
               
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = Mlist;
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
        //工序关联设备或部外保存
        public static Tools.ToMessage SaveStepAssociationEqp(string stepcode,string username, List<ObjectData> json)
        {
            // Replaces a step's equipment and customer links in one batch: delete all its
            // TFlw_Rteqp rows, insert one row per json item, then set is_eqp to 'Y'. A null or
            // empty json only deletes and sets is_eqp to 'N'.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                if (json == null || json.Count <= 0)
                {
                    strsql = @"delete TFlw_Rteqp where step_code=@stepcode";
                    list.Add(new { strsql, stepcode });
                    strsql = @"update TStep set is_eqp='N' where stepcode=@stepcode";
                    list.Add(new { strsql, stepcode });
                }
                else
                {
                    strsql = @"delete TFlw_Rteqp where step_code=@stepcode";
                    list.Add(new { strsql, stepcode });

                    for (int i = 0; i < json.Count; i++)
                    {
                        strsql = @"insert into TFlw_Rteqp(eqp_code,step_code,style,lm_user,lm_date) values(@eqp_code,@stepcode,@style,@lm_user,@lm_date)";
                        // ObjectData.code is stored as eqp_code and ObjectData.name as style.
                        // StepSelectEqp and StepSelectEqpList read style 'E' as equipment
                        // (TEqpInfo) and 'W' as customers (TCustomer), so name must carry the node
                        // type.
                        list.Add(new { strsql, eqp_code = json[i].code, stepcode, style= json[i].name, lm_user = username, lm_date = DateTime.Now.ToString() });

                    }
                    strsql = @"update TStep set is_eqp='Y' where stepcode=@stepcode";
                    list.Add(new { strsql, stepcode });
                }
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //查看选择框不良关联
        public static Tools.ToMessage StepAssociationDefect(string stepcode)
        {
            // Lists every TDefect row with flag 'Y' when TDefect_Step links it to the step and not
            // flagged deleted, 'N' otherwise. TDefect rows are not filtered on any flag.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<StepDefect> Mlist = new List<StepDefect>();
            try
            {
                strsql = @"select A.code,A.name,(case when B.defect_code is null then 'N' else 'Y' end) flag from TDefect A
                        left join(
                        select distinct defect_code  from TDefect_Step where step_code=@stepcode and is_delete<>'1'
                        ) B on A.code=B.defect_code";
                parameters.Add("@stepcode", stepcode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql,parameters);
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    StepDefect r = new StepDefect();
                    r.code = dt1.Rows[i]["CODE"].ToString();
                    r.name = dt1.Rows[i]["NAME"].ToString();
                    r.flag = dt1.Rows[i]["FLAG"].ToString();
                    Mlist.Add(r);
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = Mlist;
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
        //保存工序关联的不良
        public static Tools.ToMessage SaveStepAssociationDefect(string stepcode,string username, List<ObjectData> json)
        {
            // Replaces a step's defect links in one batch: delete all its TDefect_Step rows,
            // insert one per json item (code used as defect_code), then set is_defect to 'Y'. A
            // null or empty json only deletes and sets is_defect to 'N'.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                // Both branches queue the same delete first; only the inserts and the final flag
                // value differ.
                if (json == null || json.Count <= 0)
                {
                    strsql = @"delete TDefect_Step where step_code=@stepcode";
                    list.Add(new { strsql, stepcode });
                    strsql = @"update TStep set is_defect='N' where stepcode=@stepcode";
                    list.Add(new { strsql, stepcode });
                }
                else
                {
                    strsql = @"delete TDefect_Step where step_code=@stepcode";
                    list.Add(new { strsql, stepcode });

                    for (int i = 0; i < json.Count; i++)
                    {
                        strsql = @"insert into TDefect_Step(defect_code,step_code,lm_user,lm_date) values(@defect_code,@stepcode,@lm_user,@lm_date)";
                        list.Add(new { strsql, defect_code = json[i].code, stepcode, lm_user = username, lm_date = DateTime.Now.ToString() });
                    }
                    strsql = @"update TStep set is_defect='Y' where stepcode=@stepcode";
                    list.Add(new { strsql, stepcode });
                }
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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

        #region 基础信息 -- 节拍工价

        //物料选择框
        public static Tools.ToMessage PartSelect()
        {
            // Unpaged list of materials not flagged deleted, with unit, dictionary and warehouse
            // names from left joins. The rate screen picks the part from this list.
            Tools.ToMessage mes = new Tools.ToMessage();

            string strsql = "";
            DataTable dt = new DataTable();
            try
            {
                strsql = @"select M.partcode,M.partname,M.partspec,M.uom_code,T.name as uom_name,
                        M.stocktype_code,D.name as stocktype_name,M.stck_code,S.name as stck_name
                        from TMateriel_Info M
                        left join  TUom T on M.uom_code=T.code
                        left join  T_Dict D on M.stocktype_code=D.code
                        left join  T_Sec_Stck S on M.stck_code=S.code
                        where M.is_delete<>'1' ";
                dt = Tools.DapperHelper.selecttable(strsql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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
        //物料选择框关联的工艺路线
        public static Tools.ToMessage PartSelectRpute(string partcode)
        {
            // Routes linked to the part where both the link and the route row are not flagged
            // deleted; the inner join drops links to missing routes.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                strsql = @"select A.route_code,B.name as route_name   
                        from TMateriel_Route A
                        inner join TFlw_Rout B on A.route_code=B.code 
                        where A.materiel_code=@partcode and B.is_delete<>'1' and A.is_delete<>'1'";
                parameters.Add("@partcode", partcode);
                DataTable dt = Tools.DapperHelper.selectdata(strsql, parameters);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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
        //工艺路线选择框关联的工序
        public static Tools.ToMessage RouteSelectStep(string routecode)
        {
            // Steps of one route, mapped onto StepDefect by alias: stepcode to code, stepname to
            // name, and the step type flwtype to flag. There is no ORDER BY, so the rows are not
            // sorted by seq.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                strsql = @"select B.stepcode as code,B.stepname as name,B.flwtype as flag      
                        from TFlw_Rtdt A
                        inner join TStep B on A.step_code=B.stepcode
                        where A.rout_code=@routecode and B.is_delete<>'1' and A.is_delete<>'1'";
                parameters.Add("@routecode", routecode);
                // select<T> returns typed objects matched by column alias rather than a DataTable.
                List<StepDefect> dt = Tools.DapperHelper.select<StepDefect>(strsql, parameters);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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
        //工序选择框
        public static Tools.ToMessage StepSelectEqp(string stepcode)
        {
            // Equipment linked to the step with style 'E'. The condition B.is_delete<>'1' in the
            // WHERE clause discards rows with no TEqpInfo match, so the left join acts as an inner
            // join here.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                strsql = @"select B.code,B.name  from TFlw_Rteqp A 
                        left join TEqpInfo B on A.eqp_code=B.code
                        where A.step_code=@stepcode and A.style='E' and A.is_delete<>'1' and B.is_delete<>'1'";
                parameters.Add("@stepcode", stepcode);
                List<ObjectData> dt = Tools.DapperHelper.select<ObjectData>(strsql, parameters);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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
        /// <summary>
        /// For one part, route and step, lists the step's existing rate rows plus zero-valued
        /// placeholder rows for linked resources that have no rate yet, paged through GetPageList.
        /// steptype "Z" selects equipment (style 'E', joined to TEqpInfo and workshop); any other
        /// value selects customers (style 'W', joined to TCustomer) with empty workshop columns.
        /// </summary>
        public static Tools.ToMessage StepSelectEqpList(string partcode, string routecode, string stepcode,string steptype, int startNum, int endNum, string prop, string order)
        {
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            string wh = "";
            string strsql = "";
            int count = 0;
            try
            {
                if (steptype == "Z")
                {
                    count = 0;
                    // The second union half adds one row per linked resource whose part+eqp+step
                    // concatenation is not found among all TPrteEqp_Stad rows; that comparison
                    // does not include route. Placeholder values are the strings '0'.
                    strsql = @"select B.code as eqpcode,B.name as eqpname,B.wksp_code,T.org_name as wksp_name,A.eqp_value,A.stand_value,A.cavity_qty,A.unprice  
                            from (
                            select materiel_code, eqp_code,eqp_value,stand_value,cavity_qty,unprice   from TPrteEqp_Stad
                            where materiel_code=@partcode  and route_code=@routecode and step_code=@stepcode 
                            union all
                            select @partcode as materiel_code,eqp_code,'0' as eqp_value,'0' as stand_value,'0' as cavity_qty,'0' as unprice
                            from TFlw_Rteqp where step_code=@stepcode and style='E' and @partcode+eqp_code+step_code not in(select materiel_code+eqp_code+step_code  from TPrteEqp_Stad)
                            ) A
                            left join TEqpInfo B on A.eqp_code=B.code 
                            left join TOrganization T on B.wksp_code=T.org_code 
                            left join TMateriel_Info C on A.materiel_code=C.partcode
                            where B.is_delete<>'1' and  T.is_delete<>'1' and C.is_delete<>'1' ";
                    // The WHERE requires the equipment, workshop and material rows to exist and
                    // not be flagged deleted, so resources missing any of them are not listed.
                    parameters.Add("@partcode", partcode);
                    parameters.Add("@routecode", routecode);
                    parameters.Add("@stepcode", stepcode);
                }
                else
                {
                    count = 0;
                    strsql = @"select B.code as eqpcode,B.name as eqpname,'' as wksp_code,'' as wksp_name,A.eqp_value,A.stand_value,A.cavity_qty,A.unprice  
                            from (
                            select materiel_code, eqp_code,eqp_value,stand_value,cavity_qty,unprice   from TPrteEqp_Stad
                            where materiel_code=@partcode  and route_code=@routecode and step_code=@stepcode 
                            union all
                            select @partcode as materiel_code,eqp_code,'0' as eqp_value,'0' as stand_value,'0' as cavity_qty,'0' as unprice
                            from TFlw_Rteqp where step_code=@stepcode and style='W' and @partcode+eqp_code+step_code not in(select materiel_code+eqp_code+step_code  from TPrteEqp_Stad)
                            ) A
                            left join TCustomer B on A.eqp_code=B.code
                            where B.is_delete<>'1'";
                    // The customer branch binds the same three values; its WHERE only requires a
                    // non-deleted TCustomer match.
                    parameters.Add("@partcode", partcode);
                    parameters.Add("@routecode", routecode);
                    parameters.Add("@stepcode", stepcode);
                }
                // The union is passed whole to GetPageList, which pages and sorts by the alias
                // named in prop.
                var model = Tools.DapperHelper.GetPageList<object>(strsql, parameters, prop, order, startNum, endNum, out count).ToList();
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = model;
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
        //主表搜索
        public static Tools.ToMessage BeatRateSearch(string partcode, string routecode, string stepcode,string eqpcode,int startNum, int endNum, string prop, string order)
        {
            // Paged search over rate rows, which appear through a two-part union: one half joined
            // to equipment and workshop, the other to customers. Each half's WHERE requires a
            // non-deleted match on its own side, so a row shows under the resource table that
            // holds its eqp_code. Filters then apply to the combined alias AA.
            Tools.ToMessage mes = new Tools.ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            string wh = "";
            try
            {
                if (partcode != "" && partcode != null)
                {
                    wh = wh + "and AA.partcode=@partcode ";
                    parameters.Add("@partcode", partcode);
                }
                if (routecode != "" && routecode != null)
                {
                    wh = wh + "and AA.route_code=@routecode ";
                    parameters.Add("@routecode", routecode);
                }
                if (stepcode != "" && stepcode != null)
                {
                    wh = wh + "and AA.stepcode=@stepcode ";
                    parameters.Add("@stepcode", stepcode);
                }
                if (eqpcode != "" && eqpcode != null)
                {
                    // This last clause has no trailing space; it works because it ends the
                    // fragment. Column names of a UNION come from its first select, so S.code from
                    // the second half is also exposed as eqp_code and this filter covers both
                    // halves.
                    wh = wh + "and AA.eqp_code=@eqpcode";
                    parameters.Add("@eqpcode", eqpcode);
                }
                if (wh == "")
                {
                    wh = "and 1=1 ";
                }
                // Substring(3) removes the leading "and" because this fragment follows a bare
                // "where". Example: only partcode "P1" gives "and AA.partcode=@partcode ", which
                // becomes " AA.partcode=@partcode ", so the query ends "as AA where
                // AA.partcode=@partcode "; with no filters it ends "where 1=1 ".
                wh = wh.Substring(3);
                int count = 0;
                //总条数
                string strsql2 = @"select *  from (
                            select A.materiel_code as partcode,B.partname,B.partspec,A.route_code,C.name as route_name,
                            D.stepcode,D.stepname,A.eqp_code,E.name as eqp_name,E.wksp_code,F.org_name as wksp_name,
                            A.eqp_value,A.stand_value,A.cavity_qty,A.unprice
                            from TPrteEqp_Stad A
                            left join TMateriel_Info B on A.materiel_code=B.partcode
                            left join TFlw_Rout C on A.route_code=C.code
                            left join TStep D on A.step_code=D.stepcode
                            left join TEqpInfo E on A.eqp_code=E.code
                            left join TOrganization F on E.wksp_code=F.org_code
                            left join TCustomer S on A.eqp_code=S.code
                            where B.is_delete<>'1' and C.is_delete<>'1' and D.is_delete<>'1' and E.is_delete<>'1' and F.is_delete<>'1'
                            union all
                            select A.materiel_code as partcode,B.partname,B.partspec,A.route_code,C.name as route_name,
                            D.stepcode,D.stepname,S.code,S.name as eqp_name,'' as wksp_code,'' as wksp_name,
                            A.eqp_value,A.stand_value,A.cavity_qty,A.unprice
                            from TPrteEqp_Stad A
                            left join TMateriel_Info B on A.materiel_code=B.partcode
                            left join TFlw_Rout C on A.route_code=C.code
                            left join TStep D on A.step_code=D.stepcode
                            left join TCustomer S on A.eqp_code=S.code
                            where B.is_delete<>'1' and C.is_delete<>'1' and D.is_delete<>'1' and S.is_delete<>'1'
                            ) as AA where" + wh;
                // The derived table AA is what GetPageList wraps, so prop must be one of AA's
                // column names.
                var model = Tools.DapperHelper.GetPageList<object>(strsql2, parameters, prop, order, startNum, endNum, out count).ToList();
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = model;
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
        //保存
        public static Tools.ToMessage SaveBeatRate(string partcode,string routecode, string stepcode, string eqpcode,string wkshopcode, string eqp_value, string stand_value, string cavity_qty, string unprice,string username)
        {
            // Upsert keyed by part, route, step and resource code. An existing row gets its values
            // and audit columns updated; otherwise a new row is inserted, and only the insert
            // writes the workshop code. The single statement still goes through DoTransaction.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                // The four-column lookup decides between update and insert; any number of matches
                // above zero chooses update, which then changes every matching row.
                strsql = @"select *  from TPrteEqp_Stad
                        where materiel_code=@partcode and route_code=@routecode and step_code=@stepcode and eqp_code=@eqpcode";
                parameters.Add("@partcode", partcode);
                parameters.Add("@routecode", routecode);
                parameters.Add("@stepcode", stepcode);
                parameters.Add("@eqpcode", eqpcode);
                DataTable dt1 = Tools.DapperHelper.selectdata(strsql,parameters);
                if(dt1.Rows.Count>0)
                {
                    strsql = @"update TPrteEqp_Stad set stand_value=@stand_value,eqp_value=@eqp_value,cavity_qty=@cavity_qty,unprice=@unprice,lm_user=@username,lm_date=@userdate
                            where materiel_code=@partcode and route_code=@routecode and step_code=@stepcode and eqp_code=@eqpcode ";
                    list.Add(new { strsql, partcode, routecode, stepcode, eqpcode, stand_value, eqp_value, cavity_qty, unprice, username, userdate = DateTime.Now.ToString() });
                }
                else
                {
                    // wkspcode is stored from wkshopcode only here, at creation; later saves leave
                    // it as first written.
                    strsql = @"insert into TPrteEqp_Stad(materiel_code,eqp_code,stand_value,route_code,unprice,eqp_value,cavity_qty,wkspcode,lm_user,lm_date,step_code) 
                    values(@partcode,@eqpcode,@stand_value,@routecode,@unprice,@eqp_value,@cavity_qty,@wkspcode,@username,@userdate,@stepcode)";
                    list.Add(new { strsql, partcode, eqpcode, stand_value,routecode, unprice, eqp_value, cavity_qty,wkspcode= wkshopcode, username, userdate = DateTime.Now.ToString(),stepcode});
                }
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        //删除
        public static Tools.ToMessage DeleteBeatRate(string partcode, string routecode, string stepcode, string eqpcode)
        {
            // Deletes rate rows matching all four key columns, with no dependency check. A key
            // that matches nothing still runs, and the reply depends only on DoTransaction's
            // result.
            Tools.ToMessage mes = new Tools.ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                strsql = @"delete TPrteEqp_Stad  where materiel_code=@partcode and route_code=@routecode and step_code=@stepcode and eqp_code=@eqpcode";
                list.Add(new { strsql, partcode, routecode, stepcode, eqpcode });
                bool res = Tools.DapperHelper.DoTransaction(list);
                if (res)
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
