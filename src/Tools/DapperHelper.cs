/*
 * Wraps Dapper over SQL Server for the rest of the program. Every other public method opens its
 * own connection through sqlConnection, runs one query, command or stored procedure, and returns
 * typed lists, dictionaries, DataTables, counts or identity values. Failures are written through
 * LogHelper and then rethrown, so callers always get the exception. GetPageList wraps the caller's
 * SQL in a count query and a ROW_NUMBER window, after checking its sort text with IsSafeOrderPart.
 * DoTransaction and DoTransactionCont run a list of items on one connection and one transaction,
 * with ExecuteItem pulling each item's SQL text and parameters out by reflection.
 */
using System.Configuration;
using System.Data;
using System.Text;
using Dapper;
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Dynamic;
using System.Text.RegularExpressions;

namespace VueWebApi.Tools
{
    public class DapperHelper
    {
        /// <summary>
        /// 连接数据库返回对象
        /// </summary>
        /// <returns></returns>
        public static IDbConnection sqlConnection()
        {
            // The connection string comes from the DBServer app setting. The connection is opened
            // before it is returned, so the caller gets a live connection and owns it; every
            // helper below wraps it in using or closes it in finally.
            string str_pz = ConfigurationManager.AppSettings["DBServer"];
            IDbConnection conn = new SqlConnection(str_pz);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 查询支持对象数据列
        /// </summary>
        public static List<T> select<T>(string sql, object parm) where T : new()
        {
            List<T> List = null;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    // Query buffers rows by default and ToList copies them, so an empty result
                    // gives an empty list, not null.
                    List = conn.Query<T>(sql, parm).ToList();
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
            return List;
        }

        /// <summary>
        /// 查询返回Dictionary List
        /// </summary>
        public static List<Dictionary<string, object>> selectToDict(string sql, object parm)
        {
            List<Dictionary<string, object>> dict = null;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    List<dynamic> List = conn.Query(sql, parm).ToList();
                    // The JSON round trip turns each dynamic row into a dictionary keyed by column
                    // name. Values come back as Json.NET types: for example, integer columns come
                    // back as long and decimal columns as double.
                    dict = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(JsonConvert.SerializeObject(List));
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
            return dict;
        }

        /// <summary>
        /// 查询支持单一对象
        /// </summary>
        public static T selectToObject<T>(string sql, object parm) where T : new()
        {
            T T_obj = new T();
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    // Single throws when the query returns zero rows or more than one, so the new
                    // T() above is never returned. The query must match exactly one row.
                    T_obj = conn.Query<T>(sql, parm).Single();
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
            return T_obj;
        }

        /// <summary>
        /// 持久层分页查询
        /// </summary>
        public static IEnumerable<T> GetPageList<T>(string sql, object parm, string orderBy, string sort, int pageIndex, int pageSize, out int total)
        {
            // orderBy and sort are spliced into the SQL text by string formatting rather than
            // passed as parameters, so they are checked before any text is built. Null passes the
            // check.
            if (!IsSafeOrderPart(orderBy) || !IsSafeOrderPart(sort))
                throw new ArgumentException("排序参数不合法");
            StringBuilder pageSql = new StringBuilder();
            // Both statements go in one batch: first the total row count of the caller's query,
            // then the page rows. The caller's sql becomes a derived table, so it must be a plain
            // SELECT that SQL Server accepts in that position.
            pageSql.AppendFormat(@"SELECT COUNT(1) FROM ({0}) AS Result;", sql);
            // pageIndex and pageSize are used directly as the first and last RowNum, both
            // inclusive. For example, 11 and 20 return rows 11 through 20, which is ten rows. The
            // rows also carry the added RowNum column.
            pageSql.AppendFormat(@"SELECT *
                        FROM(SELECT *,ROW_NUMBER() OVER(ORDER BY {1} {2}) AS RowNum
                             FROM  ({0}) AS Temp) AS Result
                        WHERE  RowNum >= {3} AND RowNum <= {4}
                        ORDER BY {1} {2}", sql, orderBy, sort, pageIndex, pageSize);
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    using (var result = conn.QueryMultiple(pageSql.ToString(), parm))
                    {
                        // The read order must match the statement order: the count first, then the
                        // rows.
                        total = result.ReadFirst<int>();
                        // Read buffers by default, so the rows are in memory before the reader and
                        // the connection are disposed.
                        return result.Read<T>();
                    }
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
        }

        private static bool IsSafeOrderPart(string value)
        {
            // Allows letters, digits, underscore, dot, square brackets, whitespace and commas. So
            // "t.[CreateDate] DESC, Id" passes, while text with quotes, semicolons, parentheses or
            // dashes fails. Null and the empty string pass and are formatted as empty text.
            return value == null || Regex.IsMatch(value, @"^[\w\.\[\]\s,]*$");
        }

        /// <summary>
        /// 查询DataTable
        /// </summary>
        public static DataTable selectdata(string sql, object parm)
        {
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    DataTable dta = new DataTable();
                    IDataReader data = conn.ExecuteReader(sql, parm);
                    // Load reads the reader to its end and builds the columns from the reader's
                    // schema.
                    dta.Load(data);
                    return dta;
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 根据支持语句查询列表
        /// </summary>
        public static DataTable selectlist(string sql, object parm)
        {
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    // The same steps as selectdata: a parameterized text command loaded into a
                    // DataTable.
                    DataTable dta = new DataTable();
                    IDataReader data = conn.ExecuteReader(sql, parm);
                    dta.Load(data);
                    return dta;
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 获取DataTable数据
        /// </summary>
        public static DataTable selecttable(string sql)
        {
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    DataTable dta = new DataTable();
                    // Runs sql as given, with no parameter object, so the statement must not
                    // reference any @ parameters.
                    IDataReader data = conn.ExecuteReader(sql);
                    dta.Load(data);
                    return dta;
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 执行存储过程返回DataTable
        /// </summary>
        public static DataTable selectProcedure(string sql, object parm)
        {
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    DataTable dta = new DataTable();
                    // Here sql is the procedure name and parm supplies its parameters.
                    IDataReader data = conn.ExecuteReader(sql, parm, null, null, CommandType.StoredProcedure);
                    dta.Load(data);
                    return dta;
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 返回true存在
        /// </summary>
        public static bool IsProcedure(string sql, object parm)
        {
            bool result;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    DataTable dta = new DataTable();
                    // The reader is opened but never read. The result is true as soon as the
                    // command starts without an exception.
                    IDataReader data = conn.ExecuteReader(sql, parm, null, null, CommandType.StoredProcedure);
                    result = true;
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    result = false;
                    // Because the exception is rethrown, false never reaches the caller; a failure
                    // shows up only as the exception.
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
                return result;
            }
        }

        /// <summary>
        /// 查询是否存在数据库对象
        /// </summary>
        public static bool IsProcedureNo(string sql)
        {
            bool result;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    DataTable dta = new DataTable();
                    // Works like IsProcedure, but as a plain text command with no parameters.
                    IDataReader data = conn.ExecuteReader(sql);
                    result = true;
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    result = false;
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
                return result;
            }
        }

        /// <summary>
        /// 查询符合条件数量
        /// </summary>
        public static int selectcount(string sql, object parm)
        {
            int result = 0;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    // Counts the rows the query returns; it does not read a scalar. For example,
                    // "select count(1) from T" yields 1, while "select id from T where ..." yields
                    // the number of matching rows. Every row is fetched in order to count them.
                    result = conn.Query(sql, parm).Count();
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 执行增加、修改操作返回结果影响的行数
        /// </summary>
        public static int SQL(string sql, object parametere)
        {
            int result = 0;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    // Execute returns the affected-row count that the server reports.
                    result = conn.Execute(sql, parametere);
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 增加、修改、删除通过T-SQL方式执行事务提交
        /// </summary>
        public static bool DoTransaction(List<Object> sqlList)
        {
            bool result;

            IDbTransaction transaction = null;
            // The connection is not in a using block; the finally block disposes it whether or not
            // the commit succeeds.
            IDbConnection conn = sqlConnection();
            try
            {
                // Every statement must run on this same transaction, so it is passed into
                // ExecuteItem for each item.
                transaction = conn.BeginTransaction();

                for (int i = 0; i < sqlList.Count; i++)
                {
                    // A failing statement rolls back the whole batch.
                    ExecuteItem(conn, sqlList[i], transaction);
                }
                transaction.Commit();

                result = true;
            }
            catch (Exception exp)
            {
                LogHelper.WriteLog(exp);
                result = false;

                // transaction is still null only when BeginTransaction itself failed, and then
                // there is nothing to roll back.
                if (transaction != null) transaction.Rollback();
                throw exp;
            }
            finally
            {
                conn.Dispose();
                conn.Close();
            }

            return result;
        }

        /// <summary>
        /// Runs one element of a transaction list. The element carries the SQL text as its first
        /// property and its parameters as its second, whatever their names (new { str = ..., parm = ... },
        /// new { sql = ..., parameters = ... }, DLL.Models.Item), or else as its other properties
        /// (new { strsql, partcode, routecode }).
        /// </summary>
        private static int ExecuteItem(IDbConnection conn, object item, IDbTransaction transaction)
        {
            // Which property holds the SQL and which holds the parameters depends on the order
            // GetProperties returns them, not on their names.
            System.Reflection.PropertyInfo[] props = item.GetType().GetProperties();
            // An item with fewer than two properties fails here with an index error, which the
            // caller's catch logs and rolls back.
            object parm = props[1].GetValue(item, null);
            // The whole item becomes the parameter object when it has more than two properties, or
            // when the second property is a string or a value type. For example, new { strsql,
            // partcode = "A1", routecode = "R" } binds @partcode and @routecode from the item
            // itself, while new { str, parm = new { id = 1 } } binds @id from parm.
            if (props.Length > 2 || parm is string || (parm != null && parm.GetType().IsValueType)) parm = item;
            // The first property's value, converted with ToString, is the SQL text; a null value
            // there throws.
            return conn.Execute(props[0].GetValue(item, null).ToString(), parm, transaction);
        }

        /// <summary>
        /// 增删改批量执行返回影响行数总和
        /// </summary>
        public static int DoTransactionCont(List<Object> sqlList)
        {
            int result = 0;

            IDbTransaction transaction = null;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    transaction = conn.BeginTransaction();

                    for (int i = 0; i < sqlList.Count; i++)
                    {
                        // Keeps a running sum of affected rows; for example, statements affecting
                        // 2, 0 and 5 rows return 7. On failure the transaction is rolled back and
                        // the exception rethrown, so a partial sum is never returned.
                        result += ExecuteItem(conn, sqlList[i], transaction);
                    }
                    transaction.Commit();
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    if (transaction != null) transaction.Rollback();
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 新增并返回表的最新ID
        /// </summary>
        public static int insertReturnId0(string sql, object parameter,string tableName)
        {
            int result = 0;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    result = conn.Execute(sql, parameter);
                    // If no rows were inserted, the method returns 0 without looking up an
                    // identity. Otherwise the row count is replaced by the identity value, so the
                    // caller gets the new ID, not the count.
                    if (result != 0)
                    {
                        // @@IDENTITY returns the last identity value generated on this connection's
                        // session, so inserts from other sessions do not affect it.
                        result=conn.Query<int>("select @@identity").Single();
                    }
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 查询最新ID
        /// </summary>
        /// <param name="tableName">表名</param>
        public static int insertReturnId(string tableName)
        {
            int result = 0;
            using (IDbConnection conn = sqlConnection())
            {
                try
                {
                    if (result == 0)
                    {
                        // ident_current reports the last identity value generated for the named
                        // table in any session, unlike @@identity above. The table name is passed
                        // as a parameter.
                        result = conn.Query<int>("select ident_current(@table)", new { table = tableName}).Single();
                    }
                }
                catch (Exception exp)
                {
                    LogHelper.WriteLog(exp);
                    throw exp;
                }
                finally
                {
                    conn.Dispose();
                    conn.Close();
                }
            }
            return result;
        }
    }
}
