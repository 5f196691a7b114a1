/*
 * Backs a set of kanban board screens. It serves a workshop list, four production line panels
 * (open work orders with their steps, open orders ranked by deadline, today's top output and
 * defect counts for the last week), purchase and warehouse panels that read fixed database views,
 * and workshop announcements. Each method builds its SQL and runs it through DapperHelper:
 * selectdata with DynamicParameters, selectlist with an anonymous object whose shopcode array
 * feeds an IN list, or selecttable with no parameters. Every result is wrapped in a ToMessage with
 * code "200" on success, or "300" with the exception text, count 0 and null data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using Dapper;
using VueWebApi.Tools;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using VueWebApi.DDKanBanModel;

namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// Each method fills and returns its own ToMessage, so concurrent requests do not share one
    /// result object.
    /// </summary>
    public class KanBanManagerentDAL
    {
        /// <summary>
        /// These static fields hold one value for all requests in the process. The query methods
        /// below use locals of their own, and the local DataTable named res in several of them
        /// hides the static bool res.
        /// </summary>
        public static DataTable dt;
        public static bool res = new bool();
        public static SqlParameter[] parameters;
        public static string strProcName = "";
        public static List<SqlParameter> listStr = new List<SqlParameter>();


        /// <summary>
        /// 车间看板查询车间
        /// </summary>
        public static ToMessage ShopSearch()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            string where = "";
            DynamicParameters p = new DynamicParameters();
            try
            {
                // Workshops are organizations that are not soft-deleted and whose description is
                // 'W'. LineSearchTopRightData uses the same 'W' marker when it joins workshops.
                sql = "select org_code ,org_name from TOrganization where is_delete='0' and description='W'";
                // The query takes no parameters, so the empty DynamicParameters is passed only to
                // fit selectdata's signature.
                DataTable res = DapperHelper.selectdata(sql, p);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 产线看板上方左数据
        /// </summary>
        public static ToMessage LineSearchTopLeftData(string shopcode)
        {
            ToMessage mes = new ToMessage();
            string sql0 = "";
            List<ShopTopLeft> listmodel = new List<ShopTopLeft>(); 
            
            DynamicParameters p = new DynamicParameters();
            try
            {
                // A null or empty shop code is refused. The other shop-filtered methods call
                // Split directly, so a null code there throws.
                if (shopcode != null && shopcode != "")
                {
                    // RemoveEmptyEntries drops blank pieces, so "W01,,W02," yields the two codes
                    // W01 and W02. The array is later passed as the value bound to @shopcode.
                    string[] shopcodeArry = Array.ConvertAll<string, string>(shopcode.Split(new[] { ',' }
                   , StringSplitOptions.RemoveEmptyEntries), s => s.ToString());
                    // Selects work orders in the chosen workshops that are neither CLOSED nor NEW
                    // and have a style 'S' record at step_seq '1'. Good, ng and bad totals are
                    // summed from their end steps (isend='Y'). The outer filter keeps only
                    // unfinished orders. For example, plan 100 with good 60, ng 5 and bad 5 gives
                    // 70 < 100, so the order is kept, while 100 or more drops it. An order with no
                    // end-step rows has NULL sums, the comparison is not true, and the order is
                    // left out.
                    sql0 = @"select *  from ( 
                                    select distinct E.saleOrderCode,A.wo_code,P.plan_qty,M.partcode,M.partname,M.partspec,T.name as uomname,S.good_qty,S.ng_qty,S.bad_qty   from TK_Wrk_Record A
                                    inner join TK_Wrk_Man P on A.wo_code=P.wo_code
                                    left join TMateriel_Info M on P.materiel_code=M.partcode
                                    left join TUom T on M.uom_code=T.code 
                                    left join TKimp_Ewo E on P.m_po=E.wo and P.sourceid=E.id
                                    left join (
                                      select wo_code,sum(good_qty) as good_qty,sum(ng_qty) as ng_qty,sum(bad_qty) as bad_qty  from TK_Wrk_Step where isend='Y' group by wo_code
                                    ) S on P.wo_code=S.wo_code
                                    where P.status<>'CLOSED' and P.status<>'NEW' and P.wkshp_code in @shopcode and A.style='S' and A.step_seq='1'
                                    ) as AA where AA.plan_qty>(AA.good_qty+aa.bad_qty+AA.ng_qty)";
                    DataTable ss = DapperHelper.selectlist(sql0, new { shopcode = shopcodeArry.ToArray() });
                    if (ss.Rows.Count > 0)
                    {
                        for (int i = 0; i < ss.Rows.Count; i++)
                        {
                            // DataTable column lookup falls back to a case-insensitive match, so
                            // "SALEORDERCODE" finds the saleOrderCode column. DBNull.ToString()
                            // gives "", so NULL columns become empty strings.
                            string salecode = ss.Rows[i]["SALEORDERCODE"].ToString();
                            string wocode = ss.Rows[i]["WO_CODE"].ToString();
                            string planqty = ss.Rows[i]["PLAN_QTY"].ToString();
                            string partnumber = ss.Rows[i]["PARTCODE"].ToString();
                            string partname = ss.Rows[i]["PARTNAME"].ToString();
                            string partspec = ss.Rows[i]["PARTSPEC"].ToString();
                            string uomname = ss.Rows[i]["UOMNAME"].ToString();

                            // Builds a two-level tree: one ShopTopLeft node per work order, with
                            // its production steps as TreeTwo children.
                            ShopTopLeft topmodel = new ShopTopLeft();
                            topmodel.saleordercode = salecode;
                            topmodel.workcode = wocode;
                            topmodel.qty = planqty;
                            topmodel.partnumber = partnumber;
                            topmodel.partname = partname;
                            topmodel.partspec = partspec;
                            topmodel.uom = uomname;
                            topmodel.children = new List<TreeTwo>();

                            // This query has no ORDER BY, so the children keep whatever step order
                            // the database returns.
                            sql0 = @"select A.seq,T.stepcode,T.stepname,A.plan_qty,A.good_qty,A.ng_qty,A.status  
                                            from TK_Wrk_Step A
                                            left join TStep T on A.step_code=T.stepcode
                                            where A.wo_code=@wo_code";
                            // The same DynamicParameters object is reused on every pass. Dapper
                            // keys parameters by name, so adding @wo_code again replaces the
                            // previous order's code.
                            p.Add("@wo_code", wocode);
                            // Runs one step query per work order, so the number of database round
                            // trips grows with the number of open orders.
                            DataTable stepdata = DapperHelper.selectdata(sql0, p);
                            for (int j=0;j<stepdata.Rows.Count;j++)
                            {
                                string stepseq = stepdata.Rows[j]["SEQ"].ToString();
                                string stepcode = stepdata.Rows[j]["STEPCODE"].ToString();
                                string stepname = stepdata.Rows[j]["STEPNAME"].ToString();
                                string sqplanqty = stepdata.Rows[j]["PLAN_QTY"].ToString();
                                string goodqty = stepdata.Rows[j]["GOOD_QTY"].ToString();
                                string ngqty = stepdata.Rows[j]["NG_QTY"].ToString();
                                string status = stepdata.Rows[j]["STATUS"].ToString();
                                TreeTwo twomodel = new TreeTwo();
                                twomodel.stepseq = stepseq;
                                twomodel.stepcode = stepcode;
                                twomodel.stepname = stepname;
                                twomodel.planqty = sqplanqty;
                                twomodel.goodqty = goodqty;
                                twomodel.ngqty = ngqty;
                                twomodel.status = status;
                                topmodel.children.Add(twomodel);
                            }
                            listmodel.Add(topmodel);
                        }
                        // Success is reported only when at least one order matched. The other
                        // methods return "200" even when their table is empty.
                        mes.code = "200";
                        mes.Message = "查询成功!";
                        mes.data = listmodel;
                    }
                    else
                    {
                        // No matching orders is reported as code "300" with a message and null
                        // data, so a caller cannot tell it from a failure by code alone.
                        mes.code = "300";
                        mes.Message = "当前车间下无在生产任务!";
                        mes.data = null;
                    }
                }
                else
                {
                    // The shop code was null or empty, so no query is run.
                    mes.code = "300";
                    mes.Message = "车间参数不能为空!";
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

        /// <summary>
        /// 产线看板下方左数据
        /// </summary>
        public static ToMessage LineSearchBottomLeftData(string shopcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters p = new DynamicParameters();
            // The split runs before the try block. An exception here reaches the caller instead of
            // becoming a "300" message.
            string[] shopcodeArry = Array.ConvertAll<string, string>(shopcode.Split(new[] { ',' }
            , StringSplitOptions.RemoveEmptyEntries), s => s.ToString());
            try
            {

                // Lists open, non-deleted work orders in the chosen workshops whose end-step
                // output is below plan. warning is the number of day boundaries from today to the
                // planned end: due tomorrow gives 1, overdue gives a negative number. RowNum ranks
                // rows by planenddate only when warning <= 2. Other rows get NULL, which SQL
                // Server sorts first in ascending order, and the tie-break is planstartdate. The
                // outer select has no ORDER BY, so the ranking is carried by RowNum rather than by
                // row order. An order with several end-step rows appears once per row.
                sql = @"select A.*,ROW_NUMBER() OVER(ORDER BY (case when A.warning<=2 then A.planenddate end) asc ,A.planstartdate asc) AS RowNum from(
                         select  A.status,A.lm_date,E.saleOrderCode,A.wo_code,M.partcode,M.partname,M.partspec,U.name,
                         A.plan_qty,B.good_qty,B.ng_qty,E.planstartdate,E.planenddate, datediff(day,getdate(),E.planenddate) warning
                         from TK_Wrk_Man A 
                         inner join TK_Wrk_Step B on A.wo_code=B.wo_code
                         inner join TKimp_Ewo E on A.m_po=E.wo and A.sourceid=E.id
                         left  join TMateriel_Info M on A.materiel_code=M.partcode
                         left  join TUom U on M.uom_code=U.code
                         where A.status<>'CLOSED' and A.wkshp_code in @shopcode and A.is_delete<>'1' and B.isend='Y'
                         and A.plan_qty>(B.good_qty+B.ng_qty+B.bad_qty)
                         )as A ";
                // Dapper expands the array into the IN list, one parameter per shop code.
                DataTable res = DapperHelper.selectlist(sql, new { shopcode = shopcodeArry.ToArray() });
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 产线看板上方右数据
        /// </summary>
        public static ToMessage LineSearchTopRightData(string shopcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters p = new DynamicParameters();
            string[] shopcodeArry = Array.ConvertAll<string, string>(shopcode.Split(new[] { ',' }
            , StringSplitOptions.RemoveEmptyEntries), s => s.ToString());
            try
            {
                // The second half of the union reads outsourced output. It is not filtered by
                // workshop, so it appears whatever shops are chosen. Its columns are bound by
                // position: an empty workshop name, and the supplier's name as the line name.
                sql = @"select top 5 A.org_name as wkshname,A.name as linename,A.partname,isnull(sum(A.good_qty),0) as good_qty from(
                        select W.org_name,E.name,M.partname,A.good_qty  from TK_Wrk_Record A
                        inner join TK_Wrk_Step S on A.wo_code=S.wo_code and A.step_code=S.step_code
                        inner join TMateriel_Info M on A.materiel_code=M.partcode
                        inner  join TEqpInfo E on A.eqp_code=E.code
                        inner  join TOrganization W on E.wksp_code=W.org_code and W.description='W'
                        where A.style='B' and S.isend='Y' and W.org_code in @shopcode and datediff(day,GETDATE(),A.lm_date)=0
                        union all
                        select '' as wkshname,C.name as linename,M.partname,A.sqty as good_qty  from TK_Wrk_OutRecord A
                        inner join TK_Wrk_Step S on A.wo_code=S.wo_code and A.step_code=S.step_code
                        inner join TMateriel_Info M on A.materiel_code=M.partcode
                        inner  join TCustomer C on A.wx_code=C.code and C.btype='WX'
                        where A.style='S' and S.isend='Y' and datediff(day,GETDATE(),A.lm_date)=0
                        ) as A group by A.org_name,A.name,A.partname order by good_qty desc";
                DataTable res = DapperHelper.selectlist(sql, new { shopcode = shopcodeArry.ToArray() });
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 产线看板下方右数据
        /// </summary>
        public static ToMessage LineSearchBottomRightData(string shopcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters p = new DynamicParameters();
            string[] shopcodeArry = Array.ConvertAll<string, string>(shopcode.Split(new[] { ',' }
            , StringSplitOptions.RemoveEmptyEntries), s => s.ToString());
            try
            {

                // DateDiff(dd, lm_date, getdate()) <= 7 keeps records from today back seven
                // calendar days, so a record dated eight days ago is dropped. Records dated in the
                // future give a negative value and are kept. Counts are grouped by defect name, so
                // different defect codes that share a name merge into one bar, largest first.
                sql = @"select isnull(COUNT(B.name),0) cont,B.name   
                        from CSR_WorkRecord_Defect A
                        inner join TDefect B on A.defect_code=B.code
                        inner join TK_Wrk_Man M on A.wo_code=M.wo_code
                        where DateDiff(dd,A.lm_date,getdate())<=7 and M.wkshp_code in @shopcode
                        group by B.name order by cont desc";
                // The workshop filter applies through the work order's wkshp_code, not through the
                // defect record itself.
                DataTable res = DapperHelper.selectlist(sql, new { shopcode = shopcodeArry.ToArray() });
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 采购看板左上数据
        /// </summary>
        public static ToMessage PurchaseLeftTop()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {

                // The purchase and warehouse panels read database views. Their content and
                // filtering live in the view definitions, and these methods add only the ordering
                // shown.
                sql = @"select * from h_v_DDKanBan_PurchaseLeftTop ";
                // selecttable takes no parameter object because these view queries have none.
                DataTable res = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;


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
        /// 采购看板左下数据
        /// </summary>
        public static ToMessage PurchaseLeftBottom()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                sql = @"select * from h_v_DDKanBan_PurchaseLeftBottom ";
                DataTable res = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 采购看板右数据
        /// </summary>
        public static ToMessage PurchaseRight()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                sql = @"select * from h_v_DDKanBan_PurchaseRight ";
                DataTable res = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 仓库看板左上数据
        /// </summary>
        public static ToMessage WareHouseTopLeftData()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                // Rows come back ordered by voucherdate, ascending by default, so the earliest
                // vouchers appear first.
                sql = "select * from h_v_DDKanBan_WareHouseTopLeft order by voucherdate";
                DataTable res = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 仓库看板左下数据
        /// </summary>
        public static ToMessage WareHouseTopBottomData()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                // This view is also ordered by voucherdate, matching the top-left warehouse panel.
                sql = @"select * from h_v_DDKanBan_WareHouseTopBottom order by voucherdate";
                DataTable res = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 仓库看板右上数据
        /// </summary>
        public static ToMessage WareHouseRightTopData()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                // No ORDER BY is given, so row order is whatever the view returns.
                sql = @"select * from h_v_DDKanBan_WareHouseRightTop";
                DataTable res = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 仓库看板右下数据
        /// </summary>
        public static ToMessage WareHouseRightBottomData()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                // No ORDER BY is given here either, so the panel shows rows in the view's order.
                sql = @"select * from h_v_DDKanBan_WareHouseRightBottom";
                DataTable res = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
        /// 车间相关公告
        /// </summary>
        public static ToMessage WkspReportNotice(string shopcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters p = new DynamicParameters();
            try
            {
                // The split is inside the try block, so a null shopcode fails as a "300" message
                // carrying the exception text instead of throwing to the caller.
                string[] shopcodeArry = Array.ConvertAll<string, string>(shopcode.Split(new[] { ',' }
                , StringSplitOptions.RemoveEmptyEntries), s => s.ToString());

                // Returns only the announcement text for every announcement linked to the chosen
                // workshops. There is no date filter and no ordering.
                sql = @"select contents  from TSystemAnnouncement
                       where wksp_code in @shopcode";
                DataTable res = DapperHelper.selectlist(sql, new { shopcode = shopcodeArry.ToArray() });
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = res;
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
