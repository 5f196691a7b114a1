/*
 * Both query methods bind @username, @createdate and @mesordercode and run nearly the same SQL
 * through Tools.DapperHelper.selectdata. They differ only in the reply. MesOrderPrintSearch adds
 * M.m_po and wraps the table in a GridMessage inside a ToMessage. MesOrderFastReportPrintSearch
 * puts the table straight into a PrintMessage. An empty result gives code "300" and null data in
 * both.
 */
using System;
using System.Collections.Generic;
using VueWebApi.Tools;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Dapper;

namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// Loads the production task steps of one work order for printing. dt, res, parameters,
    /// strProcName and listStr are shared across all requests; these queries read only their own
    /// locals.
    /// </summary>
    public class GridReportDAL
    {
        public static DataTable dt;
        public static bool res;
        public static SqlParameter[] parameters;
        public static string strProcName = "";
        public static List<SqlParameter> listStr = new List<SqlParameter>();
        /// <summary>
        /// Fills a local gidmes and mes, so each request gets its own reply objects and its own
        /// recordset reference.
        /// </summary>
        public static ToMessage MesOrderPrintSearch(string username,string mesordercode)
        {         
            ToMessage mes = new ToMessage();
            GridMessage gidmes = new GridMessage();
            string strsql = "";
            DynamicParameters myparameter = new DynamicParameters();
            // Left joins keep every step row of the order even when its order, route, material or
            // step record is missing. stepqrcode joins wo_code and stepcode with ';', so "WO1" and
            // "S01" give "WO1;S01". Under SQL Server's default null concatenation, a missing step
            // gives NULL.
            strsql = "select A.seq,A.wo_code,M.m_po,P.partcode,P.partname,P.partspec,R.name as routename,M.plan_qty as orderqty,@username as lm_user,@createdate as lm_date,\r\n                        B.stepcode,B.stepname,A.plan_qty,(case when A.good_qty=0 then '' end) as good_qty,(case when A.ng_qty=0 then '' end) as ng_qty,A.wo_code+';'+B.stepcode as stepqrcode    \r\n                        from TK_Wrk_Step A\r\n                        left join TK_Wrk_Man M on A.wo_code=M.wo_code\r\n                        left join TFlw_Rout R on A.route_code=R.code\r\n                        left join TMateriel_Info P on M.materiel_code=P.partcode\r\n                        left join TStep B on A.step_code=B.stepcode\r\n                        where A.wo_code=@mesordercode ";
            myparameter.Add("@username", username);
            // The timestamp is formatted with the server's current culture and returned in every
            // row as lm_date, and the user name is returned as lm_user.
            myparameter.Add("@createdate", System.DateTime.Now.ToString());
            myparameter.Add("@mesordercode", mesordercode);
            DataTable dt = Tools.DapperHelper.selectdata(strsql, myparameter);
            // Zero rows, for example an unknown work order code, returns "300" and null data
            // rather than an empty table.
            if (dt.Rows.Count > 0)
            {
                // The DataTable is handed to the caller inside GridMessage.recordset, and count
                // stays 0 whatever the row count.
                gidmes.recordset = dt;
                mes.code = "200";
                mes.count = 0;
                mes.Message = "查询成功！";
                mes.data = gidmes;
            }
            else
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = "无生产任务数据！";
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 查询生产任务打印数据
        /// </summary>
        /// <param name="username"></param>
        /// <param name="mesordercode"></param>
        /// <returns></returns>
        public static PrintMessage MesOrderFastReportPrintSearch(string username, string mesordercode)
        {
            string strsql = "";
            DynamicParameters myparameter = new DynamicParameters();
            PrintMessage mes = new PrintMessage();
            // Same query as MesOrderPrintSearch but without M.m_po, so a column change made to one
            // query is not carried over to the other.
            strsql = "select A.seq,A.wo_code,P.partcode,P.partname,P.partspec,R.name as routename,M.plan_qty as orderqty,@username as lm_user,@createdate as lm_date,\r\n                        B.stepcode,B.stepname,A.plan_qty,(case when A.good_qty=0 then '' end) as good_qty,(case when A.ng_qty=0 then '' end) as ng_qty,A.wo_code+';'+B.stepcode as stepqrcode    \r\n                        from TK_Wrk_Step A\r\n                        left join TK_Wrk_Man M on A.wo_code=M.wo_code\r\n                        left join TFlw_Rout R on A.route_code=R.code\r\n                        left join TMateriel_Info P on M.materiel_code=P.partcode\r\n                        left join TStep B on A.step_code=B.stepcode\r\n                        where A.wo_code=@mesordercode ";
            myparameter.Add("@username", username);
            // Like the other query, lm_date is the culture-formatted time of this call, not a
            // value stored in the tables.
            myparameter.Add("@createdate", System.DateTime.Now.ToString());
            myparameter.Add("@mesordercode", mesordercode);
            DataTable dt = Tools.DapperHelper.selectdata(strsql, myparameter);

            if (dt.Rows.Count > 0)
            {
                mes.code = "200";
                mes.Message = "查询成功！";
                // The table goes into data directly, with no GridMessage wrapper and no count
                // field.
                mes.data = dt ;
            }
            else
            {
                // An empty result is reported as "300" with null data, the same rule as
                // MesOrderPrintSearch.
                mes.code = "300";
                mes.Message = "无生产任务数据！";
                mes.data = null;
            }
            return mes;
        }
    }
}
