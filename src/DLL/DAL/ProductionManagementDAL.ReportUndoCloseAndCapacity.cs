/*
 * Handles reversing approval of production reports, deleting inspection reports, batch-closing and
 * reopening work orders, and reading and saving capacity plans with their shift calendars. Each
 * write method collects its statements as anonymous objects carrying the SQL text in sqlexec and
 * the parameters in par. The whole list is handed to DapperHelper.DoTransaction in one call, after
 * the loop that builds it. The search methods append an "and ..." clause and a Dapper parameter
 * for each non-empty filter, then page through DapperHelper.GetPageList. Every method reports
 * through ToMessage: code "200" on success, "300" on a false result or on an exception, whose
 * message is copied into Message.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// 工单/工序下达相关功能
    /// </summary>
    public partial class ProductionManagementDAL
    {
        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="json">要反审核的报工</param>
        /// <returns></returns>
        public static ToMessage MesOrderStepNoVerifySeave(string username, List<UpdateProductReport> json)
        {
            ToMessage mes = new ToMessage();
            string sqlexec = "";
            List<object> list_sql = new List<object>();
            try
            {
                string systemTime = DateTime.Now.ToString();
                list_sql.Clear();//列表中加入要执行的sql语句
                // Each report adds three statements in a fixed order: clear the approval on its
                // sub record, clear it on its defect rows, then delete its approval log rows.
                for (int c = 0; c < json.Count; c++)
                {
                    //报工
                    sqlexec = @"update TK_Wrk_RecordSub set verify=@verify,verifyuser=@verifyuser,verifydate=@verifydate
                                where  m_id=@m_id and id=@id and style='B'";
                    // int.Parse throws on a non-numeric id or sbid. The catch then returns "300",
                    // and no statement runs, because nothing executes until the loop has finished.
                    // Approval is cleared by setting verify to "N" and blanking the approver and
                    // the date.
                    list_sql.Add(new { sqlexec, par = new { m_id = int.Parse(json[c].id), id = int.Parse(json[c].sbid), verify = "N", verifyuser = "", verifydate = "" } });
                    //缺陷
                    sqlexec = @"update CSR_WorkRecord_Defect set verify=@verify,verifyuser=@verifyuser,verifydate=@verifydate
                                    where wo_code=@wo_code and step_code=@step_code and record_id=@id and style='B'";
                    // Defect rows are tied to the report header id (json.id) through record_id,
                    // not to the sub record id.
                    list_sql.Add(new { sqlexec, par = new { wo_code = json[c].wo_code, step_code = json[c].step_code, id = int.Parse(json[c].id), verify = "N", verifyuser = "", verifydate = "" } });
                    //报工审核记录
                    sqlexec = "delete from TK_WorkRecord_Verify where wo_code=@wo_code and report_id=@report_id and report_sbid=@report_sbid and step_seq=@step_seq and step_code=@step_code";
                    // The log row must match all five keys, so a report with a different step_seq
                    // or step_code leaves its log row in place.
                    list_sql.Add(new { sqlexec, par = new { report_id = json[c].id.ToString(), report_sbid = json[c].sbid.ToString(), wo_code = json[c].wo_code.ToString(), step_seq = json[c].step_seq.ToString(), step_code = json[c].step_code.ToString() } });
                }
                // A false result gives "300" with a generic message; the exception text is only
                // surfaced when a statement in this method throws.
                bool result = DapperHelper.DoTransaction(list_sql);
                if (result == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "反审核报工成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "反审核报工失败!";
                    mes.data = null;
                }
            }
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="json">要删除的报工</param>
        /// <returns></returns>
        public static ToMessage MesOrderStepDeleteSeave(string username, List<UpdateProductReport> json)
        {
            ToMessage mes = new ToMessage();
            string sqlexec = "";
            string[] stepid = new string[0];
            List<object> list_sql = new List<object>();
            DynamicParameters sqlpar = new DynamicParameters();
            try
            {
                string systemTime = DateTime.Now.ToString();
                list_sql.Clear();//列表中加入要执行的sql语句
                for (int c = 0; c < json.Count; c++)
                {
                    // Only reports whose flw_type is "Z" add statements. Items of any other type
                    // are skipped without a message, so a list with only such items reaches
                    // DoTransaction empty.
                    if (json[c].flw_type.ToString() == "Z")//检验
                    {
                        //取当前工序的下一道工序是否已报工
                        sqlexec = @"select * from TK_Wrk_Record where wo_code=@wo_code and style='S'  and step_seq=@step_seq+1";
                        // The same sqlpar object is reused for every item and for both checks.
                        // Adding a name that is already present replaces the earlier value, so
                        // each query sees the current item's values.
                        sqlpar.Add("@wo_code", json[c].wo_code);
                        sqlpar.Add("@step_seq", json[c].step_seq);
                        DataTable sdt = DapperHelper.selectdata(sqlexec, sqlpar);
                        if (sdt.Rows.Count > 0)
                        {
                            sqlexec = @"select * from TK_Wrk_Record where wo_code=@wo_code and style='B'  and step_seq=@step_seq+1";
                            sqlpar.Add("@wo_code", json[c].wo_code);
                            sqlpar.Add("@step_seq", json[c].step_seq);
                            DataTable bdt = DapperHelper.selectdata(sqlexec, sqlpar);
                            // If the next step has already been reported, the method returns at
                            // once. Statements queued for earlier items are discarded too, so
                            // nothing in the batch is deleted.
                            if (bdt.Rows.Count > 0)
                            {
                                mes.code = "300";
                                mes.count = 0;
                                mes.Message = "当前工序下道工序已报工不允许删除!";
                                mes.data = null;
                                return mes;
                            }
                        }

                        //删头表 派工
                        sqlexec = @"delete from TK_Wrk_Record where  wo_code=@wo_code and step_seq=@step_seq+1 and style=@style";//删除工序报工
                        // Removes the dispatch record that was created for the next step
                        // (step_seq+1, style 'S'). This is why the guard above refuses once that
                        // step has its own report.
                        list_sql.Add(new { sqlexec, par = new { wo_code = json[c].wo_code.ToString(), step_seq = json[c].step_seq.ToString(), style = "S" } });

                        //删副表
                        //删除缺陷数据和处置数据
                        sqlexec = @"delete from CSR_WorkRecord_Defect where  wo_code=@wo_code and partnumber=@partnumber and step_seq=@step_seq and step_code=@step_code and record_id=@record_id and style=@style ";//删除缺陷
                        // Defect rows and handling rows of this report are removed before the sub
                        // and header rows. Both are keyed by the header id, through record_id and
                        // record_subid respectively.
                        list_sql.Add(new { sqlexec, par = new { wo_code = json[c].wo_code.ToString(), partnumber = json[c].partnumber.ToString(), step_seq = json[c].step_seq.ToString(), step_code = json[c].step_code.ToString(), record_id = int.Parse(json[c].id), style = "B" } });
                        sqlexec = @"delete from CSR_WorkRecord_DefectHandle where  wo_code=@wo_code and partnumber=@partnumber and step_seq=@step_seq and step_code=@step_code and record_subid=@record_subid and style=@style";//删除处置
                        list_sql.Add(new { sqlexec, par = new { wo_code = json[c].wo_code.ToString(), partnumber = json[c].partnumber.ToString(), step_seq = json[c].step_seq.ToString(), step_code = json[c].step_code.ToString(), record_subid = int.Parse(json[c].id), style = "B" } });
                        sqlexec = @"delete from TK_Wrk_RecordSub where  id=@id and m_id=@m_id and style=@style";//删除派工
                        list_sql.Add(new { sqlexec, par = new { id = int.Parse(json[c].sbid), m_id = int.Parse(json[c].id), style = "B" } });

                        //主表
                        sqlexec = @"delete from TK_Wrk_Record where  id=@id and style=@style";//删除主表
                        // The header is removed last, by id and style 'B', after every row that
                        // refers to it has been queued for deletion.
                        list_sql.Add(new { sqlexec, par = new { id = int.Parse(json[c].id), m_id = int.Parse(json[c].sbid), style = "B" } });

                        //减去已报工数量
                        sqlexec = @"update  TK_Wrk_Step set good_qty=good_qty-@report_qty,ng_qty=ng_qty-@ng_qty,bad_qty=bad_qty-@bad_qty where  wo_code=@wo_code and seq=@step_seq and step_code=@step_code";
                        list_sql.Add(new { sqlexec, par = new { wo_code = json[c].wo_code.ToString(), step_seq = json[c].step_seq.ToString(), step_code = json[c].step_code.ToString(), report_qty = decimal.Parse(json[c].report_qty), ng_qty= decimal.Parse(json[c].ng_qty), bad_qty =decimal.Parse(json[c].bad_qty) } });
                    }
                  
                }
                bool result = DapperHelper.DoTransaction(list_sql);
                if (result == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除报工成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除报工失败!";
                    mes.data = null;
                }
            }
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 工单查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderBitchClosedSearch(string mesorderstus, string mesordercode, string sourceorder, string ordertype, string partcode, string partname, string partspec, int startNum, string creatuser, string createdate, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters sqlpar = new DynamicParameters();
            string join = "";
            try
            {
                // Each non-empty filter adds one clause and one parameter. Code, source, type,
                // part, name, spec and user filters match substrings through LIKE '%'+value+'%';
                // status must match exactly.
                if (mesorderstus != "" && mesorderstus != null)
                {
                    join += "and A.status=@mesorderstus ";
                    sqlpar.Add("@mesorderstus", mesorderstus);
                }
                if (mesordercode != "" && mesordercode != null)
                {
                    join += "and A.wo_code like '%'+@mesordercode+'%' ";
                    sqlpar.Add("@mesordercode", mesordercode);
                }
                if (sourceorder != "" && sourceorder != null)
                {
                    join += "and A.m_po like '%'+@sourceorder+'%' ";
                    sqlpar.Add("@sourceorder", sourceorder);
                }
                if (ordertype != "" && ordertype != null)
                {
                    join += "and A.wotype like '%'+@ordertype+'%' ";
                    sqlpar.Add("@ordertype", ordertype);
                }
                if (partcode != "" && partcode != null)
                {
                    join += "and A.materiel_code like '%'+@partcode+'%' ";
                    sqlpar.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    join += "and B.partname like '%'+@partname+'%' ";
                    sqlpar.Add("@partname", partname);
                }
                if (partspec != "" && partspec != null)
                {
                    join += "and B.partspec like '%'+@partspec+'%' ";
                    sqlpar.Add("@partspec", partspec);
                }
                if (createdate != "" && createdate != null)
                {
                    // lm_date is converted with style 23, so createdate must be a yyyy-mm-dd
                    // string to match a whole day.
                    join += "and CONVERT(varchar(100),A.lm_date,23)=@createdate ";
                    sqlpar.Add("@createdate", createdate);
                }
                if (creatuser != "" && creatuser != null)
                {
                    join += "and U.username like '%'+@creatuser+'%' ";
                    sqlpar.Add("@creatuser", creatuser);
                }
                // The fixed WHERE clause already exists, so "and 1=1" is just a condition that
                // always holds when no filter was given.
                if (join == "")
                {
                    join = "and 1=1 ";
                }


                int totalCount;//定义总数
                // good_qty, ng_qty and bad_qty add up only the steps flagged isend='Y'. They come
                // back null for a work order that has no such step. Work orders with is_delete '1'
                // are excluded, and every lookup is a left join, so a missing part, workshop or
                // user only nulls those columns.
                string str_sql = @"select A.id, A.status,A.wotype,A.wo_code,A.materiel_code as partcode,B.partname,B.partspec,A.plan_qty,A.wkshp_code,C.org_name as wkshp_name,
                            A.route_code,E.name as route_name,A.stck_code,F.name as stck_name,A.plan_startdate,A.plan_enddate,A.piroque,A.sourceid,A.m_po,U.username as lm_user,A.lm_date
                            ,(select sum(S.good_qty)  from TK_Wrk_Step S where S.wo_code=A.wo_code and S.isend='Y') as good_qty
                            ,(select sum(S.ng_qty)  from TK_Wrk_Step S where S.wo_code=A.wo_code and S.isend='Y') as ng_qty
                            ,(select sum(S.bad_qty)  from TK_Wrk_Step S where S.wo_code=A.wo_code and S.isend='Y') as bad_qty
                            from TK_Wrk_Man A
                            left join TMateriel_Info B on A.materiel_code=B.partcode
                            left join TOrganization C on A.wkshp_code=C.org_code
                            left join T_Sec_Stck D on A.stck_code=D.code 
                            left join TFlw_Rout E on A.route_code=E.code
                            left join T_Sec_Stck F on A.stck_code=F.code 
                            left join TUser U on A.lm_user=U.usercode 
                            where A.is_delete<>'1' " + join;
                // The sort column and direction and the startNum/endNum range are passed through,
                // and the total number of matching rows comes back in totalCount for mes.count.
                var list = DapperHelper.GetPageList<dynamic>(str_sql, sqlpar, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }

            return mes;
        }
        /// <summary>
        /// Closes every work order in dt. Each row must carry a WO_CODE column; if it is missing,
        /// the lookup throws and "300" is returned with nothing executed.
        /// </summary>
        public static ToMessage MesOrderBitchClosedSeave(string username,  DataTable dt)
        {
            ToMessage mes = new ToMessage();
            //保存语句
            string sqlexec = "";
            List<object> list_sql = new List<object>();
            DynamicParameters sqlpar = new DynamicParameters();
            try
            {
                //修改语句
                for (int c = 0; c < dt.Rows.Count; c++)
                {
                    // All steps of the order are set to CLOSED first, then the header is closed
                    // with the closing user and time, in the same batch.
                    sqlexec = "update TK_Wrk_Step set status='CLOSED'  where wo_code=@wocode";
                    list_sql.Add(new { sqlexec, par = new { wocode = dt.Rows[c]["WO_CODE"].ToString() } });
                    sqlexec = "update TK_Wrk_Man set status='CLOSED',closeuser=@username,closedate=@closedate  where wo_code=@wocode";

                    // The time is taken per row as DateTime.Now.ToString(), so the stored text
                    // follows the server's current culture format.
                    string time = DateTime.Now.ToString();//系统时间 
                    list_sql.Add(new { sqlexec, par = new { wocode = dt.Rows[c]["WO_CODE"].ToString(), username = username, closedate = time } });
                }

                bool result = DapperHelper.DoTransaction(list_sql);
                if (result == true)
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
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }

            return mes;
        }
        /// <summary>
        /// Reopens the work orders in dt by setting the steps and the header back to START.
        /// closeuser and closedate are overwritten with the reopening user and time, not cleared.
        /// </summary>
        public static ToMessage MesOrderBitchAntiClosedSeave(string username,  DataTable dt)
        {
            ToMessage mes = new ToMessage();
            //保存语句
            string sqlexec = "";
            List<object> list_sql = new List<object>();
            DynamicParameters sqlpar = new DynamicParameters();
            try
            {
                //修改语句
                for (int c = 0; c < dt.Rows.Count; c++)
                {
                    sqlexec = "update TK_Wrk_Step set status='START'  where wo_code=@wocode";
                    list_sql.Add(new { sqlexec, par = new { wocode = dt.Rows[c]["WO_CODE"].ToString() } });
                    sqlexec = "update TK_Wrk_Man set status='START',closeuser=@username,closedate=@closedate  where wo_code=@wocode";

                    string time = DateTime.Now.ToString();//系统时间 
                    list_sql.Add(new { sqlexec, par = new { wocode = dt.Rows[c]["WO_CODE"].ToString(), username = username, closedate = time } });
                }

                bool result = DapperHelper.DoTransaction(list_sql);
                if (result == true)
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
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }

            return mes;
        }

        /// <summary>
        /// Returns one row per workshop and equipment type pair, together with the capacity plan
        /// saved for that pair, if any.
        /// </summary>
        public static ToMessage CapacityPlanningSearch(string workshop, string devicetype, string stustype, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters sqlpar = new DynamicParameters();
            string sqlwhere = "";
            try
            {
                if (workshop != "" && workshop != null)
                {
                    // Filters on the derived pair table (workshop and equipment type code) or on
                    // the plan's enable flag. When stustype is set, pairs with no plan drop out,
                    // because their B.enable is null.
                    sqlwhere += "and A.wksp_code=@workshop ";
                    sqlpar.Add("@workshop", workshop);
                }
                if (devicetype != "" && devicetype != null)
                {
                    sqlwhere += "and A.code=@devicetype ";
                    sqlpar.Add("@devicetype", devicetype);
                }
                if (stustype != "" && stustype != null)
                {
                    sqlwhere += "and B.enable=@stustype ";
                    sqlpar.Add("@stustype", stustype);
                }
                if (sqlwhere == "")
                {
                    sqlwhere = "and 1=1 ";
                }

                int totalCount;//定义总数
                // The derived table A keeps the distinct workshop and equipment type pairs whose
                // equipment is used on a route step with first_choke='Y', and tags every pair with
                // ClassType 'D'. The left join to TWkm_capac_plan keeps pairs that have no plan,
                // with null plan columns. Subquery E looks only at plan dates from today onward.
                // For dates d1, d2 and d3 it yields aa "d1~d3", RR "d3" and TT "d1,d2,d3"; STUFF
                // strips the leading comma that FOR XML PATH leaves. C.description='W' keeps only
                // pairs whose organization has description 'W'.
                string str_sql = @"select 
                            B.id             CaptPlanId, 
                            A.wksp_code      CaptPlanWorkShopid,
                            C.org_name       CaptPlanWorkShop,
                            A.code           CaptPlanDeviceTypeid,
                            A.name           CaptPlanDeviceType,
                            A.ClassType      CaptPlanType,
                            E.aa             CaptPlanShopCalendar,
                            E.RR             CaptPlanShopMaxDate,
                            E.TT             CaptPlanShopCalendarList,
                            B.wkshift_code   CaptPlanWorkShiftCode,
                            D.name           CaptPlanWorkShift,
                            D.duration       CaptPlanDuration, 
                            B.lm_date        CaptPlanDate,
                            B.ENABLE         CaptPlanStus,                     
                            G.username       CaptPlanUser
                            FROM( 
                            select distinct B.wksp_code,A.code,A.name,'D' ClassType   from TEqpType A
                            left join TEqpInfo B on A.code=B.eqptype_code
                            left join TFlw_Rteqp C on B.code=C.eqp_code
                            left join TFlw_Rtdt  D on C.step_code=D.step_code
                            where D.first_choke='Y'  --order by A.code
                            )A
                            left join TOrganization C on A.wksp_code=C.org_code
                            left join TWkm_capac_plan B ON A.wksp_code=B.wkshop and A.code=B.eqp_typecode 
                            left join TBas_wkshift_info D on B.wkshift_code=D.code
                            left join TUser  G   on B.lm_user=G.usercode
                            left join (
                               select m_id, 
                               min(CONVERT(varchar(100), wkdate, 23))+'~'+max(CONVERT(varchar(100), wkdate, 23)) aa,
                               max(CONVERT(varchar(100), wkdate, 23))RR,
                               STUFF((
                                    SELECT ',' + CONVERT(varchar(100),t1.wkdate, 23)
                                      FROM TWkm_capac_plan_sub t1
                                      WHERE t1.m_id = t0.m_id
                                      ORDER BY t1.m_id
                                      FOR XML PATH('')), 1, LEN(','), '') AS TT
                                      FROM TWkm_capac_plan_sub t0 where CONVERT(varchar(100), wkdate, 23)>=CONVERT(varchar(100),getdate(), 23) 
                                      GROUP BY t0.m_id  
                             ) E on B.id=E.m_id
                            where C.description='W' " + sqlwhere;
                var list = DapperHelper.GetPageList<dynamic>(str_sql, sqlpar, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = list.ToList();
            }
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }

            return mes;
        }

        public static ToMessage CapacityPlanSubmit(string type, string captplanid, string wkshopcode, string capunitcode, string capsetupcode, string captplantype, string username)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters sqlpar = new DynamicParameters();

            try
            {
                // type must be exactly "Add" or "Update" and is case-sensitive. Any other value
                // runs no SQL and returns an empty message object.
                if (type=="Add")
                {
                    // A new plan always starts enabled ("Y"), and lm_date is stored as
                    // culture-formatted text. Nothing checks whether the workshop and equipment
                    // type pair already has a plan.
                    string str_sql = @"insert into TWkm_capac_plan(wkshop, eqp_typecode, wkshift_code, enable, lm_user, lm_date,classtype) 
                            values(@wkshop,@eqp_typecode,@wkshift_code,@enable,@lm_user,@lm_date,@classtype)";
                    sqlpar.Add("@wkshop", wkshopcode);
                    sqlpar.Add("@eqp_typecode", capunitcode);
                    sqlpar.Add("@wkshift_code", capsetupcode);
                    sqlpar.Add("@enable", "Y");
                    sqlpar.Add("@lm_user", username);
                    sqlpar.Add("@lm_date", DateTime.Now.ToString());
                    sqlpar.Add("@classtype", captplantype);

                    int result = DapperHelper.SQL(str_sql, sqlpar);
                    if (result > 0)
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
                // The update changes only the shift, the user and the time of the plan with this
                // id. wkshopcode, capunitcode and captplantype are not used on this path.
                if(type=="Update")
                {
                    string str_sql = @"update TWkm_capac_plan set wkshift_code=@wkshift_code,lm_user=@username,lm_date=@CreateDate where id=@captplanid";
                    sqlpar.Add("@captplanid", captplanid);
                    sqlpar.Add("@wkshift_code", capsetupcode);
                    sqlpar.Add("@username", username);
                    sqlpar.Add("@CreateDate", DateTime.Now.ToString());
                    // A result of 0, for example when no plan has this id, reports "300" and not
                    // an exception.
                    int result = DapperHelper.SQL(str_sql, sqlpar);
                    if (result > 0)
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
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }

            return mes;
        }

        /// <summary>
        /// Lists the dated shift entries of one plan. Each entry maps the date (yyyy-mm-dd) to name
        /// and the shift code to key. No ORDER BY is applied, and a plan with no entries returns
        /// "200" with an empty list.
        /// </summary>
        public static ToMessage CapacityPlanningCalendar(string captplanid)
        {
            ToMessage mes = new ToMessage();
            string sqlexec = "";
            DynamicParameters sqlpar = new DynamicParameters();
            List<CapaPlan> calist = new List<CapaPlan>();
            try
            {
                sqlexec = @"select CONVERT(varchar(100), wkdate, 23) DataTime,wkshift_code   from TWkm_capac_plan_sub where m_id=@captplanid";
                sqlpar.Add("@captplanid", captplanid);
                DataTable c = DapperHelper.selectdata(sqlexec, sqlpar);//执行语句,并返回查询结果                                              
                for (int a = 0; a < c.Rows.Count; a++)
                {
                    string caldate = c.Rows[a]["DataTime"].ToString();
                    string calsetupname = c.Rows[a]["wkshift_code"].ToString();
                    CapaPlan capaplan = new CapaPlan();
                    capaplan.name = caldate;
                    capaplan.key = calsetupname;
                    calist.Add(capaplan);
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = calist;
            }
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }

            return mes;

        }

        public static ToMessage CapacityPlanningOnclickSelect(string captplanid, string datetime)
        {
            ToMessage mes = new ToMessage();
            string sqlexec = "";
            DynamicParameters sqlpar = new DynamicParameters();
            List<CapacityPlanSect> catlist = new List<CapacityPlanSect>();
            try
            {
                // Lists every shift, with flag "Y" if the plan has an entry for that shift on the
                // given yyyy-mm-dd date, and "N" otherwise. The date filter sits in the join
                // condition rather than in a WHERE clause, so shifts without an entry still
                // appear.
                sqlexec = @"select distinct AA.code,AA.name,(case  when AA.Stus is null then 'N' else 'Y' end) flag
                        from
                        (
                        select A.code,A.name,B.wkshift_code Stus  from TBas_wkshift_info A
                        left join TWkm_capac_plan_sub B on A.code= B.wkshift_code and B.m_id=@captplanid and CONVERT(varchar(100), wkdate, 23)=@datetime
                        ) AA  order by code";

                sqlpar.Add("@captplanid", captplanid);
                sqlpar.Add("@datetime", datetime);
                DataTable c = DapperHelper.selectdata(sqlexec, sqlpar);//执行语句,并返回查询结果 
                for (int i = 0; i < c.Rows.Count; i++)//循环表格行
                {
                    string code = c.Rows[i]["code"].ToString();
                    string name = c.Rows[i]["name"].ToString();
                    string cstus = c.Rows[i]["flag"].ToString();
                    CapacityPlanSect captplan = new CapacityPlanSect();
                    captplan.CapCode = code;
                    captplan.CapName = name;
                    captplan.CapStus = cstus;
                    captplan.list = new List<dynamic>();
                    // One extra query runs per shift, to read its five start-time columns. sqlpar
                    // still holds captplanid and datetime, and @code is replaced on each pass.
                    string str_sql = @"select wktme1_start,wktme2_start,wktme3_start,wktme4_start,wktme5_start  from TBas_wkshift_info where code=@code";
                    sqlpar.Add("@code", code);
                    DataTable d = DapperHelper.selectdata(str_sql, sqlpar);//执行语句,并返回查询结果
                    // The start times that are not blank are added in column order, from
                    // wktme1_start to wktme5_start, so a shift with two start times gives a list
                    // of two. Rows[0] is read directly, which relies on the code having come from
                    // the same shift table.
                    for (int j = 0; j < d.Columns.Count; j++)//循环表格列   
                    {
                        if(d.Rows[0][j].ToString().Trim()!=null && d.Rows[0][j].ToString().Trim() != "")
                        {
                            captplan.list.Add(d.Rows[0][j].ToString());
                        }
                    }
                    catlist.Add(captplan);

                }
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = catlist;
            }
            catch (Exception error)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = error.Message;
                mes.data = null;
            }

            return mes;

        }
    }
}
