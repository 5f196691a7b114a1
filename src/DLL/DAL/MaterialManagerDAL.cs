/*
 * Provides data access for warehouse records (T_Sec_Stck) and storage location records
 * (T_Sec_Loca). It supports paged searches with optional filters, inserts or updates chosen by an
 * operation string, deletes, and a plain code/name list of warehouses. Searches build a where
 * clause from the non-empty filters, check the sort field and direction with CheckSort, and then
 * hand the SQL, parameters and paging bounds to DapperHelper.GetPageList. Locations refer to
 * warehouses through stock_code = warehouse code, and a warehouse cannot be deleted while it has
 * such a location. Results are returned in a ToMessage, with "200" for success and "300" for
 * failures and caught exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using VueWebApi.Tools;
using VueWebApi.Models;
using Dapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using static Dapper.SqlMapper;
using System.Data.Common;

namespace VueWebApi.DLL.DAL
{
    public class MaterialManagerDAL
    {
        public static System.Data.DataTable dt;
        public static bool res;
        public static SqlParameter[] parameters;
        public static string strProcName = "";
        public static List<SqlParameter> listStr = new List<SqlParameter>();

        //排序字段及方向校验
        private static void CheckSort(string prop, string order, params string[] columns)
        {
            // A null or empty prop passes and leaves sorting to the paging helper. Matching
            // ignores case, so "Code" is accepted where the list has "code".
            if (!string.IsNullOrEmpty(prop) && !columns.Contains(prop, StringComparer.OrdinalIgnoreCase))
            {
                throw new ArgumentException("排序字段无效!");
            }
            // The direction may be any of these four words in any casing; for example, "DESC"
            // passes and "down" throws.
            string[] orders = { "asc", "desc", "ascending", "descending" };
            if (!string.IsNullOrEmpty(order) && !orders.Contains(order, StringComparer.OrdinalIgnoreCase))
            {
                throw new ArgumentException("排序方式无效!");
            }
        }

        //仓库查询
        public static ToMessage WareHouseDefSearch(string warehousecode, string warehousename, string description, string createuser,int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters dp = new DynamicParameters();
            // Each clause starts with "and" so it can follow the fixed "where A.is_delete<>'1'"
            // condition in the query text.
            string strwhere = "";
            try
            {
                // Both null and empty skip the filter. The value is sent as a parameter, and the
                // '%' wrapping is done in SQL, so it matches anywhere in the field; "01" matches
                // "WH01A".
                if (warehousecode != "" && warehousecode != null)
                {
                    strwhere = strwhere + "and A.code like '%'+@warehousecode+'%' ";
                    dp.Add("@warehousecode", warehousecode);
                }
                if (warehousename != "" && warehousename != null)
                {
                    strwhere = strwhere + "and A.name like '%'+@warehousename+'%' ";
                    dp.Add("@warehousename", warehousename);
                }
                if (description != "" && description != null)
                {
                    strwhere = strwhere + "and A.description like '%'+@description+'%' ";
                    dp.Add("@description", description);
                }
                if (createuser != "" && createuser != null)
                {
                    // This filter compares against the username from the joined TUser row, not
                    // against the usercode stored in lm_user.
                    strwhere = strwhere + "and T.username like '%'+@createuser+'%' ";
                    dp.Add("@createuser", createuser);
                }
                if (strwhere =="")
                {
                    strwhere = "and 1=1 ";
                }
                #region 总数及排序
                // GetPageList fills this through its out parameter, and it is returned as
                // mes.count.
                int totalCount = 0;
                #endregion
                // The left join keeps warehouses whose lm_user has no matching user; lm_user is
                // then null. The lm_user column in the result is the username alias, and that is
                // the name the sort list refers to.
                string strsql = "select A.id,A.code,A.name,A.description,T.username as lm_user,A.lm_date from T_Sec_Stck A\r\n" +
                               "                            left join TUser T on A.lm_user=T.usercode\r\n" +
                               "                            where  A.is_delete<>'1' " + strwhere;
                // This runs before the query. An invalid field or direction throws
                // ArgumentException, which the catch below turns into code "300" with that
                // message.
                CheckSort(prop, order, "id", "code", "name", "description", "lm_user", "lm_date");
                // prop and order go to the helper as separate arguments, outside dp, so only
                // values that CheckSort has approved reach it. startNum and endNum are passed
                // through unchanged.
                var usegList = DapperHelper.GetPageList<object>(strsql, dp, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = usegList.ToList();
            }
            catch (Exception ex)
            {
                // Validation errors and database errors both end here: code "300", count 0, and
                // the exception text as the message.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        //仓库新增修改
        public static ToMessage AddUpdateWareHouseDef(string warehouseid, string warehousecode, string warehousename, string description, string username, string operType)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // operType is compared exactly and with case. A value other than "Add" or "Update"
                // skips both branches and returns a ToMessage whose code is never set.
                if (operType == "Add")
                {
                    string strsql = "insert into T_Sec_Stck(code,name,description,lm_user,lm_date) \r\n" +
                                    "                            values(@warehousecode,@warehousename,@description,@username,@CreateDate)";
                    dp.Add("@warehousecode", warehousecode);
                    dp.Add("@warehousename", warehousename);
                    dp.Add("@description", description);
                    dp.Add("@username", username);
                    // The timestamp is sent as text in the server's current culture format, not as
                    // a DateTime value.
                    dp.Add("@CreateDate", DateTime.Now.ToString());
                    int a = DapperHelper.SQL(strsql, dp);
                    // a is the value DapperHelper.SQL returns for the statement. Zero is reported
                    // as a failed insert with code "300".
                    if (a > 0)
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
                    // The update matches by id and never writes code, so warehousecode is ignored
                    // here. A warehouse keeps its code, and locations stay linked through
                    // stock_code.
                    string strsql = "update T_Sec_Stck set name=@warehousename,description=@description,lm_user=@username,lm_date=@CreateDate where id=@warehouseid";
                    dp.Add("@warehouseid", warehouseid);
                    dp.Add("@warehousename", warehousename);
                    dp.Add("@description", description);
                    dp.Add("@username", username);
                    dp.Add("@CreateDate", DateTime.Now.ToString());
                    // If no row has this id, a is 0 and the result is the "修改操作失败" message with
                    // code "300".
                    int a = DapperHelper.SQL(strsql, dp);
                    if (a > 0)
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

        //仓库删除
        public static ToMessage DeleteWareHouseDef(string warehousecode)
        {
            ToMessage mes = new ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters dp = new DynamicParameters();
            try
            {
                list.Clear();
                // This finds locations that are not soft-deleted and whose stock_code equals the
                // warehouse code. The warehouse row must also not be soft-deleted for the join to
                // return anything.
                strsql = "select B.code,B.name  from T_Sec_Stck A\r\n" +
                         "                        inner join T_Sec_Loca B on A.code=B.stock_code and B.is_delete<>'1'\r\n" +
                         "                        where A.code=@warehousecode and A.is_delete<>'1'";
                dp.Add("@warehousecode", warehousecode);
                System.Data.DataTable dt1 = DapperHelper.selectdata(strsql, dp);
                // One linked location is enough to refuse the delete. Nothing is removed, and code
                // "300" is returned.
                if (dt1.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前仓库下有关联库位,不允许删除!";
                    mes.data = null;
                }
                else
                {
                    // This is a physical delete of every row with the code. It has no is_delete
                    // condition, so rows already marked deleted are removed as well.
                    strsql = "delete T_Sec_Stck where code=@warehousecode";
                    // Each entry carries the SQL in str and its parameter object in parm. The
                    // property name warehousecode binds to @warehousecode; dp served only the
                    // check query above.
                    list.Add(new { str = strsql, parm = new { warehousecode = warehousecode } });
                    bool res = DapperHelper.DoTransaction(list);
                    // A false result from DoTransaction is reported as "删除失败!" with code "300".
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

        //仓库下拉查询
        public static ToMessage WareHouseSelect()
        {
            ToMessage mes = new ToMessage();
            string strsql = "";
            try
            {
                // Returns all warehouses that are not soft-deleted, with no paging or sorting.
                // mes.count is left unset on success.
                strsql = "select code,name from T_Sec_Stck where is_delete<>'1'";
                System.Data.DataTable dt1 = DapperHelper.selecttable(strsql);
                mes.code = "200";
                mes.Message = "查询成功!";
                // Unlike the search methods, data here is a DataTable rather than a list.
                mes.data = dt1;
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

        //库位查询
        public static ToMessage StorageDefSearch(string storagecode, string storagename, string description, string createuser,string stockcode, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters dp = new DynamicParameters();
            string strwhere = "";
            try
            {
                if (storagecode != "" && storagecode != null)
                {
                    strwhere = strwhere + "and A.code like '%'+@storagecode+'%' ";
                    dp.Add("@storagecode", storagecode);
                }
                if (storagename != "" && storagename != null)
                {
                    strwhere = strwhere + "and A.name like '%'+@storagename+'%' ";
                    dp.Add("@storagename", storagename);
                }
                if (description != "" && description != null)
                {
                    strwhere = strwhere + "and A.description like '%'+@description+'%' ";
                    dp.Add("@description", description);
                }
                if (createuser != "" && createuser != null)
                {
                    // As in the warehouse search, the user filter matches the joined TUser
                    // username through alias U.
                    strwhere = strwhere + "and U.username like '%'+@createuser+'%' ";
                    dp.Add("@createuser", createuser);
                }
                if (stockcode != "" && stockcode != null)
                {
                    // The warehouse filter is an exact match, not LIKE, so "WH01" does not match a
                    // location stored under "WH01A".
                    strwhere = strwhere + "and A.stock_code=@stockcode ";
                    dp.Add("@stockcode", stockcode);
                }
                if (strwhere == "")
                {
                    strwhere = "and 1=1 ";
                }
                #region 总数及排序
                int totalCount = 0;
                #endregion
                // stock_name comes from the warehouse join. The join does not check B.is_delete,
                // so a soft-deleted warehouse still supplies its name. A stock_code with no
                // matching warehouse gives a null stock_name, and the location row is kept.
                string strsql = "select A.id,A.code,A.name,A.description,A.stock_code,B.name as stock_name,U.username as lm_user,A.lm_date  \r\n" +
                                "                            from T_Sec_Loca A\r\n" +
                                "                            left join T_Sec_Stck B on A.stock_code=B.code\r\n" +
                                "                            left join TUser U on A.lm_user=U.usercode\r\n" +
                                "                            where A.is_delete<>'1' " + strwhere;
                // The allowed sort fields add stock_code and stock_name, which are result columns
                // of this query.
                CheckSort(prop, order, "id", "code", "name", "description", "stock_code", "stock_name", "lm_user", "lm_date");
                var usegList = DapperHelper.GetPageList<object>(strsql, dp, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = usegList.ToList();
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

        //库位新增修改
        public static ToMessage AddUpdateStorageDef(string storageid, string storagecode, string storagename, string description,string stockcode, string username, string operType)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // This uses the same exact, case-sensitive operType check as the warehouse method.
                // Any other value returns without setting a code.
                if (operType == "Add")
                {
                    // stockcode is stored as given. This method does not compare it against
                    // T_Sec_Stck codes.
                    string strsql = "insert into T_Sec_Loca(code,name,description,stock_code,lm_user,lm_date) \r\n" +
                                    "                            values(@storagecode,@storagename,@description,@stockcode,@username,@CreateDate)";
                    dp.Add("@storagecode", storagecode);
                    dp.Add("@storagename", storagename);
                    dp.Add("@description", description);
                    dp.Add("@stockcode", stockcode);
                    dp.Add("@username", username);
                    dp.Add("@CreateDate", DateTime.Now.ToString());
                    int a = DapperHelper.SQL(strsql, dp);
                    if (a > 0)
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
                    // Matched by id, so a location can be moved to another warehouse through
                    // stock_code while its own code stays fixed.
                    string strsql = "update T_Sec_Loca set name=@storagename,description=@description,stock_code=@stockcode,lm_user=@username,lm_date=@CreateDate where id=@storageid";
                    dp.Add("@storageid", storageid);
                    dp.Add("@storagename", storagename);
                    dp.Add("@description", description);
                    dp.Add("@stockcode", stockcode);
                    dp.Add("@username", username);
                    dp.Add("@CreateDate", DateTime.Now.ToString());
                    // Zero from DapperHelper.SQL, for example when the id matches no row, is
                    // reported as a failed update.
                    int a = DapperHelper.SQL(strsql, dp);
                    if (a > 0)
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

        //库位删除
        public static ToMessage DeleteStorageDef(string storagecode)
        {
            ToMessage mes = new ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters dp = new DynamicParameters();
            try
            {
                list.Clear();
                // Unlike the warehouse delete, no dependency query runs first. Every row with this
                // code, soft-deleted or not, goes into the single transaction entry.
                strsql = "delete T_Sec_Loca where code=@storagecode";
                list.Add(new { str = strsql, parm = new { storagecode = storagecode } });
                bool res = DapperHelper.DoTransaction(list);
                // The result reflects only DoTransaction's boolean: true gives "200", false gives
                // "300".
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
    }
}
