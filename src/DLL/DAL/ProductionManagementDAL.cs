/*
 * Data access for ERP order import and manufacturing work order management. Every method builds
 * parameterised SQL, runs it through DapperHelper, and wraps the outcome in a ToMessage. Code
 * "200" marks success and "300" marks a refused request or a caught exception. Data flows from ERP
 * rows in TKimp_Ewo to work order headers in TK_Wrk_Man: MarkSaveErpOrder splits an ERP quantity
 * into several work orders and raises the ERP released quantity, and DeleteMesOrder lowers it
 * again. AddUpdateMesOrder copies a route's step list from TFlw_Rtdt into TK_Wrk_Step.
 * Multi-statement writes are queued as SQL and parameter pairs and then committed together by
 * DapperHelper.DoTransaction.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Data.SqlClient;
using log4net;
using Newtonsoft.Json;
using VueWebApi.Tools;
using VueWebApi.DLL.BLL;
using VueWebApi.DLL.Models;

namespace VueWebApi.DLL.DAL
{
    public partial class ProductionManagementDAL
    {
        /// <summary>
        /// Class-level static table. ClosedErpOrder and several other methods declare a local dt,
        /// which hides this field inside them.
        /// </summary>
        public static DataTable dt = new DataTable();
        public static bool res;
        /// <summary>
        /// Static parameter array. Each method declares its own local DynamicParameters named
        /// parameters, which hides this field within that method.
        /// </summary>
        public static SqlParameter[] parameters;

        /// <summary>
        /// 编辑工单管理--ERP订单查询
        /// </summary>
        /// <param name="erporderstus"></param>
        /// <param name="erpordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="startNum"></param>
        /// <param name="paydatestartdate"></param>
        /// <param name="paydateenddate"></param>
        /// <param name="paydatestartdate1"></param>
        /// <param name="paydateenddate2"></param>
        /// <param name="creatuser"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage ErpOrderSearch(String erporderstus, String erpordercode, String partcode, String partname, String partspec,
                                      int startNum, String paydatestartdate, String paydateenddate,
                                      String paydatestartdate1, String paydateenddate2, String creatuser, int endNum, String prop, String order)
        {
            // Filled on both paths: on success with the page rows and the total row count, on
            // failure with code "300", count 0 and the exception text.
            ToMessage mes = new ToMessage();

            // Only filters that are actually appended to sqlwhere get a value added here, so every
            // @name in the final SQL has a matching parameter and no extra ones are sent.
            DynamicParameters parameters = new DynamicParameters();
            String sqlwhere = "";
            try
            {
                // Each filter is skipped when its argument is null or empty. Status is compared
                // with equality, while the text filters below use LIKE with % on both sides, so
                // partcode "A12" also matches "XA123".
                if (erporderstus != "" && erporderstus != null)
                {
                    sqlwhere += "and A.status=@erporderstus ";
                    parameters.Add("@erporderstus", erporderstus);
                }
                if (erpordercode != "" && erpordercode != null)
                {
                    sqlwhere += "and A.wo like '%'+@erpordercode+'%' ";
                    parameters.Add("@erpordercode", erpordercode);
                }
                if (partcode != "" && partcode != null)
                {
                    sqlwhere += "and A.materiel_code like '%'+@partcode+'%' ";
                    parameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    sqlwhere += "and B.partname like '%'+@partname+'%' ";
                    parameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    sqlwhere += "and B.partspec like '%'+@partspec+'%' ";
                    parameters.Add("@partspec", partspec);
                }
                if (paydatestartdate != "" && paydatestartdate != null)
                {
                    // The plan start range is switched on by the start value alone. The start is
                    // padded with " 00:00:00" and the end with " 23:59:59", so a start S and end E
                    // cover everything from midnight of S through the last second of E.
                    sqlwhere += "and A.planstartdate between @paydatestartdate and @paydateenddate ";
                    parameters.Add("@paydatestartdate", paydatestartdate + " 00:00:00");
                    parameters.Add("@paydateenddate", paydateenddate + " 23:59:59");
                }
                if (paydatestartdate1 != "" && paydatestartdate1 != null)
                {
                    // Plan end range: unlike the filter above, the start value is passed as given
                    // and only the end value is extended to the last second of its day.
                    sqlwhere += "and A.planenddate between @paydatestartdate1 and @paydateenddate2 ";
                    parameters.Add("@paydatestartdate1", paydatestartdate1);
                    parameters.Add("@paydateenddate2", paydateenddate2 + " 23:59:59");
                }
                if (creatuser != "" && creatuser != null)
                {
                    sqlwhere += "and A.createuser like '%'+@creatuser+'%' ";
                    parameters.Add("@creatuser", creatuser);
                }
                // With no filters, a tautology is appended so the WHERE clause is still well
                // formed after the fixed is_delete condition.
                if (sqlwhere == "")
                {
                    sqlwhere = "and 1=1 ";
                }
                int total = 0;
                // Left joins keep every ERP row even when its material, workshop or storage code
                // has no lookup row; those name columns then come back null. Rows with is_delete
                // '1' are always excluded.
                var sql = @"select A.id, A.status,A.wo,A.materiel_code as partcode,B.partname,B.partspec,A.qty,A.relse_qty,A.wkshp_code,C.org_name as wkshp_name,
                            A.stck_code,D.name as stck_name,A.planstartdate,A.planenddate,A.createuser as createuser,A.createdate 
                            from TKimp_Ewo A
                            left join TMateriel_Info B on A.materiel_code=B.partcode
                            left join TOrganization C on A.wkshp_code=C.org_code
                            left join T_Sec_Stck D on A.stck_code=D.code  
                            where A.is_delete<>'1' " + sqlwhere;
                // GetPageList receives the sort column prop, the direction order and the
                // startNum/endNum window, returns that page's rows, and reports the unpaged row
                // count through total.
                IEnumerable<object> obj = DapperHelper.GetPageList<object>(sql, parameters, prop, order, startNum, endNum, out total);

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = total;
                mes.data = obj.ToList();
            }
            catch (Exception ex)
            {
                // Any exception, including SQL errors from a bad sort column, becomes a "300"
                // reply carrying the exception message instead of propagating.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        ///  编辑工单管理--标记保存
        /// </summary>
        /// <param name="erpordercode">ERP工单号</param>
        /// <param name="partcode">物料号</param>
        /// <param name="wkshopcode">产线</param>
        /// <param name="warehousecode">存储区</param>
        /// <param name="erpqty"></param>
        /// <param name="markqty">ERP生产数量</param>
        /// <param name="ordernum">下单数量</param>
        /// <param name="relse_qty">已下单数量</param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage MarkSaveErpOrder(string erporderid, string erpordercode, string partcode, string wkshopcode, string warehousecode,string erpqty, string markqty, string ordernum, string relse_qty, String username)
        {
            ToMessage mes = new ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // Statements are only queued in list during the loop; nothing is written until
                // DoTransaction runs them together at the end.
                list.Clear();
                //每单生产数量 标记数量拆分
                decimal sigleqty = Math.Floor(decimal.Parse(markqty) / decimal.Parse(ordernum));//每一单的数量
                decimal sumqty = 0;//累计数量
                string strwo = "";
                int worknumb = 0;
                //每单标记数量拆分
                for (int i = 1; i <= Convert.ToInt32(ordernum); i++)
                {
                    // sumqty grows by the base share each pass, so after pass i it equals i times
                    // sigleqty. The final pass uses it to work out the remainder.
                    sumqty = sumqty + (sigleqty);

                    // Only the first pass asks the database for the next free suffix; later passes
                    // count on from it in memory.
                    if (i == 1)
                    {
                        // Reads the number after the first underscore of every existing wo_code
                        // for this ERP code, casts it to int, and returns the maximum plus 1, or 1
                        // when none exist. For example, existing E100_1 and E100_2 give 3. The
                        // query has no is_delete filter, so soft-deleted codes still count.
                        strsql = "select isnull(max(cast(substring(wo_code,charindex('_',wo_code)+1,len(wo_code)-charindex('_',wo_code)) as int)),0)+1 as worknumb from TK_Wrk_Man where m_po=@erpordercode";
                        parameters.Add("@erpordercode", erpordercode);
                        DataTable dtnumb = DapperHelper.selectdata(strsql,parameters);
                        // DataTable column lookup falls back to a case-insensitive match, so
                        // "WORKNUMB" finds the alias worknumb from the query.
                        worknumb = Convert.ToInt32(dtnumb.Rows[0]["WORKNUMB"].ToString());

                        // Work order codes take the form ERP code, underscore, sequence number,
                        // for example E100_3.
                        strwo = erpordercode + "_" + worknumb.ToString();
                    }
                    else
                    {
                        // Consecutive numbers after the first are assigned here without another
                        // query.
                        worknumb++;
                        strwo = erpordercode + "_" + worknumb.ToString();
                    }
                    // The last work order absorbs the rounding remainder: sigleqty plus (markqty
                    // minus sumqty). With 10 over 3, sumqty is 9 after the third pass, so the last
                    // order gets 3 + 1 = 4 and the three orders total 10.
                    if (i == Convert.ToInt32(ordernum))
                    {
                        // Every generated order starts as type PO with status NEW, keeps the ERP
                        // row id in sourceid and the ERP code in m_po, and stores the current time
                        // as text in lm_date.
                        strsql = "insert into TK_Wrk_Man(wo_code,wotype,status,wkshp_code,plan_qty,stck_code,materiel_code,sourceid,m_po,lm_user,lm_date) values(@wo_code,@wotype,@status,@wkshp_code,@plan_qty,@stck_code,@materiel_code,@sourceid,@m_po,@username,@CreateDate)";
                        list.Add(new Item<string, object>(strsql, new { wo_code = strwo, wotype = "PO", status = "NEW", wkshp_code = wkshopcode, plan_qty = sigleqty+(decimal.Parse(markqty)- sumqty), stck_code = warehousecode, materiel_code = partcode, sourceid= erporderid, m_po= erpordercode, username = username, CreateDate = DateTime.Now.ToString() }));
                        // After this line sumqty equals markqty, which is the amount added to
                        // relse_qty below.
                        sumqty = sumqty + (decimal.Parse(markqty) - sumqty);
                    }
                    else
                    {
                        // All work orders except the last get exactly the rounded-down base
                        // quantity.
                        strsql = "insert into TK_Wrk_Man(wo_code,wotype,status,wkshp_code,plan_qty,stck_code,materiel_code,sourceid,m_po,lm_user,lm_date) values(@wo_code,@wotype,@status,@wkshp_code,@plan_qty,@stck_code,@materiel_code,@sourceid,@m_po,@username,@CreateDate)";
                        list.Add(new Item<string, object>(strsql, new { wo_code = strwo, wotype = "PO", status = "NEW", wkshp_code = wkshopcode, plan_qty = sigleqty, stck_code = warehousecode, materiel_code = partcode, sourceid = erporderid, m_po = erpordercode, username = username, CreateDate = DateTime.Now.ToString() }));
                    }
                }
                // If the already released quantity plus this mark equals the ERP quantity, the ERP
                // order is fully released and becomes CREATED; otherwise it stays CREATING. For
                // example, erpqty 100, relse_qty 60 and markqty 40 gives CREATED. The values
                // compared are the ones the caller passed, not values re-read from the database.
                if (decimal.Parse(erpqty) == decimal.Parse(markqty)+ decimal.Parse(relse_qty))
                {
                    // The increment happens in SQL on the stored relse_qty, and the row is matched
                    // by both ERP code and id.
                    strsql = "update  TKimp_Ewo set status='CREATED',relse_qty=relse_qty+@sumqty where wo=@wo and id=@erporderid";
                    list.Add(new Item<string, object>(strsql, new {wo=erpordercode,erporderid = erporderid, sumqty = sumqty}));

                }
                else
                {
                    strsql = "update  TKimp_Ewo set status='CREATING',relse_qty=relse_qty+@sumqty where wo=@wo and id=@erporderid";
                    list.Add(new Item<string, object>(strsql, new { wo = erpordercode, erporderid = erporderid, sumqty = sumqty }));
                }
                 // Runs the inserts and the ERP update as one batch; the returned flag alone
                 // selects the success or failure reply.
                 bool bl = DapperHelper.DoTransaction(list);
                if (bl)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "下达MES工单成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "下达MES工单成功失败!";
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
        /// 编辑工单管理--关闭ERP订单
        /// </summary>
        /// <param name="erpordercode"></param>
        /// <returns></returns>
        public static ToMessage ClosedErpOrder(string erporderid, string erpordercode, String username)
        {
            ToMessage mes = new ToMessage();
            string strsql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // Closing is refused while any non-deleted work order carrying this ERP code in
                // m_po is not CLOSED. The check matches on the code only, not on sourceid.
                strsql = "select *  from TK_Wrk_Man where m_po=@erpordercode and status<> 'CLOSED' and is_delete<>'1'";
                parameters.Add("@erpordercode", erpordercode);
                DataTable dt = DapperHelper.selectdata(strsql, parameters);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前订单有下达未关闭的MES工单,订单不允许关闭,请先删除或关闭相关工单!";
                    mes.data = null;
                    // Returns early, so nothing is written when open work orders exist.
                    return mes;
                }
                else
                {
                    // Only the status is changed; relse_qty and the existing work orders are left
                    // as they are.
                    strsql = "update  TKimp_Ewo set status='CLOSED' where wo=@wo and id=@erporderid";
                    list.Add(new Item<string, object>(strsql, new { wo = erpordercode, erporderid = erporderid }));
                    
                }
                // A single-statement batch, but it still goes through DoTransaction so the boolean
                // result drives the reply.
                bool bl = DapperHelper.DoTransaction(list);
                if (bl)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "订单关闭成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "订单关闭失败!";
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
        /// 制造工单查询
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="ordertype"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="startNum"></param>
        /// <param name="creatuser"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderSearch(String mesorderstus, String mesordercode,String sourceorder, String ordertype, String partcode,
                            String partname, String partspec, int startNum,  String creatuser, String createdate, int endNum, String prop, String order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters parameters = new DynamicParameters();
            String sqlwhere = "";
            try
            {

                // Same pattern as ErpOrderSearch: a null or empty argument skips its filter, and
                // each appended clause gets its own parameter.
                if (mesorderstus != "" && mesorderstus != null)
                {
                    sqlwhere += "and A.status=@mesorderstus ";
                    parameters.Add("@mesorderstus", mesorderstus);
                }

                if (mesordercode != "" && mesordercode != null)
                {
                    sqlwhere += "and A.wo_code like '%'+@mesordercode+'%' ";
                    parameters.Add("@mesordercode", mesordercode);
                }
                if (sourceorder != "" && sourceorder != null)
                {
                    sqlwhere += "and A.m_po like '%'+@sourceorder+'%' ";
                    parameters.Add("@sourceorder", sourceorder);
                }
                if (ordertype != "" && ordertype != null)
                {
                    // Order type is matched as a substring with LIKE, not by equality, so a short
                    // value can match several types.
                    sqlwhere += "and A.wotype like '%'+@ordertype+'%' ";
                    parameters.Add("@ordertype", ordertype);
                }
                if (partcode != "" && partcode != null)
                {
                    sqlwhere += "and A.materiel_code like '%'+@partcode+'%' ";
                    parameters.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    sqlwhere += "and B.partname like '%'+@partname+'%' ";
                    parameters.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    sqlwhere += "and B.partspec like '%'+@partspec+'%' ";
                    parameters.Add("@partspec", partspec);
                }
                if (createdate != "" && createdate != null)
                {
                    // lm_date is formatted with style 23 (yyyy-mm-dd) and compared as text. The
                    // caller must pass that exact format, and the filter then matches the whole
                    // day.
                    sqlwhere += "and CONVERT(varchar(100),A.lm_date,23)=@createdate ";
                    parameters.Add("@createdate", createdate);
                }
                if (creatuser != "" && creatuser != null)
                {
                    // The creator filter applies to the user name joined from TUser, not to the
                    // user code stored in lm_user.
                    sqlwhere += "and U.username like '%'+@creatuser+'%' ";
                    parameters.Add("@creatuser", creatuser);
                }
                if (sqlwhere == "")
                {
                    sqlwhere = "and 1=1 ";
                }
                int total = 0;
                // TUser is left-joined on lm_user so the reply shows a user name; a user code
                // without a TUser row yields a null lm_user column.
                var sql = @"select A.id, A.status,A.wotype,A.wo_code,A.materiel_code as partcode,B.partname,B.partspec,A.plan_qty,A.wkshp_code,C.org_name as wkshp_name,
                            A.route_code,E.name as route_name,A.stck_code,F.name as stck_name,A.plan_startdate,A.plan_enddate,A.piroque,A.sourceid,A.m_po,U.username as lm_user,A.lm_date
                            from TK_Wrk_Man A
                            left join TMateriel_Info B on A.materiel_code=B.partcode
                            left join TOrganization C on A.wkshp_code=C.org_code
                            left join T_Sec_Stck D on A.stck_code=D.code 
                            left join TFlw_Rout E on A.route_code=E.code
                            left join T_Sec_Stck F on A.stck_code=F.code 
                            left join TUser U on A.lm_user=U.usercode 
                            where A.is_delete<>'1' " + sqlwhere;
                // Paging and total count work as in ErpOrderSearch.
                IEnumerable<object> obj = DapperHelper.GetPageList<object>(sql, parameters, prop, order, startNum, endNum, out total);

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = total;
                mes.data = obj.ToList();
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
        /// 制造工单生成--根据物料查询可用制程
        /// </summary>
        /// <param name="partcode"></param>
        /// <returns></returns>
        public static ToMessage PartSelectRoute(String partcode)
        {
            ToMessage mes = new ToMessage();
            String strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // Inner joins return only routes linked to this material in TMateriel_Route. The
                // material's default_route is repeated on each row so the caller can mark the
                // default. A material with no linked routes yields an empty table and still
                // returns "200".
                strsql = @"select R.code,R.name,A.default_route  from TMateriel_Info A
                        inner join  TMateriel_Route M on A.partcode=M.materiel_code
                        inner join  TFlw_Rout R on M.route_code=R.code
                        where A.partcode=@partcode ";
                parameters.Add("@partcode", partcode);
                
                DataTable dt = DapperHelper.selectdata(strsql, parameters);
                mes.code = "200";
                mes.Message = "查询成功!";
                // Returns the DataTable itself; count is not set on this success path.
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
        /// 制造工单生成--根据制程查询可用产线
        /// </summary>
        /// <param name="partcode"></param>
        /// <returns></returns>
        public static ToMessage RouteSelectWkshop(String partcode,String routecode)
        {
            ToMessage mes = new ToMessage();
            String strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // Walks from route to its steps, then to equipment assigned to each step, then to
                // the equipment's workshop. DISTINCT collapses workshops reached through several
                // steps or machines. Steps without equipment drop out through the inner joins, and
                // the route must also be linked to the given material.
                strsql = @"select distinct F.org_code,F.org_name  from TFlw_Rout A
                        inner join  TMateriel_Route M on A.code=M.route_code
                        inner join   TFlw_Rtdt B on A.code=B.rout_code
                        inner join TStep C on B.step_code=C.stepcode
                        inner join TFlw_Rteqp D on C.stepcode=D.step_code
                        inner join TEqpInfo  E on D.eqp_code=E.code
                        left join TOrganization F on E.wksp_code=F.org_code
                        where A.code=@routecode and M.materiel_code=@partcode ";
                parameters.Add("@partcode", partcode);
                parameters.Add("@routecode", routecode);
                DataTable dt = DapperHelper.selectdata(strsql, parameters);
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
        /// 制造工单生成--根据所选制程查询制程步骤
        /// </summary>
        /// <param name="routecode"></param>
        /// <returns></returns>
        public static ToMessage SelectRouteStep(String routecode)
        {
            ToMessage mes = new ToMessage();
            String strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                strsql = @"select A.seq,T.stepcode,T.stepname,T.flwtype,T.descr  from TFlw_Rtdt A
                        left join  TStep T on A.step_code=T.stepcode
                        where A.rout_code=@partcode ";
                // The placeholder is named @partcode but receives the route code; the SQL uses the
                // same name, so the binding matches. seq is returned so callers can order the
                // steps.
                parameters.Add("@partcode", routecode);
                DataTable dt = DapperHelper.selectdata(strsql, parameters);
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
        ///  制造工单生成--保存和修改制造工单
        /// </summary>
        /// <param name="mesorderstus"></param>
        /// <param name="sourceorder"></param>
        /// <param name="ordertype"></param>
        /// <param name="mesordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="mesqty"></param>
        /// <param name="routecode"></param>
        /// <param name="wkshopcode"></param>
        /// <param name="planstartdate"></param>
        /// <param name="planenddate"></param>
        /// <param name="orderlev"></param>
        /// <param name="username"></param>
        /// <param name="opertype"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateMesOrder(String mesorderstus, String sourceorder, String ordertype,String mesordercode, String partcode, string mesqty,
                                            string routecode, string wkshopcode, string planstartdate, string planenddate,
                                            string orderlev, String username, String opertype)
        {
            ToMessage mes = new ToMessage();
            String strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<object> list = new List<object>();
            try
            {
                // opertype selects the branch. A value other than "Add" or "Update" runs neither
                // and returns the ToMessage as it was constructed.
                if (opertype == "Add")
                {
                    // The header status is always stored as "ALLO" whatever mesorderstus holds,
                    // stck_code is stored as an empty string, and orderlev goes into piroque.
                    strsql = @"insert into TK_Wrk_Man(wo_code,wotype,status,wkshp_code,plan_qty,plan_startdate,plan_enddate,route_code,stck_code,lm_user,lm_date,materiel_code,m_po,piroque)
                                values(@mesordercode,@wotype,@mesorderstus,@wkshopcode,@mesqty,@planstartdate,@planenddate,@routecode,@stck_code,@username,@CreateDate,@materiel_code,@m_po,@orderlev)";
                    list.Add(new Item<string, object>(strsql, new { mesordercode = mesordercode,wotype=ordertype,m_po=sourceorder,mesorderstus="ALLO", wkshopcode = wkshopcode, mesqty = mesqty,
                        planstartdate = planstartdate, planenddate = planenddate, routecode = routecode, stck_code = "",
                        username = username, CreateDate = DateTime.Now.ToString(), materiel_code = partcode, orderlev= orderlev }));

                    // One step row is copied for each TFlw_Rtdt row of the route. The WHERE
                    // conditions on B and C drop steps that are deleted or missing and require the
                    // route to be enabled and not deleted. Every step gets the full order quantity
                    // and dates, and first_choke/last_choke become isbott/isend.
                    strsql = @"insert into TK_Wrk_Step(wo_code,seq,step_code,plan_qty,plan_startdate,plan_enddate,status,isbott,isend,route_code,lm_user,lm_date)
                            select @mesordercode as wo_code,A.seq,A.step_code,@mesqty as plan_qty,@planstartdate as plan_startdate,@planenddate as plan_enddate,@status as status,  
                            A.first_choke,A.last_choke,A.rout_code,@username,@CreateDate
                            from TFlw_Rtdt A
                            left join TStep B on A.step_code=B.stepcode
                            left join TFlw_Rout C on A.rout_code=C.code
                            where A.rout_code=@routecode
                            and B.is_delete<>'1' and C.enable='Y' and C.is_delete<>'1'";
                    list.Add(new Item<string, object>(strsql, new { mesordercode = mesordercode, mesqty = mesqty, planstartdate = planstartdate, planenddate = planenddate, routecode = routecode, status="ALLO",username = username, CreateDate = DateTime.Now.ToString() }));

                    // The header and its steps are committed in one batch, so a failure leaves
                    // neither.
                    bool bl = DapperHelper.DoTransaction(list);
                    if (bl)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "MES工单新建派发成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "MES工单新建派发失败!";
                        mes.data = null;
                    }
                }
                if (opertype == "Update")
                {
                    // Update rewrites route, workshop, dates, priority and editor, and resets
                    // status to ALLO. The header's quantity, material, type and source order are
                    // not changed here, though the rebuilt steps take their quantity from mesqty.
                    strsql = @"update TK_Wrk_Man set route_code=@routecode,wkshp_code=@wkshopcode,plan_startdate=@planstartdate,plan_enddate=@planenddate,status=@status,piroque=@orderlev,lm_user=@username,lm_date=@CreateDate where wo_code=@mesordercode";
                    list.Add(new Item<string, object>(strsql, new { mesordercode = mesordercode,wkshopcode = wkshopcode, 
                        planstartdate = planstartdate, planenddate = planenddate, status = "ALLO", routecode = routecode,
                        username = username, CreateDate = DateTime.Now.ToString(), orderlev= orderlev }));

                    // The old steps are deleted before the new ones are inserted. Queuing them in
                    // the other order would let this delete remove the freshly inserted rows as
                    // well.
                    strsql = "delete TK_Wrk_Step  where wo_code=@mesordercode";
                    list.Add(new Item<string, object>(strsql, new { mesordercode = mesordercode }));

                    strsql = @"insert into TK_Wrk_Step(wo_code,seq,step_code,plan_qty,plan_startdate,plan_enddate,status,isbott,isend,route_code,lm_user,lm_date)
                            select @mesordercode as wo_code,A.seq,A.step_code,@mesqty as plan_qty,@planstartdate as plan_startdate,@planenddate as plan_enddate,@status as status,  
                            A.first_choke,A.last_choke,A.rout_code,@username,@CreateDate
                            from TFlw_Rtdt A
                            left join TStep B on A.step_code=B.stepcode
                            left join TFlw_Rout C on A.rout_code=C.code
                            where  A.rout_code=@routecode
                            and B.is_delete<>'1' and C.enable='Y' and C.is_delete<>'1'";
                    list.Add(new Item<string, object>(strsql, new { mesordercode = mesordercode, mesqty = mesqty, 
                        planstartdate = planstartdate, planenddate = planenddate, status = "ALLO",
                        username = username, routecode = routecode, CreateDate = DateTime.Now.ToString() }));

                    // Delete and re-insert run together, so a failure keeps the previous step
                    // list.
                    bool bl = DapperHelper.DoTransaction(list);
                    if (bl)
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

        /// <summary>
        ///  制造工单生成--删除制造工单
        /// </summary>
        /// <param name="souceid"></param>
        /// <param name="wocode"></param>
        /// <param name="m_po"></param>
        /// <param name="orderqty"></param>
        /// <returns></returns>
        public static ToMessage DeleteMesOrder(String souceid, String wocode, String m_po ,String orderqty)
        {
            ToMessage mes = new ToMessage();
            String strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<object> list = new List<object>();
            try
            {
                // Only work orders in NEW or ALLO can be deleted; any other status returns the
                // refusal below without writing.
                strsql = "select *  from TK_Wrk_Man where wo_code=@wocode and status in('NEW','ALLO')";
                parameters.Add("@wocode", wocode);
                DataTable dt = DapperHelper.selectdata(strsql, parameters);
                if (dt.Rows.Count > 0)
                {

                    // The ERP release quantity is rolled back only when the caller passes a source
                    // ERP code.
                    if (m_po != "" && m_po != null)
                    {
                        strsql = "select *  from TKimp_Ewo where wo=@m_po and id=@souceid";
                        // These values are added to the same parameter set that already holds
                        // @wocode; the extra parameter is simply not referenced by this query.
                        parameters.Add("@m_po", m_po);
                        parameters.Add("@souceid", souceid);
                        DataTable dtwo = DapperHelper.selectdata(strsql, parameters);
                        // Reads the ERP row's current released quantity. If no row matches the
                        // code and id, Rows[0] throws and the catch block answers "300".
                        decimal relse_qty = decimal.Parse(dtwo.Rows[0]["RELSE_QTY"].ToString());
                        // If removing this order's quantity brings the released total to zero, the
                        // ERP row goes back to NEW with relse_qty 0; otherwise it stays CREATING
                        // and is reduced. For example, relse_qty 10 with orderqty 4 leaves
                        // CREATING and 6. orderqty comes from the caller, not from the work order
                        // row.
                        if (relse_qty - decimal.Parse(orderqty)== 0)
                        {
                            strsql = "update TKimp_Ewo set status='NEW',relse_qty=0  where wo=@m_po and id=@souceid";
                            list.Add(new Item<string, object>(strsql, new { m_po=m_po,souceid=souceid }));
                        }
                        else
                        {
                            strsql = "update TKimp_Ewo set status='CREATING',relse_qty=relse_qty-@orderqty  where wo=@m_po and id=@souceid";
                            list.Add(new Item<string, object>(strsql, new { m_po = m_po, souceid= souceid, orderqty = decimal.Parse(orderqty) }));
                        }
                    }
                   
                    // Step rows are removed physically, while the header is only marked is_delete
                    // '1', which the search queries above exclude.
                    strsql = "delete TK_Wrk_Step  where wo_code=@wocode";
                    list.Add(new Item<string, object>(strsql, new { wocode = wocode }));
                    strsql = "update TK_Wrk_Man set is_delete='1'  where wo_code=@wocode";
                    list.Add(new Item<string, object>(strsql, new { wocode = wocode }));

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工单执行中或已关闭，不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // The ERP rollback, step delete and header soft delete succeed or fail together.
                bool bl = DapperHelper.DoTransaction(list);
                if (bl)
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
        /// <summary>
        ///  制造工单生成--关闭制造工单
        /// </summary>
        /// <param name="username"></param>
        /// <param name="wocode"></param>
        /// <param name="m_po"></param>
        /// <returns></returns>
        public static ToMessage ClosedMesOrder(String username, String wocode, String m_po)
        {
            ToMessage mes = new ToMessage();
            String strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<object> list = new List<object>();
            try
            {
                // No status check is made before closing. Every step of the order and the header
                // are set to CLOSED in one batch, and the closing user and time are stored on the
                // header only. The linked ERP row and the m_po argument are not touched.
                strsql = "update TK_Wrk_Step set status='CLOSED'  where wo_code=@wocode";
                list.Add(new Item<string, object>(strsql, new { wocode = wocode }));

                strsql = "update TK_Wrk_Man set status='CLOSED',closeuser=@username,closedate=@closedate  where wo_code=@wocode";
                list.Add(new Item<string, object>(strsql, new { wocode = wocode, username=username, closedate = DateTime.Now.ToString() }));
                bool bl = DapperHelper.DoTransaction(list);
                if (bl)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "工单关闭成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工单关闭失败!";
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
        ///  制造工单生成--查看制程步骤
        /// </summary>
        /// <param name="wo_code"></param>
        /// <returns></returns>
        public static ToMessage SearchWorkStep(String wo_code)
        {
            ToMessage mes = new ToMessage();
            String strsql = "";
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                // Returns the order's steps with step names and, through the work order header,
                // the material's code, name and spec. Rows are sorted by seq so they follow route
                // order, with planned, good and rejected quantities for each step.
                strsql = @"select A.wo_code,P.partcode,P.partname,P.partspec,A.seq,B.stepcode,B.stepname,A.plan_qty,A.good_qty,A.ng_qty  from  TK_Wrk_Step A
                         left join TStep B on A.step_code=B.stepcode
                         left join TK_Wrk_Man M on A.wo_code=M.wo_code
                         left join TMateriel_Info P on M.materiel_code=P.partcode
                        where A.wo_code=@wo_code order by A.seq";
                parameters.Add("@wo_code", wo_code);
                DataTable dt = DapperHelper.selectdata(strsql, parameters);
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

    }
    
}
