/*
 * Holds the data-access code for two shop-floor screens: recording process-step inspections, and
 * reviewing or correcting production (work) reports. Every public method returns a ToMessage. Code
 * "200" means success and code "300" means a validation failure or a caught exception, whose text
 * goes into Message. Lookups run one query each through DapperHelper. The write paths never write
 * row by row. They first collect pairs of SQL text and an anonymous parameter object in a list,
 * then pass the whole list to DapperHelper.DoTransaction, so a method that returns early before
 * that call leaves the database unchanged.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.DAL
{
    public partial class ProductionManagementDAL
    {
        #region 工序检验 

        /// <summary>
        /// 工序检验查询
        /// </summary>
        /// <param name="orderstepqrcode">工单工序二维码</param>
        /// <returns></returns>
        public static ToMessage MesOrderStepCheckSearch(string orderstepqrcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            string wo_code = "";
            string step_code = "";
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // A null argument fails the first test as well as the second. Null and ""
                // therefore both take the "QR code is empty" branch.
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    // The scanned code is expected to hold an order and a step separated by ';'.
                    // For example, "WO001;S10" gives wo_code "WO001" and step_code "S10".
                    string[] splits = orderstepqrcode.Split(';');//首先按";"分割
                    // A code with no ';' splits into one element. That means an order-only code
                    // was scanned, so the method asks for the step barcode.
                    if (splits.Length == 1)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "请扫描工序条码!";
                        mes.data = null;
                        return mes;
                    }
                    else if (splits.Length == 2)
                    {
                        // Only an exact two-part split fills the codes. With three or more parts,
                        // wo_code and step_code stay "", and the query below runs with those empty
                        // values.
                        wo_code = splits[0];
                        step_code = splits[1];
                    }
                    // Starts from the step task row and requires a matching work-order row (inner
                    // join) to get the material code. Material and step names are left-joined, so
                    // they may come back null.
                    strSql = @"select A.wo_code,M.partcode,M.partname,M.partspec,S.stepcode,S.stepname  
                            from TK_Wrk_Step A
                            inner join TK_Wrk_Man P on A.wo_code=P.wo_code
                            left join TMateriel_Info M on P.materiel_code=M.partcode
                            left join TStep S on A.step_code=S.stepcode
                            where A.wo_code=@wo_code and A.step_code=@stepcode";
                    dp.Add("@wo_code", wo_code);
                    dp.Add("@stepcode", step_code);
                    DataTable dt = DapperHelper.selectdata(strSql, dp);
                    // A non-empty result is returned whole as the data table. An empty result is
                    // reported as "production task does not exist".
                    if (dt.Rows.Count > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "查询成功!";
                        mes.data = dt;
                        return mes;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "生产任务不存在!";
                        mes.data = null;
                        return mes;
                    }

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "二维码信息为空!";
                    mes.data = null;
                    return mes;
                }
            }
            catch (Exception e)
            {
                // Any database or helper exception is turned into a code "300" reply carrying the
                // exception text, so callers never see a thrown exception.
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
                return mes;
            }
            finally { }
        }

        /// <summary>
        /// 工序检验检验标准查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderStepCheckSelect()
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // Lists every inspection standard not flagged deleted. No parameters are needed,
                // so the unparameterised selecttable helper is used.
                strSql = @"select code,name  from TStepCheckStandard where is_delete<>'1'";
                DataTable dt = DapperHelper.selecttable(strSql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
                return mes;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
                return mes;
            }
            finally { }

        }

        /// <summary>
        /// 工序检验检验项目查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderStepCheckItemList(string checkstandcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // Joins a standard's item lines to the item master. The filter on B.is_delete sits
                // in the WHERE clause, and NULL<>'1' is not true. Item lines with no matching
                // master row therefore drop out, just as they would with an inner join.
                strSql = @"select B.code,B.name,A.stepcheckitem_desc,A.stepcheckitem_seq   from TStepCheckStandardSub A
                        left join TStepCheckItem B on A.stepcheckitem_code=B.code
                        where B.is_delete<>'1' and A.stepstaned_code=@checkstandcode";
                // checkstandcode is the standard code, typically one of the codes returned by
                // MesOrderStepCheckSelect.
                dp.Add("@checkstandcode", checkstandcode);
                DataTable dt = DapperHelper.selectdata(strSql, dp);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
                return mes;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
                return mes;
            }
            finally { }

        }

        /// <summary>
        /// 工序检验检验保存
        /// </summary>
        /// <returns></returns>
        public static ToMessage SaveMesOrderStepCheckItem(string mesordercode, string partcode,
            string stepcode, string checkstanedcode, string checkusercode, string checktypecode,
            string checkresult, string checkdescr, string checkqty,string username, List<StepCheck> json)
        {
            // Builds one header insert plus one detail insert per item, then commits them all
            // through a single DoTransaction call.
            ToMessage mes = new ToMessage();
            string strSql = "";
            string[] partNumber= new string[] { };
            string[] days= new string[] { };
            List<object> parms = new List<object>();
            string checktypename = "";
            DynamicParameters dp = new DynamicParameters();
            try {
                // Takes one timestamp string for the whole save. The same value is written as
                // lm_date on the header and on every detail row, and the detail rows also use it
                // to look up the header id.
                string now = DateTime.Now.ToString();
                parms.Clear();
                // Maps the type code to its display name. Any code other than the three listed
                // leaves checktypename as "", and the record is still saved with that empty name.
                switch (checktypecode)
                {
                    case "FirstCheck":
                        checktypename = "首检";
                            break;
                    case "PatroCheck":
                        checktypename = "巡检";
                        break;
                    case "EndCheck":
                        checktypename = "完工检验";
                        break;
                }
                // The header row stores the order, part, step, standard, inspector, type, overall
                // result, description and quantity, plus the saving user and time. checkqty is
                // passed through as a string.
                strSql = @"insert into  TStepCheckRecord(wo_code,partcode,step_code,checkstaned_code,check_user,check_type,check_typename,check_result,check_descr,check_qty,lm_user,lm_date) 
                                values(@mesordercode,@partcode,@stepcode,@checkstanedcode,@checkusercode,@checktypecode,@checktypename,@checkresult,@checkdescr,@check_qty,@lm_user,@lm_date)";
                // Each list entry is an object with a sql property and a parameter object e.
                // DoTransaction consumes these pairs in list order, so the header must be added
                // before its details.
                parms.Add(new
                {
                    sql = strSql,
                    e = new
                    {
                        mesordercode,
                        partcode,
                        stepcode,
                        checkstanedcode,
                        checkusercode,
                        checktypecode,
                        checktypename,
                        checkresult,
                        checkdescr,
                        check_qty = checkqty,
                        lm_user = username,
                        lm_date = now
                    }
                });

                // Each detail row looks up the id of the header inserted above inside the same
                // transaction, by its order, step, check type, user and timestamp.
                // The header insert and all detail inserts run together in one DoTransaction call,
                // so either the whole inspection is stored or none of it. An empty item list
                // stores only the header row.
                for (int i=0;i<json.Count;i++)
                {
                    strSql = @"insert into  TStepCheckRecordSub(m_id,checkitem_seq,checkitem_code,checkitem_name,checkitem_descr,check_result,lm_user,lm_date) 
                                values((select max(id) from TStepCheckRecord where wo_code=@wo_code and step_code=@step_code and check_type=@check_type and lm_user=@lm_user and lm_date=@lm_date),@checkiem_seq,@checkitem_code,@checkitem_name,@checkitem_descr,@check_result,@lm_user,@lm_date)";
                    // seq is parsed with int.Parse. A non-numeric or null seq throws here, before
                    // DoTransaction runs, so the catch replies with the exception text and nothing
                    // is stored. A null json list fails the same way at json.Count.
                    parms.Add(new
                    {
                        sql = strSql,
                        e = new
                        {
                            wo_code = mesordercode,
                            step_code = stepcode,
                            check_type = checktypecode,
                            checkiem_seq=int.Parse(json[i].seq),
                            checkitem_code=json[i].code,
                            checkitem_name = json[i].name,
                            checkitem_descr = json[i].descr,
                            check_result = json[i].checkresult,
                            lm_user = username,
                            lm_date = now
                        }
                    });
                }
                // The flag from DoTransaction alone decides between the success reply and the
                // failure reply.
                bool flag = DapperHelper.DoTransaction(parms);
                if (flag)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "检验成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "检验失败!";
                    mes.data = null;
                }

                return mes;

            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
                return mes;
            }
            finally { }

        }

        #endregion
        #region 报工录入修改
        /// <summary>
        /// 报工记录查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderStepVerifySearch(string verify,string wo_code, string partnumber, string partname,
            string partspec, string reportuser, string reportdateopendate, string reportdateclosedate,
            int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            int count = 0;
            DynamicParameters dp = new DynamicParameters();
            string sqltemp = "";
            try
            {
                // Each supplied filter appends a clause beginning with "and " and adds its
                // matching parameter. Empty or null filters add nothing.
                if (verify != ""&& verify != null)
                {
                    sqltemp += "and AA.verify=@verify ";
                    dp.Add("@verify", verify);
                }
                if (wo_code != "" && wo_code != null)
                {
                    // Text filters use a contains-match, built in SQL by concatenating '%' around
                    // the parameter. The user value stays a bound parameter and is never spliced
                    // into the SQL text.
                    sqltemp += "and AA.wo_code like '%'+@wo_code+'%' ";
                    dp.Add("@wo_code", wo_code);
                }
                if (partnumber != "" && partnumber != null)
                {
                    sqltemp += "and AA.partnumber like '%'+@partnumber+'%' ";
                    dp.Add("@partnumber", partnumber);
                }
                if (partname != "" && partname != null)
                {
                    sqltemp += "and AA.partname like '%'+@partname+'%' ";
                    dp.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    sqltemp += "and AA.partspec like '%'+@partspec+'%' ";
                    dp.Add("@partspec", partspec);
                }
                if (reportuser != "" && reportuser != null)
                {
                    sqltemp += "and AA.usercode like '%'+@reportuser+'%' ";
                    dp.Add("@reportuser", reportuser);
                }

                // Only the opening date decides whether a date filter is applied. The two dates
                // are widened to whole days. For example, "2020-01-01" and "2020-01-31" become
                // 2020-01-01 00:00:00 and 2020-01-31 23:59:59.
                if (reportdateopendate != "" && reportdateopendate != null)
                {
                    sqltemp += "and AA.report_date between @reportdateopendate and @reportdateclosedate ";
                    dp.Add("@reportdateopendate", reportdateopendate+" 00:00:00");
                    dp.Add("@reportdateclosedate", reportdateclosedate+" 23:59:59");
                }

                // With no filters, a dummy true condition is used so that the WHERE below still
                // has a predicate.
                if (sqltemp == "")
                {
                    sqltemp = "and 1=1 ";
                }
                // Removes the first three characters, "and", leaving a leading space. For example,
                // "and AA.verify=@verify " becomes " AA.verify=@verify ", which sits directly
                // after "where" in the query text.
                sqltemp = sqltemp.Substring(3);
                // The inner query flattens report headers (A) and their report lines (B) with
                // order, step, equipment, route, price and user data. It exposes A.id as id and
                // B.id as sbid, which the save methods later send back. Only style 'B' rows on
                // orders whose status is not CLOSED are listed. Because M is left-joined but
                // filtered in WHERE, rows with no order record are excluded as well.
                string cmdText = @"select *  from(
                            select A.id,B.id as sbid,A.wo_code,A.materiel_code as partnumber,P.partname,P.partspec,A.task_qty,M.wkshp_code,G.org_name as wkshp_name,A.eqp_code,E.name as eqp_name,
                            M.route_code,R.name as route_name,A.step_seq,A.step_code,S.stepname,S.flwtype,D.first_choke,D.last_choke,T.unprice,B.report_person as usercode,U.username,
                            B.report_date,B.report_qty,B.ng_qty,B.bad_qty,B.verify,B.bad_money 
                            from TK_Wrk_Record A
                            inner join TK_Wrk_RecordSub B on A.id=B.m_id
                            left join TK_Wrk_Man M on A.wo_code=M.wo_code
                            left join TStep S on A.step_code=S.stepcode
                            left join TPrteEqp_Stad T on A.materiel_code=T.materiel_code and M.route_code=T.route_code and A.step_code=T.step_code and A.eqp_code=T.eqp_code
                            left join TMateriel_Info P on A.materiel_code=P.partcode
                            left join TOrganization G on M.wkshp_code=G.org_code
                            left join TEqpInfo E on A.eqp_code=E.code
                            left join TFlw_Rout R on M.route_code=R.code
                            left join TFlw_Rtdt D on M.route_code=D.rout_code and A.step_code=D.step_code
                            left join TUser U on B.report_person=U.usercode
                            where A.style='B' and B.style='B' and M.status<>'CLOSED'
                            ) as AA where" + sqltemp + "";
                // The helper applies the sort column and direction from prop and order, and the
                // row window from startNum to endNum. It also returns the total number of matches
                // through count, which goes into mes.count for the pager.
                var data = DapperHelper.GetPageList<object>(cmdText, dp, prop, order, startNum, endNum, out count);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = data.ToList();
                return mes;
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
                return mes;
            }
            finally 
            { 
            
            }
             
        }

        /// <summary>
        /// 保存修改事务
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderStepUpdateSeave(string username,List<UpdateProductReport> json)
        {
            // Validates every submitted report edit against the quantities of neighbouring steps,
            // then applies all accepted edits as increments in one transaction. The first item
            // that fails validation returns at once, and nothing is written.
            ToMessage mes = new ToMessage();
            bool flag;
            string strSql = "";
            List<object> parms = new List<object>();
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // One timestamp is shared by every update in this call.
                string now = DateTime.Now.ToString();
                parms.Clear();
                // The checks read stored totals only. Edits to other items in the same list are
                // not yet written when each item is checked, so they are not seen.
                for (int i = 0; i < json.Count; i++)
                {
                    //修改前首道工序的数量不能大于工单任务总数
                    if (json[i].flw_type.ToString() == "Z")
                    {

                        // The "Z" branch is chosen from the row's first_choke and last_choke
                        // flags. A first step is checked against the order task quantity and the
                        // next step. A last step is checked against the previous step. Any other
                        // step is checked against both neighbours.
                        if (json[i].first_choke == "Y")
                        {
                            // The row's new report_qty, ng_qty and bad_qty values are used for
                            // validation. The updates further down apply the *_dvalue fields
                            // instead.
                            decimal report_qty = decimal.Parse(json[i].report_qty.ToString());
                            decimal ng_qty = decimal.Parse(json[i].ng_qty.ToString());
                            decimal bad_qty = decimal.Parse(json[i].bad_qty.ToString());
                            // Sums the good, NG and bad quantities of every other style 'B' report
                            // for the same order and step. The condition id<>@id leaves out the
                            // record being edited, so its old figures are not counted twice. An
                            // aggregate without GROUP BY always returns exactly one row, and
                            // isnull turns "no rows" into 0, so Rows[0] can be read safely.
                            strSql = @"select isnull(sum(good_qty),0) as good_qty,isnull(sum(ng_qty),0) as ng_qty,isnull(sum(bad_qty),0) as bad_qty   
                                    from TK_Wrk_Record where wo_code=@wo_code and style='B' and id<>@id and step_code=@step_code";
                            // The same DynamicParameters object is reused for every query in this
                            // method. Adding an existing name replaces its value, and earlier
                            // names stay attached to later queries.
                            dp.Add("@wo_code", json[i].wo_code);
                            dp.Add("@id", json[i].id);
                            dp.Add("@step_code", json[i].step_code);
                            DataTable reportrt = DapperHelper.selectdata(strSql, dp);
                            decimal report_dqty = decimal.Parse(reportrt.Rows[0]["good_qty"].ToString());
                            decimal ng_dqty = decimal.Parse(reportrt.Rows[0]["ng_qty"].ToString());
                            decimal bad_dqty = decimal.Parse(reportrt.Rows[0]["bad_qty"].ToString());
                            // Total for this step after the edit. For example, with new values
                            // 30+2+1 and other records 60+0+0, now_qty is 93, which is accepted
                            // against a task quantity of 100.
                            decimal now_qty = report_qty + ng_qty + bad_qty + report_dqty + ng_dqty + bad_dqty;
                            if (now_qty > decimal.Parse(json[i].task_qty.ToString()))
                            {
                                mes.code = "300";
                                mes.count = 0;
                                mes.Message = "自制首道工序修改报工总数量：【"+ now_qty .ToString()+ "】不能大于工单任务数量：【"+ json[i].task_qty.ToString() + "】!";
                                mes.data = null;
                                return mes;
                            }
                            // Sums the reports of the following step (step_seq+1) on the same
                            // order. Continuing the example, a next-step total of 95 would reject
                            // 93, because a first step cannot end up below what the step after it
                            // has already reported.
                            strSql = @"select isnull(sum(good_qty),0) as good_qty,isnull(sum(ng_qty),0) as ng_qty,isnull(sum(bad_qty),0) as bad_qty   
                                    from TK_Wrk_Record where wo_code=@wo_code and style='B'  and step_seq=@step_seq+1";
                            dp.Add("@wo_code", json[i].wo_code);
                            dp.Add("@step_seq", json[i].step_seq);
                            DataTable nextrt = DapperHelper.selectdata(strSql, dp);
                            // Because the query is a bare aggregate, this test always passes. A
                            // missing next step simply yields a total of 0.
                            if (nextrt.Rows.Count > 0)
                            {
                                decimal next_qty = decimal.Parse(nextrt.Rows[0]["good_qty"].ToString());
                                decimal next_ng = decimal.Parse(nextrt.Rows[0]["ng_qty"].ToString());
                                decimal next_bad = decimal.Parse(nextrt.Rows[0]["bad_qty"].ToString());
                                decimal next_now = next_qty + next_ng + next_bad;
                                if (now_qty < next_now)
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "自制首道工序修改报工总数量：【" + now_qty.ToString() + "】不能小于下道工序报工总数量：【" + next_now.ToString() + "】,请输入合法数值或先修改下道工序报工数量!";
                                    mes.data = null;
                                    return mes;
                                }
                            }
                        }
                        else if (json[i].last_choke == "Y")
                        {
                            // For the last step, the same "this step after the edit" total is
                            // computed as in the first-step branch, but without the task-quantity
                            // limit.
                            decimal report_qty = decimal.Parse(json[i].report_qty.ToString());
                            decimal ng_qty = decimal.Parse(json[i].ng_qty.ToString());
                            decimal bad_qty = decimal.Parse(json[i].bad_qty.ToString());
                            strSql = @"select isnull(sum(good_qty),0) as good_qty,isnull(sum(ng_qty),0) as ng_qty,isnull(sum(bad_qty),0) as bad_qty   
                                    from TK_Wrk_Record where wo_code=@wo_code and style='B' and id<>@id and step_code=@step_code";
                            dp.Add("@wo_code", json[i].wo_code);
                            dp.Add("@id", json[i].id);
                            dp.Add("@step_code", json[i].step_code);
                            DataTable reportrt = DapperHelper.selectdata(strSql, dp);
                            decimal report_dqty = decimal.Parse(reportrt.Rows[0]["good_qty"].ToString());
                            decimal ng_dqty = decimal.Parse(reportrt.Rows[0]["ng_qty"].ToString());
                            decimal bad_dqty = decimal.Parse(reportrt.Rows[0]["bad_qty"].ToString());
                            decimal now_qty = report_qty + ng_qty + bad_qty + report_dqty + ng_dqty + bad_dqty;
                            // Here nextrt holds the totals of step_seq-1, the step before this
                            // one. The last step's total may not exceed what that step reported.
                            strSql = @"select isnull(sum(good_qty),0) as good_qty,isnull(sum(ng_qty),0) as ng_qty,isnull(sum(bad_qty),0) as bad_qty   
                                    from TK_Wrk_Record where wo_code=@wo_code and style='B'  and step_seq=@step_seq-1";
                            dp.Add("@wo_code", json[i].wo_code);
                            dp.Add("@step_seq", json[i].step_seq);
                            DataTable nextrt = DapperHelper.selectdata(strSql, dp);
                            if (nextrt.Rows.Count > 0)
                            {
                                decimal next_qty = decimal.Parse(nextrt.Rows[0]["good_qty"].ToString());
                                decimal next_ng = decimal.Parse(nextrt.Rows[0]["ng_qty"].ToString());
                                decimal next_bad = decimal.Parse(nextrt.Rows[0]["bad_qty"].ToString());
                                decimal next_now = next_qty + next_ng + next_bad;
                                // For example, if the step before totals 80 and the edited last
                                // step would total 85, the edit is rejected. An edit totalling 80
                                // passes.
                                if (now_qty > next_now)
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "自制末道工序修改报工总数量：【" + now_qty.ToString() + "】不能大于上道工序报工总数量：【" + next_now.ToString() + "】,请输入合法数值或先修改上道工序报工数量!";
                                    mes.data = null;
                                    return mes;
                                }
                            }

                        }
                        else
                        {
                            // A middle step must fit between its neighbours, at or below
                            // step_seq-1 and at or above step_seq+1, both checked on the post-edit
                            // total.
                            decimal report_qty = decimal.Parse(json[i].report_qty.ToString());
                            decimal ng_qty = decimal.Parse(json[i].ng_qty.ToString());
                            decimal bad_qty = decimal.Parse(json[i].bad_qty.ToString());
                            strSql = @"select isnull(sum(good_qty),0) as good_qty,isnull(sum(ng_qty),0) as ng_qty,isnull(sum(bad_qty),0) as bad_qty   
                                    from TK_Wrk_Record where wo_code=@wo_code and style='B' and id<>@id and step_code=@step_code";
                            dp.Add("@wo_code", json[i].wo_code);
                            dp.Add("@id", json[i].id);
                            dp.Add("@step_code", json[i].step_code);
                            DataTable reportrt = DapperHelper.selectdata(strSql, dp);
                            decimal report_dqty = decimal.Parse(reportrt.Rows[0]["good_qty"].ToString());
                            decimal ng_dqty = decimal.Parse(reportrt.Rows[0]["ng_qty"].ToString());
                            decimal bad_dqty = decimal.Parse(reportrt.Rows[0]["bad_qty"].ToString());
                            decimal now_qty = report_qty + ng_qty + bad_qty + report_dqty + ng_dqty + bad_dqty;
                            // The query for step_seq-1 runs first. Its result is held in nextrt
                            // and is used as the upper bound.
                            strSql = @"select isnull(sum(good_qty),0) as good_qty,isnull(sum(ng_qty),0) as ng_qty,isnull(sum(bad_qty),0) as bad_qty   
                                    from TK_Wrk_Record where wo_code=@wo_code and style='B'  and step_seq=@step_seq-1";
                            dp.Add("@wo_code", json[i].wo_code);
                            dp.Add("@step_seq", json[i].step_seq);
                            DataTable nextrt = DapperHelper.selectdata(strSql, dp);
                            if (nextrt.Rows.Count > 0)
                            {
                                decimal next_qty = decimal.Parse(nextrt.Rows[0]["good_qty"].ToString());
                                decimal next_ng = decimal.Parse(nextrt.Rows[0]["ng_qty"].ToString());
                                decimal next_bad = decimal.Parse(nextrt.Rows[0]["bad_qty"].ToString());
                                decimal next_now = next_qty + next_ng + next_bad;
                                // For example, if the previous step totals 80 and this step would
                                // total 85, the method stops here, before the lower-bound query
                                // runs.
                                if (now_qty > next_now)
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "自制工序修改报工总数量：【" + now_qty.ToString() + "】不能大于上道工序报工总数量：【" + next_now.ToString() + "】,请输入合法数值或先修改上道工序报工数量!";
                                    mes.data = null;
                                    return mes;
                                }
                            }
                            // Here previousrt holds the totals of step_seq+1, the following step,
                            // and is used as the lower bound.
                            strSql = @"select isnull(sum(good_qty),0) as good_qty,isnull(sum(ng_qty),0) as ng_qty,isnull(sum(bad_qty),0) as bad_qty   
                                    from TK_Wrk_Record where wo_code=@wo_code and style='B'  and step_seq=@step_seq+1";
                            dp.Add("@wo_code", json[i].wo_code);
                            dp.Add("@step_seq", json[i].step_seq);
                            DataTable previousrt = DapperHelper.selectdata(strSql, dp);
                            if (previousrt.Rows.Count > 0)
                            {
                                decimal previous_qty = decimal.Parse(previousrt.Rows[0]["good_qty"].ToString());
                                decimal previous_ng = decimal.Parse(previousrt.Rows[0]["ng_qty"].ToString());
                                decimal previous_bad = decimal.Parse(previousrt.Rows[0]["bad_qty"].ToString());
                                decimal previous_now = previous_qty + previous_ng + previous_bad;
                                // For example, if the following step totals 50 and this step would
                                // total 45, the method rejects the edit and asks for the later
                                // step to be corrected first.
                                if (now_qty < previous_now)
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "自制工序修改报工总数量：【" + now_qty.ToString() + "】不能小于下道工序报工总数量：【" + previous_now.ToString() + "】,请输入合法数值或先修改下道工序报工数量!";
                                    mes.data = null;
                                    return mes;
                                }
                            }
                        }

                        //修改工序报工表
                        strSql = @"update TK_Wrk_RecordSub set report_qty=report_qty+@repair_qty,ng_qty=ng_qty+@ng_qty,bad_qty=bad_qty+@bad_qty,bad_money=bad_money+@bad_money,
                                updatereportuser=@updatereportuser,updatereportdate=@updatereportdate
                                where  m_id=@m_id and id=@id and style='B'";
                        // The four statements for one item add the same deltas to several tables,
                        // so they stay in step with each other. First comes the report line, keyed
                        // by m_id (header id) and id (line id, sbid). It also gets the bad-money
                        // delta and the editing user and time.
                        parms.Add(new
                        {
                            sql = strSql,
                            e = new
                            {
                                m_id = int.Parse(json[i].id),
                                id = int.Parse(json[i].sbid),
                                repair_qty = decimal.Parse(json[i].report_dvalue),
                                ng_qty = decimal.Parse(json[i].ng_dvalue),
                                bad_qty = decimal.Parse(json[i].bad_dvalue),
                                bad_money = decimal.Parse(json[i].badmoney_dvalue),
                                updatereportuser = username,
                                updatereportdate = now
                            }
                        });
                        //修改主表生产qty
                        strSql = @"update TK_Wrk_Record set good_qty=good_qty+@good_qty,ng_qty=ng_qty+@ng_qty,bad_qty=bad_qty+@bad_qty
                                    where wo_code=@wo_code and step_code=@step_code and id=@id and style='B'";
                        // Applies the same good, NG and bad deltas to the report header, matched
                        // by order, step and header id.
                        parms.Add(new
                        {
                            sql = strSql,
                            e = new
                            {
                                good_qty = decimal.Parse(json[i].report_dvalue),
                                ng_qty = decimal.Parse(json[i].ng_dvalue),
                                bad_qty = decimal.Parse(json[i].bad_dvalue),
                                wo_code = json[i].wo_code,
                                step_code = json[i].step_code,
                                id = int.Parse(json[i].id)
                            }
                        });
                        //修改工序任务表数量
                        strSql = @"update TK_Wrk_Step set good_qty=good_qty+@good_qty,ng_qty=ng_qty+@ng_qty,bad_qty=bad_qty+@bad_qty
                                    where wo_code=@wo_code and seq=@step_seq and step_code=@step_code";
                        // Applies the deltas to the step task row for this order and sequence, the
                        // same table MesOrderStepCheckSearch reads step data from.
                        parms.Add(new
                        {
                            sql = strSql,
                            e = new
                            {
                                good_qty = decimal.Parse(json[i].report_dvalue),
                                ng_qty = decimal.Parse(json[i].ng_dvalue),
                                bad_qty = decimal.Parse(json[i].bad_dvalue),
                                wo_code = json[i].wo_code,
                                step_seq = json[i].step_seq,
                                step_code = json[i].step_code
                            }
                        });
                        //修改自制报废表满量
                        strSql = @"update CSR_WorkRecord_Defect set defect_qty=defect_qty+@ng_qty,updatereportuser=@updatereportuser,updatereportdate=@updatereportdate
                                    where wo_code=@wo_code and step_code=@step_code and record_id=@id and style='B'";
                        // Only the NG delta is added to the matching defect record, keyed by the
                        // report header id in record_id.
                        parms.Add(new
                        {
                            sql = strSql,
                            e = new
                            {
                                ng_qty = decimal.Parse(json[i].ng_dvalue),
                                wo_code = json[i].wo_code,
                                step_code = json[i].step_code,
                                id = int.Parse(json[i].id),
                                updatereportuser = username,
                                updatereportdate = now
                            }
                        });
                    }
                    // Items with flw_type "S", and any type other than "Z", add no statements and
                    // are not validated.
                    if (json[i].flw_type.ToString() == "S")
                    {

                    }
                }
                // Once every item has passed, all collected updates run in one transaction, and
                // only its flag decides between the success reply and the failure reply.
                flag = DapperHelper.DoTransaction(parms);
                if (flag)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "修改报工成功!";
                    mes.data = null;
                    return mes;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "修改报工失败!";
                    mes.data = null;
                    return mes;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
                return mes;
            }

        }
        //保存审核事务
        public static ToMessage MesOrderStepVerifySeave(string username,List<UpdateProductReport> json)
        {
            // Marks the submitted report lines as verified and keeps a snapshot of each in a
            // verification table. No quantity checks run here, and all rows go in one transaction.
            ToMessage mes = new ToMessage();
            bool flag;
            string strSql = "";
            List<object> parms = new List<object>();
            try
            {
                // All verified rows share this timestamp as their verifydate.
                string now = DateTime.Now.ToString();
                parms.Clear();
                // Each item adds three statements in order: flag the report line, flag the defect
                // record, insert the snapshot. A parse error on id or sbid throws before
                // DoTransaction, so no row is marked.
                for (int i = 0; i < json.Count; i++)
                {
                    //自制产品
                    //修改报工日志表
                    strSql = @"update TK_Wrk_RecordSub set verify=@verify,verifyuser=@verifyuser,verifydate=@verifydate
                                where  m_id=@m_id and id=@id and style='B'";
                    // Sets verify to "Y" on the report line, which is what the verify filter of
                    // MesOrderStepVerifySearch matches through B.verify.
                    parms.Add(new
                    {
                        sql = strSql,
                        e = new
                        {
                            m_id = int.Parse(json[i].id),
                            id = int.Parse(json[i].sbid),
                            verify = "Y",
                            verifyuser = username,
                            verifydate = now
                        }
                    });
                    //修改自制报废表满量记录表verify状态
                    strSql = @"update CSR_WorkRecord_Defect set verify=@verify,verifyuser=@verifyuser,verifydate=@verifydate
                                    where wo_code=@wo_code and step_code=@step_code and record_id=@id and style='B'";
                    // Flags the defect record for the same order, step and report header id as
                    // verified, with the same user and time.
                    parms.Add(new
                    {
                        sql = strSql,
                        e = new
                        {
                            wo_code = json[i].wo_code,
                            step_code = json[i].step_code,
                            id = int.Parse(json[i].id),
                            verify = "Y",
                            verifyuser = username,
                            verifydate = now
                        }
                    });
                    //工序报工主表
                    strSql = @"insert into  TK_WorkRecord_Verify(report_id,report_sbid,wo_code,partnumber,task_qty,wkshp_code,eqp_code,route_code,
                            step_seq,step_code,flw_type,first_choke,last_choke,unprice,usergroup_code,usercode,report_date,report_qty,report_dvalue,ng_qty,ng_dvalue,bad_qty,bad_dvalue,bad_money,badmoney_dvalue) 
                            values(@report_id,@report_sbid,@wo_code,@partnumber,@task_qty,@wkshp_code,@eqp_code,@route_code,
                            @step_seq,@step_code,@flw_type,@first_choke,@last_choke,@unprice,@usergroup_code,@usercode,@report_date,@report_qty,@report_dvalue,@ng_qty,@ng_dvalue,@bad_qty,@bad_dvalue,@bad_money,@badmoney_dvalue)";
                    // Copies every submitted field as a string, including both the stored
                    // quantities and their *_dvalue deltas. usergroup_code is always written as
                    // "". Any null field throws on ToString and is handled by the catch.
                    parms.Add(new
                    {
                        sql = strSql,
                        e = new
                        {
                            report_id = json[i].id.ToString(),
                            report_sbid = json[i].sbid.ToString(),
                            wo_code = json[i].wo_code.ToString(),
                            partnumber = json[i].partnumber.ToString(),
                            task_qty = json[i].task_qty.ToString(),
                            wkshp_code = json[i].wkshp_code.ToString(),
                            eqp_code = json[i].eqp_code.ToString(),
                            route_code = json[i].route_code.ToString(),
                            step_seq = json[i].step_seq.ToString(),
                            step_code = json[i].step_code.ToString(),
                            flw_type = json[i].flw_type.ToString(),
                            first_choke = json[i].first_choke.ToString(),
                            last_choke = json[i].last_choke.ToString(),
                            unprice = json[i].unprice.ToString(),
                            usergroup_code = "",
                            usercode = json[i].usercode.ToString(),
                            report_date = json[i].report_date.ToString(),
                            report_qty = json[i].report_qty.ToString(),
                            report_dvalue = json[i].report_dvalue.ToString(),
                            ng_qty = json[i].ng_qty.ToString(),
                            ng_dvalue = json[i].ng_dvalue.ToString(),
                            bad_qty = json[i].bad_qty.ToString(),
                            bad_dvalue = json[i].bad_dvalue.ToString(),
                            bad_money = json[i].bad_money.ToString(),
                            badmoney_dvalue = json[i].badmoney_dvalue.ToString()
                        }
                    });
                }
                // Commits the flags and snapshots for every item together. The flag decides the
                // reply, and an exception inside the helper is turned into a code "300" reply by
                // the catch.
                flag = DapperHelper.DoTransaction(parms);
                if (flag)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "审核报工成功!";
                    mes.data = null;
                    return mes;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "审核报工失败!";
                    mes.data = null;
                    return mes;
                }
            }
            catch (Exception e)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
                return mes;
            }

        }
        #endregion
    }
}
