/*
 * Static wrappers that run SQL text and stored procedures through a DataOperator and report
 * failures to LogHelper. Every public method follows one pattern: it creates a new DataOperator,
 * passes its arguments to the matching DataOperator method, and calls Close in a finally block, so
 * no connection object is shared between calls or kept after one returns. Error handling differs
 * between overloads, so callers must check which one they call. The unparameterised GetTable,
 * GetData and the unparameterised ExecuteSql log and then return null or false. The paging methods
 * build a fixed parameter list for a named procedure and copy a row count back through an out
 * argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using VueWebApi.Tools;

namespace VueWebApi.Tools
{
    /// <summary>
    /// Has no fields or instance state. Every call stands alone, and two calls never share a
    /// DataOperator or a transaction.
    /// </summary>
    public class DBHelper
    {
        #region 参数化sql语句 常用操作
        /// <summary>
        /// Runs plain SQL text into a DataTable. A caller cannot tell a failed query from a
        /// successful one except by checking the result for null.
        /// </summary>
        public static DataTable GetTable(string sql)//执行SQl语句
        {
            // The variable is declared outside the try so that the finally block can reach it. It
            // stays null if the constructor throws, which is why Close is guarded by a null check.
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                // The finally block still runs after this return, so Close happens after getTable
                // has produced the table.
                return dbHelper.getTable(sql);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                // Swallows the exception after logging it. This differs from the parameterised
                // overload below, which rethrows.
                return null;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }

        /// <summary>
        /// The parameterised form of GetTable. With params, a call with no parameters binds to the
        /// single-argument overload above, not to this one.
        /// </summary>
        public static DataTable GetTable(string sql, params SqlParameter[] parameters)//执行SQl带参数语句
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                return dbHelper.getTable(sql, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                // Rethrown after logging, so a failure reaches the caller rather than becoming a
                // null result.
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }


        /// <summary>
        /// Returns a whole DataSet, so a batch or query that yields several result sets arrives as
        /// several tables.
        /// </summary>
        public static DataSet GetData(string sql, params SqlParameter[] parameters)//执行SQl带参数语句
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                // The DataOperator method used here is getdate, not getTable.
                return dbHelper.getdate(sql, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                // Like GetTable(sql), this logs the exception and returns null, even though it
                // takes parameters.
                return null;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }

        /// <summary>
        /// Returns whatever integer DataOperator.getCount gives for the SQL text.
        /// </summary>
        public static int GetCount(string sql)  //执行SQl语句
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                return dbHelper.getCount(sql);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                // Failure is logged and rethrown, as in the parameterised overload.
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }
        /// <summary>
        /// Sends a list of SQL statements, together with a single parameter array, to
        /// DataOperator.ExecuteSqlTran in one call and returns its integer result.
        /// </summary>
        public static int Executesqltran(List<String> list, params SqlParameter[] parameters)
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                // The whole list and the same parameters array are handed over together, so any
                // parameter used by several statements gets one shared value.
                return dbHelper.ExecuteSqlTran(list, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }
        /// <summary>
        /// The parameterised GetCount. On failure it logs and rethrows, like the plain overload.
        /// </summary>
        public static int GetCount(string sql, params SqlParameter[] parameters) //执行SQl带参数语句
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                return dbHelper.getCount(sql, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }

        /// <summary>
        /// Returns a single object from DataOperator.getObject. Callers must cast it themselves.
        /// </summary>
        public static object GetObject(string sql)  //执行SQl语句
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                return dbHelper.getObject(sql);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }

        /// <summary>
        /// The parameterised GetObject. It uses the same log-and-rethrow policy.
        /// </summary>
        public static object GetObject(string sql, params SqlParameter[] parameters) //执行SQl带参数语句
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                return dbHelper.getObject(sql, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }
        /// <summary>
        /// ins upt del
        /// </summary>
        public static bool ExecuteSql(string sql)    //执行SQl语句
        {
            // Meant for insert, update or delete text, as the summary says.
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                // The bool comes directly from DataOperator.executeSql.
                return dbHelper.executeSql(sql);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                // A thrown exception is logged and turned into false. So false covers both a
                // failed run and whatever false result executeSql itself can return.
                return false;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }
        /// <summary>
        /// ins upt del
        /// </summary>
        public static bool ExecuteSql(string sql, params SqlParameter[] parameters)    //执行SQl带参数语句
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                // Unlike the overload above, failures here are rethrown, not turned into false.
                return dbHelper.executeSql(sql, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }
        #endregion


        #region 存储过程操作
        /// <summary>
        /// Runs the stored procedure named by productName and returns the Hashtable built by
        /// DataOperator.executeProduct.
        /// </summary>
        public static Hashtable ExecuteProduct(string productName, params SqlParameter[] parameters)
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                // Calls the lower-case executeProduct with two arguments. ExecuteProductbool below
                // calls the upper-case ExecuteProduct, and executeProductList uses a
                // three-argument form.
                return dbHelper.executeProduct(productName, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }
        /// <summary>
        /// Runs a stored procedure and returns its result as one DataTable. The paging methods
        /// below reach the database through the DataOperator method of the same name.
        /// </summary>
        public static DataTable ExecuteProductData(string productName, params SqlParameter[] parameters)
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                return dbHelper.ExecuteProductData(productName, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                // Only the message text goes into the new Exception. A caller catching
                // SqlException or reading the inner exception will not find the original.
                throw new Exception(ex.Message);
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }
        /// <summary>
        /// Same as ExecuteProductData, but returns a list of DataTables from
        /// DataOperator.ExecuteProductDataList.
        /// </summary>
        public static List<DataTable> ExecuteProductDataList(string productName, params SqlParameter[] parameters)
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                return dbHelper.ExecuteProductDataList(productName, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                // As in ExecuteProductData, only the message survives the rethrow.
                throw new Exception(ex.Message);
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }

        /// <summary>
        /// The returnDt flag comes second in this signature but is passed third to
        /// DataOperator.executeProduct. Keep this order in mind when changing either side.
        /// </summary>
        public static ArrayList executeProductList(string produreName, bool returnDt, params SqlParameter[] parameters)
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                // A three-argument overload of executeProduct that returns an ArrayList.
                return dbHelper.executeProduct(produreName, parameters, returnDt);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw new Exception(ex.Message);
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }

        /// <summary>
        /// Returns the bool result of DataOperator.ExecuteProduct for the named procedure.
        /// </summary>
        public static bool ExecuteProductbool(string productName, params SqlParameter[] parameters)
        {
            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                return dbHelper.ExecuteProduct(productName, parameters);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                }
            }
        }
        #endregion


        #region 分页存储过程操作
        /// <summary>
        /// Calls the GetDataByPage procedure with the table name, field list, sort field, page
        /// size, page index, order type and filter, and returns one page of rows. The total count
        /// comes back through RecordCount.
        /// </summary>
        public static DataTable GetDataByPage(string tablename, string filename, string sortfilename, int PageSize, int PageIndex, int OrderType, string strWhere, out int RecordCount)
        {
            RecordCount = 0;
            // The parameters are addressed by position below. Indexes 0 to 7 must stay in this
            // order if the array changes.
            SqlParameter[] _params = { 
                                      new SqlParameter("@tblName",SqlDbType.VarChar,50),
                                      new SqlParameter("@strGetFields",SqlDbType.VarChar,1000),
                                      new SqlParameter("@fldName",SqlDbType.VarChar,255),
                                      new SqlParameter("@PageSize",SqlDbType.Int),
                                      new SqlParameter("@PageIndex",SqlDbType.Int),
                                      new SqlParameter("@OrderType",SqlDbType.Bit,1),  
                                      new SqlParameter("@strWhere",SqlDbType.VarChar,500),
                                      new SqlParameter("@RecordCount",SqlDbType.Int)
                                     };
            _params[0].Value = tablename;
            _params[1].Value = filename;
            _params[2].Value = sortfilename;
            _params[3].Value = PageSize;
            _params[4].Value = PageIndex;
            // OrderType is an int but is bound to a bit parameter of size 1.
            _params[5].Value = OrderType;
            _params[6].Value = strWhere;
            // Only @RecordCount is marked Output. It is the one value the procedure writes back.
            _params[7].Direction = ParameterDirection.Output;

            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                DataTable dt = dbHelper.ExecuteProductData("GetDataByPage", _params);
                // Read only after the procedure has run, because the output value is filled in by
                // the execution. The int cast needs the procedure to have set it: a DBNull value
                // would throw here, and the catch would log and rethrow.
                RecordCount = (int)_params[7].Value;
                return dt;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                    // Clears the local after closing. Nothing reads it afterwards.
                    dbHelper = null;
                }
            }
        }

        public static DataTable GetDataByPage_V2(string tablename, string filename, string sortfilename, int PageSize, int PageIndex, string strWhere, out int RecordCount)
        {
            RecordCount = 0;
            SqlParameter[] _params = { 
                                        new SqlParameter("@tblName",SqlDbType.VarChar,200),
                                        new SqlParameter("@strGetFields",SqlDbType.VarChar,500),
                                        new SqlParameter("@fldName",SqlDbType.VarChar,255),
                                        new SqlParameter("@PageSize",SqlDbType.Int),
                                        new SqlParameter("@PageIndex",SqlDbType.Int),
                                        new SqlParameter("@strWhere",SqlDbType.VarChar,500),
                                        new SqlParameter("@RecordCount",SqlDbType.Int),
                                        new SqlParameter("@TotalPage",SqlDbType.Int)
                                     };
            _params[0].Value = tablename;
            _params[1].Value = filename;
            _params[2].Value = sortfilename;
            _params[3].Value = PageSize;
            _params[4].Value = PageIndex;
            _params[5].Value = strWhere;
            // Because its direction is ReturnValue, this entry receives the procedure's RETURN
            // value, not a procedure parameter named @RecordCount. The total count must therefore
            // be what the procedure returns.
            _params[6].Direction = ParameterDirection.ReturnValue;      //仅适用于Int 型参数
            // @TotalPage is written back by the procedure, but this method only reads index 6.
            _params[7].Direction = ParameterDirection.Output;

            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                DataTable dt = dbHelper.ExecuteProductData("GetDataByPage_V2", _params);
                // The count is taken from the return-value slot, index 6, not from the @TotalPage
                // output at index 7.
                RecordCount = (int)_params[6].Value;
                return dt;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                    dbHelper = null;
                }
            }
        }

        //连表分页
        /// <summary>
        /// GetDataByPage_V2_Join 连表分页
        /// </summary>
        public static DataTable GetDataByPage_V2_Join(string tablename, string filename, string sortfilename, int PageSize, int PageIndex, string strWhere, out int RecordCount)
        {
            // Repeats GetDataByPage_V2 parameter for parameter. Only the procedure name differs,
            // and its larger @tblName size allows the joined table text used by this variant.
            RecordCount = 0;
            // The layout must match GetDataByPage_V2, because indexes 6 and 7 are read back in the
            // same way.
            SqlParameter[] _params = { 
                                        new SqlParameter("@tblName",SqlDbType.VarChar,200),
                                        new SqlParameter("@strGetFields",SqlDbType.VarChar,500),
                                        new SqlParameter("@fldName",SqlDbType.VarChar,255),
                                        new SqlParameter("@PageSize",SqlDbType.Int),
                                        new SqlParameter("@PageIndex",SqlDbType.Int),
                                        new SqlParameter("@strWhere",SqlDbType.VarChar,500),
                                        new SqlParameter("@RecordCount",SqlDbType.Int),
                                        new SqlParameter("@TotalPage",SqlDbType.Int)
                                     };
            _params[0].Value = tablename;
            _params[1].Value = filename;
            _params[2].Value = sortfilename;
            _params[3].Value = PageSize;
            _params[4].Value = PageIndex;
            _params[5].Value = strWhere;        //** 必须是严重符合正确语法的SQlServer语法和表名
            _params[6].Direction = ParameterDirection.ReturnValue;      //仅适用于Int 型参数
            _params[7].Direction = ParameterDirection.Output;

            DataOperator dbHelper = null;
            try
            {
                if (dbHelper == null)
                {
                    dbHelper = new DataOperator();
                }
                // The procedure name is the only place this method departs from GetDataByPage_V2.
                DataTable dt = dbHelper.ExecuteProductData("GetDataByPage_V2_Join", _params);
                // The same return-value rule applies: RecordCount is whatever the procedure
                // returns.
                RecordCount = (int)_params[6].Value;
                return dt;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
                throw ex;
            }
            finally
            {
                if (dbHelper != null)
                {
                    dbHelper.Close();
                    dbHelper = null;
                }
            }
        }

        #region 辅助字符串方法
        /// <summary>
        /// 获取sqlserver参数组数字符串
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static string ParametersStrGet(SqlParameter[] parameters)
        {
            // The doubled braces are escapes, so string.Format gives literal braces around the
            // list. For example, parameters @a=1 and @b=x give 参数:{@a:1,@b:x}.
            string modelValue = "参数:{{{0}}}";
            string paramValue = "";
            int i = 0;
            // A null array throws NullReferenceException here. An empty array skips the loop and
            // yields 参数:{}.
            foreach (SqlParameter p in parameters)
            {
                // i++ > 0 is false only for the first parameter, so commas go between entries and
                // never lead.
                if (i++ > 0) paramValue += ",";
                // p.Value is formatted with its default string form, so a null value shows as
                // nothing after the colon.
                paramValue += string.Format("{0}:{1}", p.ParameterName, p.Value);
            }
            // The joined list is inserted once into the template.
            return string.Format(modelValue, paramValue);
        }
        #endregion


        #endregion
    }
}
