/*
 * Runs SQL text and stored procedures over one SqlConnection, which is opened in the constructor
 * and shared by every call until Close. Each public method builds its command through Command,
 * executes it, and then clears the command's parameters, because a SqlParameter may belong to only
 * one collection and callers pass the same objects again. Results come back as DataTables,
 * scalars, row-count results or a Hashtable of output parameters. Nothing else closes the
 * connection, so the caller must call Close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace VueWebApi.Tools
{
    /// <summary>
    /// ADO.NET数据库操作:每个实例持有一个打开的连接(appSettings的DBServer),用完由Close关闭
    /// </summary>
    public class DataOperator
    {
        private SqlConnection conn;

        public DataOperator()
        {
            conn = new SqlConnection(ConfigurationManager.AppSettings["DBServer"]);
            conn.Open();
        }

        private SqlCommand Command(string sql, SqlParameter[] parameters, CommandType type = CommandType.Text)
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.CommandType = type;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        private DataSet Fill(SqlCommand cmd)
        {
            DataSet ds = new DataSet();
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                da.Fill(ds);
            }
            cmd.Parameters.Clear();
            return ds;
        }

        public DataTable getTable(string sql, params SqlParameter[] parameters)
        {
            DataSet ds = getdate(sql, parameters);
            // A statement that returns no result set, such as an UPDATE, gives an empty table
            // rather than null.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        public DataSet getdate(string sql, params SqlParameter[] parameters)
        {
            return Fill(Command(sql, parameters));
        }

        public int getCount(string sql, params SqlParameter[] parameters)
        {
            // No rows make ExecuteScalar return null, which converts to 0. A NULL first cell gives
            // DBNull, and Convert.ToInt32 throws InvalidCastException on that.
            return Convert.ToInt32(getObject(sql, parameters));
        }

        public object getObject(string sql, params SqlParameter[] parameters)
        {
            SqlCommand cmd = Command(sql, parameters);
            object result = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return result;
        }

        public bool executeSql(string sql, params SqlParameter[] parameters)
        {
            SqlCommand cmd = Command(sql, parameters);
            int rows = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            // Returns true only when at least one row changed. With SET NOCOUNT ON,
            // ExecuteNonQuery returns -1, so the result is false even when the statement succeeds.
            return rows > 0;
        }

        /// <summary>
        /// 在一个事务中依次执行,返回影响行数之和;出错回滚并抛出
        /// </summary>
        public int ExecuteSqlTran(List<string> list, params SqlParameter[] parameters)
        {
            int rows = 0;
            using (SqlTransaction tran = conn.BeginTransaction())
            {
                try
                {
                    // Every statement in the list gets the same parameters array, so all the
                    // statements share parameter names; the clear after each statement lets the
                    // next one add the parameters again. An empty list commits nothing and returns
                    // 0. Two UPDATEs changing 3 and 2 rows return 5.
                    foreach (string sql in list)
                    {
                        SqlCommand cmd = Command(sql, parameters);
                        cmd.Transaction = tran;
                        rows += cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }
                    tran.Commit();
                }
                catch
                {
                    // Rollback undoes every statement already run, and the original exception is
                    // rethrown with its stack trace.
                    tran.Rollback();
                    throw;
                }
            }
            return rows;
        }

        /// <summary>
        /// 执行存储过程,返回输出参数(参数名-值)
        /// </summary>
        public Hashtable executeProduct(string productName, params SqlParameter[] parameters)
        {
            SqlCommand cmd = Command(productName, parameters, CommandType.StoredProcedure);
            cmd.ExecuteNonQuery();
            return Outputs(cmd);
        }

        /// <summary>
        /// 执行存储过程,returnDt时先放结果表,最后放输出参数
        /// </summary>
        public ArrayList executeProduct(string productName, SqlParameter[] parameters, bool returnDt)
        {
            ArrayList list = new ArrayList();
            SqlCommand cmd = Command(productName, parameters, CommandType.StoredProcedure);
            if (returnDt)
            {
                DataTable dt = new DataTable();
                // Output parameters are filled only after the reader closes, so the using block
                // must end before Outputs reads them.
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
                list.Add(dt);
            }
            else
            {
                cmd.ExecuteNonQuery();
            }
            list.Add(Outputs(cmd));
            return list;
        }

        public bool ExecuteProduct(string productName, params SqlParameter[] parameters)
        {
            SqlCommand cmd = Command(productName, parameters, CommandType.StoredProcedure);
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            // Always returns true; a failure comes out as an exception from ExecuteNonQuery.
            return true;
        }

        public DataTable ExecuteProductData(string productName, params SqlParameter[] parameters)
        {
            List<DataTable> tables = ExecuteProductDataList(productName, parameters);
            // Only the procedure's first result set is returned, and a procedure with none gives
            // an empty table.
            return tables.Count > 0 ? tables[0] : new DataTable();
        }

        public List<DataTable> ExecuteProductDataList(string productName, params SqlParameter[] parameters)
        {
            DataSet ds = Fill(Command(productName, parameters, CommandType.StoredProcedure));
            List<DataTable> tables = new List<DataTable>();
            foreach (DataTable dt in ds.Tables)
            {
                tables.Add(dt);
            }
            return tables;
        }

        /// <summary>
        /// Collects each parameter whose direction is Output, InputOutput or ReturnValue, keyed by
        /// its ParameterName exactly as given. A procedure with none gives an empty table.
        /// </summary>
        private static Hashtable Outputs(SqlCommand cmd)
        {
            Hashtable outputs = new Hashtable();
            foreach (SqlParameter p in cmd.Parameters)
            {
                if (p.Direction != ParameterDirection.Input)
                {
                    outputs[p.ParameterName] = p.Value;
                }
            }
            cmd.Parameters.Clear();
            return outputs;
        }

        public void Close()
        {
            conn.Close();
        }
    }
}
