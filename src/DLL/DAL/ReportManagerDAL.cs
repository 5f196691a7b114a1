/*
 * Builds and runs the SQL behind six shop-floor reports: outsourced-work records, team piece-rate
 * pay, per-person pay, defect details, defect totals and repair details. Each report is a static
 * method that returns a ToMessage. Every filtered report has two methods. The paged search passes
 * its SQL, parameters, sort column, direction and row range to DapperHelper.GetPageList. The
 * export runs the same joins with Chinese column headings through DapperHelper.selectdata, then
 * hands the DataTable to DownLoad.DataTableToExcel. Each filter that has a value adds an "and …"
 * clause and a matching Dapper parameter; the leading "and" is then cut off and the rest is
 * appended after a fixed "where". Any exception inside a method's try becomes code "300" carrying
 * the exception message.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;
using System.Linq;
using Dapper;
using VueWebApi.Tools;

namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// Holds only static members, so callers use the methods without creating an instance. Each
    /// method builds its own SQL, parameter set and result object in local variables.
    /// </summary>
    public class ReportManagerDAL
    {
        /// <summary>
        /// Because this field is static, one value is shared by every caller and every thread in
        /// the process.
        /// </summary>
        public static string strProcName = "";//存储过程.用来区分权限
        /// <summary>
        /// Static list, so all callers in the process see the same instance.
        /// </summary>
        public static List<SqlParameter> listStr = new List<SqlParameter>();
        /// <summary>
        /// Static, so one reference is shared across every request handled by the process.
        /// </summary>
        public static DataTable dt;
        public static bool res;
        /// <summary>
        /// Static array reference shared process-wide, like the fields above it.
        /// </summary>
        public static SqlParameter[] parameters;

        #region 委外报工记录报表
        /// <summary>
        /// 委外报工记录报表数据
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="suppername"></param>
        /// <param name="type"></param>
        /// <param name="receivopendate"></param>
        /// <param name="receivclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
		public static ToMessage OutSourceReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string suppername, string type,string receivopendate, string receivclosedate, int startNum, int endNum, string prop, string order)
        {
            // Result envelope returned in every case. On success, code is "200", count holds the
            // total from the pager and data holds the page rows as a list. On failure, code is
            // "300", count is 0 and data is null.
            ToMessage mes = new ToMessage();
            // Collects the values for the @-placeholders added below. User text reaches SQL Server
            // only as parameter values, never inside the SQL string.
            DynamicParameters dynamicParameters = new DynamicParameters();
            // Accumulates clauses that each start with "and " and end with a space, so they can be
            // chained in any order and the first "and" removed later.
            string where = "";
            string sql = "";
            try
            {
                // Both checks are needed because null and "" both mean "no filter". A
                // whitespace-only string still counts as a value and produces a LIKE clause.
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and M.partcode like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and M.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and M.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and S.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                if (suppername != "" && suppername != null)
                {
                    where += "and C.name like '%'+@suppername+'%' ";
                    dynamicParameters.Add("@suppername", suppername);
                }
                // Style is matched exactly rather than with LIKE. The date range below is applied
                // only inside this branch, so a date is ignored when no type is chosen.
                if (type != "" && type != null)
                {
                    where += "and A.style=@type ";
                    dynamicParameters.Add("@type", type);
                    switch (type)
                    {
                        // For "F" rows the range is checked against the sub-record's out_time, the
                        // column the SELECT labels as the issue time.
                        case "F":
                            // Only the opening date decides whether the range applies. The closing
                            // date is read only here, so the caller must send both together.
                            if (receivopendate != "" && receivopendate != null)
                            {
                                where += "and B.out_time between @receivopendate and @receivclosedate ";
                                // Appends midnight to the opening day and 23:59:59 to the closing
                                // day. With the same day in both, BETWEEN (inclusive at both ends)
                                // covers that whole day.
                                dynamicParameters.Add("@receivopendate", receivopendate + " 00:00:00");
                                dynamicParameters.Add("@receivclosedate", receivclosedate + " 23:59:59");
                            }
                            break;
                        // For "S" rows the range is checked against in_time, the receiving time,
                        // instead of out_time.
                        case "S":
                            if (receivopendate != "" && receivopendate != null)
                            {
                                where += "and B.in_time between @receivopendate and @receivclosedate ";
                                dynamicParameters.Add("@receivopendate", receivopendate + " 00:00:00");
                                dynamicParameters.Add("@receivclosedate", receivclosedate + " 23:59:59");
                            }
                            break;
                        // Any other type still filters on A.style but adds no date condition,
                        // because only F and S have a matching time column.
                        default:
                            break;
                    }
                }
                // With no filters, this placeholder keeps the SQL valid. After the cut below, the
                // query ends in "where  1=1 ", which matches every row.
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                // Set by GetPageList through its out parameter and copied into mes.count.
                int count = 0;
                // The inner join on TK_Wrk_OutRecordSub returns one row per sub-record, so a
                // header with several issue/receive entries appears several times. The left joins
                // keep rows whose material, step, supplier or user has no match, leaving those
                // columns null. The CASE turns style F or S into a label; any other code becomes
                // null.
                sql = @"select A.wo_code,M.partcode,M.partname,M.partspec,S.stepcode,S.stepname,C.code,C.name,(case when A.style='F' then '发料' when A.style='S' then '收料'  end) as style,
                            A.fqty,A.sqty,A.ng_qty,A.bad_qty,U.username as out_person,B.out_time,T.username as in_person,B.in_time   
                            from TK_Wrk_OutRecord A
                            inner join TK_Wrk_OutRecordSub B on A.id=B.m_id
                            left  join TMateriel_Info M on A.materiel_code=M.partcode
                            left  join TStep S on A.step_code=S.stepcode
                            left  join TCustomer C on A.wx_code=C.code
                            left  join TUser U on B.out_person=U.usercode
                            left  join TUser T on B.in_person=T.usercode 
                            where " + where;

                // prop and order (sort column and direction) and startNum/endNum (the row window)
                // go unchanged to GetPageList. This method does not check them. The filtered SQL
                // and its parameters go with them, so the count refers to the same filtered rows.
                System.Collections.Generic.IEnumerable<object> data = VueWebApi.Tools.DapperHelper.GetPageList<object>(sql, dynamicParameters, prop, order, startNum, endNum, out count);

                // Code "200" tells the caller the query ran; an empty page still counts as
                // success.
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                // Materialises the sequence so the envelope holds a concrete list before the
                // method returns.
                mes.data = data.ToList();
            }
            catch (Exception ex)
            {
                // The whole try block shares this handler, so a SQL error, a failed parameter or a
                // paging failure all produce the same "300" reply with the exception text.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 导出委外报工记录Excel报表
        /// </summary>
        /// <returns></returns>
        public static ToMessage OutSourceReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string suppername, string type, string receivopendate, string receivclosedate)
        {
            // Export counterpart of OutSourceReportSearch. The filters are the same, but there is
            // no paging or sort input, so every matching row is exported.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                // The filter clauses below repeat the paged search exactly. A change to one
                // method's filters has to be made in both, or the export will stop matching the
                // screen.
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and M.partcode like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and M.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and M.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and S.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                if (suppername != "" && suppername != null)
                {
                    where += "and C.name like '%'+@suppername+'%' ";
                    dynamicParameters.Add("@suppername", suppername);
                }
                // As in the paged search, the issue or receive date range applies only when type
                // is "F" or "S".
                if (type != "" && type != null)
                {
                    where += "and A.style=@type ";
                    dynamicParameters.Add("@type", type);
                    switch (type)
                    {
                        case "F":
                            if (receivopendate != "" && receivopendate != null)
                            {
                                where += "and B.out_time between @receivopendate and @receivclosedate ";
                                dynamicParameters.Add("@receivopendate", receivopendate + " 00:00:00");
                                dynamicParameters.Add("@receivclosedate", receivclosedate + " 23:59:59");
                            }
                            break;
                        case "S":
                            if (receivopendate != "" && receivopendate != null)
                            {
                                where += "and B.in_time between @receivopendate and @receivclosedate ";
                                dynamicParameters.Add("@receivopendate", receivopendate + " 00:00:00");
                                dynamicParameters.Add("@receivclosedate", receivclosedate + " 23:59:59");
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Same no-filter fallback as the paged search, so the WHERE is never left empty.
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                // Nothing assigns this again in the export, so mes.count is always 0 here.
                int count = 0;
                // Same joins and filters as the paged query, but each column is aliased to a
                // Chinese header that becomes the spreadsheet column title. Quoted aliases allow
                // non-identifier text.
                sql = @"select A.wo_code as '工单编号',M.partcode as '产品编码',M.partname as '产品名称',M.partspec as '产品规格',S.stepcode as '工序编码',S.stepname as '工序名称',
                            C.code as '外协供方编码',C.name as '外协供方名称',(case when A.style='F' then '发料' when A.style='S' then '收料'  end) as '操作类型',
                            A.fqty as '发料数量',A.sqty as '收料数量',A.ng_qty as '不良数量',A.bad_qty as '报废数量',U.username as '发料人员',B.out_time as '发料时间',
                            T.username as '收料人员',B.in_time as '收料时间'  
                            from TK_Wrk_OutRecord A
                            inner join TK_Wrk_OutRecordSub B on A.id=B.m_id
                            left  join TMateriel_Info M on A.materiel_code=M.partcode
                            left  join TStep S on A.step_code=S.stepcode
                            left  join TCustomer C on A.wx_code=C.code
                            left  join TUser U on B.out_person=U.usercode
                            left  join TUser T on B.in_person=T.usercode
                            where " + where;

                // selectdata returns every matching row as a DataTable; no row limit is applied.
                System.Data.DataTable data = VueWebApi.Tools.DapperHelper.selectdata(sql, dynamicParameters);
                // Gives the table a fixed name before conversion, whatever name selectdata set.
                data.TableName = "Table";
                // The second argument is the report title passed to the converter. The string it
                // returns goes to the caller as the data of the reply.
                string showTable = DownLoad.DataTableToExcel(data, "委外报工记录报表");

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                // For exports, data is the converter's string rather than rows.
                mes.data = showTable;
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

        #region 班组计件工资报表
        /// <summary>
        /// 班组计件工资报表数据
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="groupcode"></param>
        /// <param name="username"></param>
        /// <param name="operopendate"></param>
        /// <param name="operclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage GroupSalaryReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string groupcode,string username, string operopendate, string operclosedate, int startNum, int endNum, string prop, string order)
        {
            // Envelope for the team piece-rate report; filled the same way as the other paged
            // searches.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and M.partcode like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and M.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and M.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                // Step name is matched through alias T (TStep) in this query, not S, which here
                // means the price table TPrteEqp_Stad.
                if (stepname != "" && stepname != null)
                {
                    where += "and T.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                // The team code is an exact match against TGroup, so a code with no matching group
                // row gives no results.
                if (groupcode != "" && groupcode != null)
                {
                    where += "and G.group_code=@groupcode ";
                    dynamicParameters.Add("@groupcode", groupcode);
                }
                // Matches the display name of the user who last changed the record (A.lm_user
                // mapped through TUser), not the people who reported the work.
                if (username != "" && username != null)
                {
                    where += "and U.username like '%'+@username+'%' ";
                    dynamicParameters.Add("@username", username);
                }
                // Filters on report_date in the sub-record, so a header is included when any of
                // its sub-records falls in the range.
                if (operopendate != "" && operopendate != null)
                {
                    where += "and B.report_date between @operopendate and @operclosedate ";
                    dynamicParameters.Add("@operopendate", operopendate + " 00:00:00");
                    dynamicParameters.Add("@operclosedate", operclosedate + " 23:59:59");
                }
                // Same empty-filter guard and "and" cut as the other reports.
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                int count = 0;
                // Only steps whose TK_Wrk_Step row for the same work order has isend='Y' are
                // included, because of the inner join. The unit price comes from TPrteEqp_Stad,
                // matched on material, equipment, step, and the route and workshop of TK_Wrk_Man.
                // A missing price becomes 0, so usermoney = good_qty × unprice. For example, 40
                // good pieces at 0.5 give 20, and with no price row they give 0. DISTINCT removes
                // rows repeated by the joins; A.id stays in the output for the user lookup below.
                sql = @"select distinct A.id,A.wo_code,M.partcode,M.partname,M.partspec,T.stepcode,T.stepname,A.task_qty,G.group_code,G.group_name,A.good_qty,
                            isnull(S.unprice,0) as unprice,A.good_qty*isnull(S.unprice,0) as usermoney,U.username as lm_user,A.lm_date,B.report_date   
                            from TK_Wrk_Record A
                            inner join TK_Wrk_RecordSub B on A.id=B.m_id
                            inner join TK_Wrk_Step P on A.wo_code=P.wo_code and A.step_code=P.step_code and P.isend='Y'
                            left  join TK_Wrk_Man K on A.wo_code=K.wo_code
                            left  join TGroup G on B.usergroup_code=G.group_code
                            left  join TPrteEqp_Stad S on A.materiel_code=S.materiel_code and A.eqp_code=S.eqp_code and A.step_code=S.step_code and K.route_code=S.route_code and K.wkshp_code=S.wkspcode
                            left  join TMateriel_Info M on A.materiel_code=M.partcode
                            left  join TStep T on A.step_code=T.stepcode
                            left  join TUser U on A.lm_user=U.usercode 
                            where " + where;

                // Paging, sorting and counting go through GetPageList exactly as in the other
                // reports, over the DISTINCT result.
                System.Collections.Generic.IEnumerable<object> data = VueWebApi.Tools.DapperHelper.GetPageList<object>(sql, dynamicParameters, prop, order, startNum, endNum, out count);

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = data.ToList();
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
        /// 班组计件工资报表-查询报工人员
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ToMessage GroupSalaryReportSearchUser(string id)
        {
            // Returns the people who reported work under one record. The id is the A.id column
            // from GroupSalaryReportSearch rows.
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters dynamicParameters = new DynamicParameters();
            try
            {
                // Reads every sub-record whose m_id equals the record id. The inner join on TUser
                // drops sub-records whose report_person has no user row, and one user appears once
                // per sub-record.
                sql = @"select U.usercode,U.username   from TK_Wrk_RecordSub A
                        inner join TUser U on A.report_person=U.usercode
                        where m_id=@id";
                // id is passed as a string parameter and compared with m_id on the server.
                dynamicParameters.Add("@id", id);

                // Unpaged DataTable; count is never set on this success path.
                System.Data.DataTable data = VueWebApi.Tools.DapperHelper.selectdata(sql, dynamicParameters);

                mes.code = "200";
                mes.Message = "查询成功!";
                // The raw DataTable is returned without ToList, unlike the paged reports.
                mes.data = data;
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
        /// 导出班组计件工资Excel报表
        /// </summary>
        /// <returns></returns>
        public static ToMessage GroupSalaryReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string groupcode, string username, string operopendate, string operclosedate)
        {
            // Export of the team piece-rate report with the same filters as
            // GroupSalaryReportSearch and no paging.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and M.partcode like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and M.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and M.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and T.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                if (groupcode != "" && groupcode != null)
                {
                    where += "and G.group_code=@groupcode ";
                    dynamicParameters.Add("@groupcode", groupcode);
                }
                if (username != "" && username != null)
                {
                    where += "and U.username like '%'+@username+'%' ";
                    dynamicParameters.Add("@username", username);
                }
                // As in the paged version, only the opening date decides whether the report_date
                // range is applied.
                if (operopendate != "" && operopendate != null)
                {
                    where += "and B.report_date between @operopendate and @operclosedate ";
                    dynamicParameters.Add("@operopendate", operopendate + " 00:00:00");
                    dynamicParameters.Add("@operclosedate", operclosedate + " 23:59:59");
                }
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                int count = 0;
                // Same joins, price lookup and isend='Y' restriction as the paged query. The
                // export leaves out A.id, so DISTINCT here merges rows that differed only by
                // record id. The pay column is still good_qty × unit price, with a missing price
                // treated as 0.
                sql = @"select distinct A.wo_code as 工单编号,M.partcode as 产品编码,M.partname as 产品名称,M.partspec as 产品规格,
                            T.stepcode as 工序编码,T.stepname as 工序名称,A.task_qty as 任务数量,G.group_code as 班组编码,G.group_name as 班组名称,
                            A.good_qty as 报工数量,isnull(S.unprice,0) as 工序单价,A.good_qty*isnull(S.unprice,0) as 计件工资,U.username as 操作人员,A.lm_date as 操作时间,B.report_date as 报工时间 
                            from TK_Wrk_Record A
                            inner join TK_Wrk_RecordSub B on A.id=B.m_id
                            inner join TK_Wrk_Step P on A.wo_code=P.wo_code and A.step_code=P.step_code and P.isend='Y'
                            left  join TK_Wrk_Man K on A.wo_code=K.wo_code
                            left  join TGroup G on B.usergroup_code=G.group_code
                            left  join TPrteEqp_Stad S on A.materiel_code=S.materiel_code and A.eqp_code=S.eqp_code and A.step_code=S.step_code and K.route_code=S.route_code and K.wkshp_code=S.wkspcode
                            left  join TMateriel_Info M on A.materiel_code=M.partcode
                            left  join TStep T on A.step_code=T.stepcode
                            left  join TUser U on A.lm_user=U.usercode 
                            where " + where;

                // Loads all matching rows into a DataTable before conversion.
                System.Data.DataTable data = VueWebApi.Tools.DapperHelper.selectdata(sql, dynamicParameters);
                data.TableName = "Table";
                // Converted under the team piece-rate report title; the returned string is put
                // into mes.data.
                string showTable = DownLoad.DataTableToExcel(data, "班组计件工资报表");

                mes.code = "200";
                mes.Message = "查询成功!";
                // Still 0, because the export never counts rows.
                mes.count = count;
                mes.data = showTable;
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

        #region 人员工资明细报表
        /// <summary>
        /// 人员工资明细报表数据
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="groupcode"></param>
        /// <param name="reportname"></param>
        /// <param name="reportopendate"></param>
        /// <param name="reportclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage PeopleSalaryReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string groupcode, string reportname, string reportopendate, string reportclosedate, int startNum, int endNum, string prop, string order)
        {
            // Envelope for the per-person pay report, which reads approved-work rows from
            // TK_WorkRecord_Verify.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                // Product code is matched against A.partnumber on the verify table itself, so the
                // filter works even when the material has no TMateriel_Info row.
                if (partcode != "" && partcode != null)
                {
                    where += "and A.partnumber like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                // Name and spec come from the left-joined material table B. When they are used as
                // filters, rows without a material match drop out, because a null LIKE is never
                // true.
                if (partname != "" && partname != null)
                {
                    where += "and B.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and B.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and S.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                // The team filter uses the reporting user's own usergroup_code in TUser, not a
                // group stored on the work row.
                if (groupcode != "" && groupcode != null)
                {
                    where += "and U.usergroup_code=@groupcode ";
                    dynamicParameters.Add("@groupcode", groupcode);
                }
                // reportname matches the TUser display name of the verify row's usercode.
                if (reportname != "" && reportname != null)
                {
                    where += "and U.username like '%'+@reportname+'%' ";
                    dynamicParameters.Add("@reportname", reportname);
                }
                // The date range is checked against the verify row's report_date.
                if (reportopendate != "" && reportopendate != null)
                {
                    where += "and A.report_date between @reportopendate and @reportclosedate ";
                    dynamicParameters.Add("@reportopendate", reportopendate + " 00:00:00");
                    dynamicParameters.Add("@reportclosedate", reportclosedate + " 23:59:59");
                }
                // Same empty-filter placeholder and three-character cut as the other searches.
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                int count = 0;
                // Pay is calculated per row as report_qty × unprice − bad_money, with a null price
                // or null deduction treated as 0. For example, 100 pieces at 0.3 with a 5
                // deduction give 25, and a row with no price gives −bad_money. partnumber is
                // aliased to partcode so the columns match the other reports.
                sql = @"select A.wo_code,A.partnumber as partcode,B.partname,B.partspec,S.stepcode,S.stepname,
                           A.task_qty,A.report_qty,isnull(A.unprice,0) as unprice,
                           A.report_qty*isnull(A.unprice,0)-isnull(A.bad_money,0) as moneys,U.username,A.report_date   
                           from TK_WorkRecord_Verify A
                           left join TMateriel_Info B on A.partnumber=B.partcode
                           left join TStep S on A.step_code=S.stepcode
                           left join TUser U on A.usercode=U.usercode where " + where;

                // The per-person rows are paged and counted by GetPageList like every other paged
                // report here.
                System.Collections.Generic.IEnumerable<object> data = VueWebApi.Tools.DapperHelper.GetPageList<object>(sql, dynamicParameters, prop, order, startNum, endNum, out count);

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = data.ToList();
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
        /// 导出人员工资明细Excel报表
        /// </summary>
        /// <returns></returns>
        public static ToMessage PeopleSalaryReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string groupcode, string reportname, string reportopendate, string reportclosedate)
        {
            // Export of the per-person pay report using the same filters and pay formula, with all
            // rows returned.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                // Same partnumber match as the paged search, so the export and the screen pick the
                // same rows.
                if (partcode != "" && partcode != null)
                {
                    where += "and A.partnumber like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and B.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and B.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and S.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                if (groupcode != "" && groupcode != null)
                {
                    where += "and U.usergroup_code=@groupcode ";
                    dynamicParameters.Add("@groupcode", groupcode);
                }
                if (reportname != "" && reportname != null)
                {
                    where += "and U.username like '%'+@reportname+'%' ";
                    dynamicParameters.Add("@reportname", reportname);
                }
                if (reportopendate != "" && reportopendate != null)
                {
                    where += "and A.report_date between @reportopendate and @reportclosedate ";
                    dynamicParameters.Add("@reportopendate", reportopendate + " 00:00:00");
                    dynamicParameters.Add("@reportclosedate", reportclosedate + " 23:59:59");
                }
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                int count = 0;
                // Chinese headers replace the field names; the pay column uses the same formula,
                // report_qty × price − deduction, with nulls treated as 0.
                sql = @"select A.wo_code as 工单编号,A.partnumber as 产品编码,B.partname as 产品名称,B.partspec as 产品规格,S.stepcode as 工序编码,S.stepname as 工序名称,
                            A.task_qty as 任务数量,A.report_qty as 报工数量,isnull(A.unprice,0) as 工序单价,
                            A.report_qty*isnull(A.unprice,0)-isnull(A.bad_money,0) as 计件工资,U.username as 报工人员,A.report_date as 报工时间   
                            from TK_WorkRecord_Verify A
                            left join TMateriel_Info B on A.partnumber=B.partcode
                            left join TStep S on A.step_code=S.stepcode
                            left join TUser U on A.usercode=U.usercode where " + where;

                // Full filtered result, not paged.
                System.Data.DataTable data = VueWebApi.Tools.DapperHelper.selectdata(sql, dynamicParameters);
                data.TableName = "Table";
                // Converted under the per-person pay report title.
                string showTable = DownLoad.DataTableToExcel(data, "人员工资明细报表");

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = showTable;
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

        #region 不良缺陷明细报表
        /// <summary>
        /// 不良缺陷明细报表数据
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="defectcode"></param>
        /// <param name="defectname"></param>
        /// <param name="reportname"></param>
        /// <param name="reportopendate"></param>
        /// <param name="reportclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
		public static ToMessage DefectDetailsReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string defectcode,string defectname, string reportname, string reportopendate, string reportclosedate, int startNum, int endNum, string prop, string order)
        {
            // Envelope for the defect detail report, which reads CSR_WorkRecord_Defect rows.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and M.partcode like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and M.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and M.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and T.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                // Defect code is a contains-match through TDefect (alias F), so a short code can
                // also match longer codes that contain it.
                if (defectcode != "" && defectcode != null)
                {
                    where += "and F.code like '%'+@defectcode+'%' ";
                    dynamicParameters.Add("@defectcode", defectcode);
                }
                if (defectname != "" && defectname != null)
                {
                    where += "and F.name like '%'+@defectname+'%' ";
                    dynamicParameters.Add("@defectname", defectname);
                }
                // reportname matches the user who recorded the defect (A.lm_user), not a separate
                // reporter field.
                if (reportname != "" && reportname != null)
                {
                    where += "and U.username like '%'+@reportname+'%' ";
                    dynamicParameters.Add("@reportname", reportname);
                }
                // The date range is checked against A.lm_date, the time the defect row was
                // recorded.
                if (reportopendate != "" && reportopendate != null)
                {
                    where += "and A.lm_date between @reportopendate and @reportclosedate ";
                    dynamicParameters.Add("@reportopendate", reportopendate + " 00:00:00");
                    dynamicParameters.Add("@reportclosedate", reportclosedate + " 23:59:59");
                }
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                int count = 0;
                // The inner join on TK_Wrk_Step keeps only defects whose work order and step have
                // a step row, and gives plan_qty. The paged version returns A.style as the raw
                // code; only the export maps B and S to labels.
                sql = @"select A.wo_code,M.partcode,M.partname,M.partspec,T.stepcode,T.stepname,P.plan_qty,A.defect_qty,
                            F.code as defect_code,F.name as defect_name,A.style,U.username as lm_user,A.lm_date   
                            from CSR_WorkRecord_Defect A
                            inner join TK_Wrk_Step P on A.wo_code=P.wo_code and A.step_code=P.step_code 
                            left  join TMateriel_Info M on A.partnumber=M.partcode
                            left  join TStep T on A.step_code=T.stepcode
                            left  join TDefect F on A.defect_code=F.code
                            left  join TUser U on A.lm_user=U.usercode
                            where " + where;

                // Same paged retrieval through GetPageList as the other reports.
                System.Collections.Generic.IEnumerable<object> data = VueWebApi.Tools.DapperHelper.GetPageList<object>(sql, dynamicParameters, prop, order, startNum, endNum, out count);

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = data.ToList();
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
        /// 导出不良缺陷明细Excel报表
        /// </summary>
        /// <returns></returns>
        public static ToMessage DefectDetailsReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string defectcode, string defectname, string reportname, string reportopendate, string reportclosedate)
        {
            // Export of the defect detail report; filters match DefectDetailsReportSearch.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and M.partcode like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and M.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and M.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and T.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                // Like the paged search, this filters on the TDefect code through the left join,
                // so defects without a TDefect row are dropped when this filter is used.
                if (defectcode != "" && defectcode != null)
                {
                    where += "and F.code like '%'+@defectcode+'%' ";
                    dynamicParameters.Add("@defectcode", defectcode);
                }
                if (defectname != "" && defectname != null)
                {
                    where += "and F.name like '%'+@defectname+'%' ";
                    dynamicParameters.Add("@defectname", defectname);
                }
                if (reportname != "" && reportname != null)
                {
                    where += "and U.username like '%'+@reportname+'%' ";
                    dynamicParameters.Add("@reportname", reportname);
                }
                if (reportopendate != "" && reportopendate != null)
                {
                    where += "and A.lm_date between @reportopendate and @reportclosedate ";
                    dynamicParameters.Add("@reportopendate", reportopendate + " 00:00:00");
                    dynamicParameters.Add("@reportclosedate", reportclosedate + " 23:59:59");
                }
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                int count = 0;
                // The CASE turns style B and S into labels in the export; any other style code
                // becomes null. plan_qty is exported under the task-quantity heading.
                sql = @"select A.wo_code as 工单编号,M.partcode as 产品编码,M.partname as 产品名称,M.partspec as 产品规格,T.stepcode as 工序编码,
                            T.stepname as 工序名称,P.plan_qty as 任务数量,A.defect_qty as 不良数量,F.code as 缺陷代码,F.name as 缺陷名称,
                            (case when A.style='B' then '报工' when A.style='S' then '收料'  end) as '操作类型',U.username as 操作人员,A.lm_date as 操作时间  
                            from CSR_WorkRecord_Defect A
                            inner join TK_Wrk_Step P on A.wo_code=P.wo_code and A.step_code=P.step_code 
                            left  join TMateriel_Info M on A.partnumber=M.partcode
                            left  join TStep T on A.step_code=T.stepcode
                            left  join TDefect F on A.defect_code=F.code
                            left  join TUser U on A.lm_user=U.usercode
                            where " + where;

                // Every matching defect row is loaded for the spreadsheet.
                System.Data.DataTable data = VueWebApi.Tools.DapperHelper.selectdata(sql, dynamicParameters);
                data.TableName = "Table";
                // Titled as the defect detail report when converted.
                string showTable = DownLoad.DataTableToExcel(data, "不良明细报表");

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = showTable;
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
        /// 不良缺陷统计报表数据
        /// </summary>
        /// <returns></returns>
        public static ToMessage QuaneryDefectReportSearch()
        {
            // Defect totals with no filters: one row per defect type, counted over the whole
            // defect table.
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters dynamicParameters = new DynamicParameters();
            try
            {
                // Counts defect rows per TDefect code and name, then sorts the largest count
                // first. Grouping is by code and name. Because of the left join, all rows whose
                // code has no TDefect entry fall into one group with a null name. The outer select
                // returns only the count and the name.
                sql = @"select AA.cont,AA.name  from (
                        select count(*) cont,F.name   from CSR_WorkRecord_Defect  A
                        left  join TDefect F on A.defect_code=F.code
                        group by F.code,F.name
                        ) as AA order by AA.cont desc";

                // selecttable runs the SQL with no parameter object, since the query has no
                // placeholders.
                System.Data.DataTable data = VueWebApi.Tools.DapperHelper.selecttable(sql);

                mes.code = "200";
                mes.Message = "查询成功!";
                // The DataTable is returned as data; count is left untouched on success.
                mes.data = data;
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

        #region 维修明细报表
        /// <summary>
        /// 维修明细报表数据
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stepname"></param>
        /// <param name="style"></param>
        /// <param name="defectname"></param>
        /// <param name="repairname"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MaintenanceDetailsReportSearch(string wocode, string partcode, string partname, string partspec, string stepname, string style, string defectname, string repairname, string repairopendate, string repairclosedate, int startNum, int endNum, string prop, string order)
        {
            // Envelope for the repair detail report. Its filters work on the derived table AA
            // rather than on the base tables.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                // All clauses use alias AA, because the WHERE is applied outside the subquery that
                // builds the joined and computed columns.
                if (wocode != "" && wocode != null)
                {
                    where += "and AA.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and AA.partcode like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and AA.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and AA.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and AA.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                // AA.style is the raw style column of the subquery, not the label from the outer
                // CASE, so the caller must send the stored code, for example B or S.
                if (style != "" && style != null)
                {
                    where += "and AA.style=@style ";
                    dynamicParameters.Add("@style", style);
                }
                // Filters on the joined defect-name list built in the subquery, so any one name in
                // the comma-separated list can match.
                if (defectname != "" && defectname != null)
                {
                    where += "and AA.defect_name like '%'+@defectname+'%' ";
                    dynamicParameters.Add("@defectname", defectname);
                }
                // AA.lm_user already holds TUser.username from the subquery, so this matches the
                // display name of the person who did the repair.
                if (repairname != "" && repairname != null)
                {
                    where += "and AA.lm_user like '%'+@repairname+'%' ";
                    dynamicParameters.Add("@repairname", repairname);
                }
                // Checked against the handle row's lm_date, carried through the subquery
                // unchanged.
                if (repairopendate != "" && repairopendate != null)
                {
                    where += "and AA.lm_date between @repairopendate and @repairclosedate ";
                    dynamicParameters.Add("@repairopendate", repairopendate + " 00:00:00");
                    dynamicParameters.Add("@repairclosedate", repairclosedate + " 23:59:59");
                }
                // Same empty-filter guard and "and" cut, applied to AA-based clauses.
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                int count = 0;
                // A handle row stores several defect codes as one comma-separated string. The
                // STUFF/FOR XML PATH subquery turns it into a name list. Each TDefect code, with
                // trailing spaces removed, is wrapped in commas and searched for in the stored
                // string, also wrapped in commas. This stops code D1 from matching D10. Matches
                // are ordered by their position in the string, and STUFF removes the first comma.
                // For example, "D2,D1" becomes ",D2,D1,", D2 is found at 1 and D1 at 4, so the
                // result is "name2,name1".
                sql = @"select AA.wo_code,AA.partcode,AA.partname,AA.partspec,AA.stepcode,AA.stepname,(case when AA.style='B' then '报工' when AA.style='S' then '收料' end) as style,
                            AA.plan_qty,AA.repair_qty,AA.bad_qty,AA.defect_code,AA.defect_name,AA.lm_user,AA.lm_date
                            from(
                            select F.wo_code,M.partcode,M.partname,M.partspec,S.stepcode,S.stepname,F.style,P.plan_qty,F.repair_qty,F.bad_qty,F.defect_code,
                            defect_name = STUFF(( SELECT ',' + T.name
                            FROM TDefect as T
                            where PATINDEX('%,' + RTRIM(T.code) + ',%',',' + F.defect_code + ',')>0
                            ORDER BY PATINDEX('%,' + RTRIM(T.code) + ',%',',' + F.defect_code + ',')
                            FOR XML PATH('')), 1, 1,''),U.username as lm_user,F.lm_date
                            from CSR_WorkRecord_DefectHandle as F
                            inner join TK_Wrk_Step P on F.wo_code=P.wo_code and F.step_code=P.step_code 
                            left  join TMateriel_Info M on F.partnumber=M.partcode
                            left  join TStep S on F.step_code=S.stepcode
                            left  join TUser U on F.lm_user=U.usercode
                            ) as AA
                            where " + where;

                // GetPageList pages the outer query. The sort column in prop must therefore be one
                // of the outer column names, such as defect_name or lm_date.
                System.Collections.Generic.IEnumerable<object> data = VueWebApi.Tools.DapperHelper.GetPageList<object>(sql, dynamicParameters, prop, order, startNum, endNum, out count);

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = data.ToList();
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
        /// 导出维修明细Excel报表
        /// </summary>
        /// <returns></returns>
        public static ToMessage MaintenanceDetailsReportExcelSearch(string wocode, string partcode, string partname, string partspec, string stepname, string style, string defectname, string repairname, string repairopendate, string repairclosedate)
        {
            // Export of the repair detail report with the same AA-based filters and no paging.
            ToMessage mes = new ToMessage();
            DynamicParameters dynamicParameters = new DynamicParameters();
            string where = "";
            string sql = "";
            try
            {
                if (wocode != "" && wocode != null)
                {
                    where += "and AA.wo_code like '%'+@wocode+'%' ";
                    dynamicParameters.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and AA.partcode like '%'+@partcode+'%' ";
                    dynamicParameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and AA.partname like '%'+@partname+'%' ";
                    dynamicParameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    where += "and AA.partspec like '%'+@partspec+'%' ";
                    dynamicParameters.Add("@partspec", partspec);
                }
                if (stepname != "" && stepname != null)
                {
                    where += "and AA.stepname like '%'+@stepname+'%' ";
                    dynamicParameters.Add("@stepname", stepname);
                }
                // As in the paged search, this compares the stored style code, not the displayed
                // label.
                if (style != "" && style != null)
                {
                    where += "and AA.style=@style ";
                    dynamicParameters.Add("@style", style);
                }
                if (defectname != "" && defectname != null)
                {
                    where += "and AA.defect_name like '%'+@defectname+'%' ";
                    dynamicParameters.Add("@defectname", defectname);
                }
                if (repairname != "" && repairname != null)
                {
                    where += "and AA.lm_user like '%'+@repairname+'%' ";
                    dynamicParameters.Add("@repairname", repairname);
                }
                if (repairopendate != "" && repairopendate != null)
                {
                    where += "and AA.lm_date between @repairopendate and @repairclosedate ";
                    dynamicParameters.Add("@repairopendate", repairopendate + " 00:00:00");
                    dynamicParameters.Add("@repairclosedate", repairclosedate + " 23:59:59");
                }
                if (where == "")
                {
                    where = "and 1=1 ";
                }
                where = where.Substring(3);
                int count = 0;
                // Same defect-name concatenation subquery as the paged report. The export leaves
                // out stepcode's raw defect_code column and keeps only the joined names under the
                // Chinese headings.
                sql = @"select AA.wo_code as 工单编号,AA.partcode as 产品编码,AA.partname as 产品名称,AA.partspec as 产品规格,AA.stepcode as 工序编码,AA.stepname as 工序名称,
                            (case when AA.style='B' then '报工' when AA.style='S' then '收料' end) as 操作类型,
                            AA.plan_qty as 任务数量,AA.repair_qty as 维修数量,AA.bad_qty as 报废数量,AA.defect_name as 缺陷名称,AA.lm_user as 维修人员,AA.lm_date as 维修时间
                            from(
                            select F.wo_code,M.partcode,M.partname,M.partspec,S.stepcode,S.stepname,F.style,P.plan_qty,F.repair_qty,F.bad_qty,F.defect_code,
                            defect_name = STUFF(( SELECT ',' + T.name
                            FROM TDefect as T
                            where PATINDEX('%,' + RTRIM(T.code) + ',%',',' + F.defect_code + ',')>0
                            ORDER BY PATINDEX('%,' + RTRIM(T.code) + ',%',',' + F.defect_code + ',')
                            FOR XML PATH('')), 1, 1,''),U.username as lm_user,F.lm_date
                            from CSR_WorkRecord_DefectHandle as F
                            inner join TK_Wrk_Step P on F.wo_code=P.wo_code and F.step_code=P.step_code 
                            left  join TMateriel_Info M on F.partnumber=M.partcode
                            left  join TStep S on F.step_code=S.stepcode
                            left  join TUser U on F.lm_user=U.usercode
                            ) as AA
                            where " + where;

                // Loads the full filtered repair list into a DataTable.
                System.Data.DataTable data = VueWebApi.Tools.DapperHelper.selectdata(sql, dynamicParameters);
                data.TableName = "Table";
                // Converted under the repair detail report title; the returned string becomes the
                // reply's data.
                string showTable = DownLoad.DataTableToExcel(data, "维修明细报表");

                mes.code = "200";
                mes.Message = "查询成功!";
                // Always 0 for this export, because the count is never filled.
                mes.count = count;
                mes.data = showTable;
            }
            catch (Exception ex)
            {
                // Same failure reply as every other method: code "300", the exception message, no
                // data.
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
