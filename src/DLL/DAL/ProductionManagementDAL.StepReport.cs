/*
 * Records production events for the steps of a work order: in-house work reports, dispatch of
 * material to an outsourcing supplier, receipt back from that supplier, and rework handling of
 * defective quantities. Each public method first validates against rows read through DapperHelper.
 * It then queues insert and update statements as anonymous {sqlStr, param} objects in a list and
 * hands the whole list to DapperHelper.DoTransaction, so no write runs before that single call.
 * Header rows in TK_Wrk_Record and TK_Wrk_OutRecord are linked to their sub-rows and defect rows
 * by an id predicted from IDENT_CURRENT before the header insert is queued. Every method returns a
 * ToMessage with code "200" on success, or "300" with a message on rejection, failed batch or
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using VueWebApi.DLL.Models;
using VueWebApi.Tools;
using VueWebApi.Models;
using System.Data.SqlClient;
using Dapper;
using Newtonsoft.Json;

namespace VueWebApi.DLL.DAL
{ 
    public partial class ProductionManagementDAL
    {
        //保存工序生产报工信息
        public static ToMessage SavaMesOrderStepReport(string mesordercode, string partcode, string stepseq, string stepcode, string eqpcode, string usergroupcode,
           string reportuser, string taskqty, string startqty, string reportqty, string ngqty, string badcode,string remarks,string username)
        {    
            // Reply object filled on every exit path: code "200" for success, "300" for any
            // rejection or failure, with count 0 and data null in all cases.
            ToMessage mes = new ToMessage();
            string sqlStr = "";
            // Both arrays start empty so the loops below do nothing unless they are replaced by
            // the Split results.
            string[] saleuser = new string[] { };
            string[] baduser = new string[] { };

            // Write statements collect here in execution order and are only run together by
            // DoTransaction at the end.
            List<object> trans = new List<object>();
            // One parameter bag serves both lookup queries; adding the same names again gives them
            // their values again for the second query.
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // One timestamp string is taken once and reused for every report, lm and defect
                // date in this call, so all rows written together carry the same time.
                string dt = DateTime.Now.ToString();
                // The reporters arrive as one semicolon-separated string; "U1;U2" gives two
                // entries and later two sub-rows.
                saleuser = reportuser.Split(';');
                if (ngqty != "" || ngqty != "0")
                {
                    baduser = badcode.Split(';');
                }
                trans.Clear();
                // Existing in-house report rows (style 'B') for this order and step; their count
                // only selects between the two branches below.
                sqlStr = @"select *  from TK_Wrk_Record where wo_code=@wo_code and step_code=@step_code and style='B'";
                dp.Add("@wo_code", mesordercode, null, null, null);
                dp.Add("@step_code", stepcode, null, null, null);
                DataTable dt1 = DapperHelper.selectdata(sqlStr, dp);


                // Looks up the equipment recorded on the step's 'S' row, joined to TEqpInfo for a
                // readable name, so the report can be tied to the line the step was started on.
                sqlStr = @"select A.eqp_code,B.name  from TK_Wrk_Record A
                        inner join TEqpInfo B on A.eqp_code=B.code
                        where A.wo_code=@wo_code and A.step_code=@step_code and A.style='S'";
                dp.Add("@wo_code", mesordercode, null, null, null);
                dp.Add("@step_code", stepcode, null, null, null);
                DataTable dt3 = DapperHelper.selectdata(sqlStr, dp);
                // Rejects a report from a different line. Example: the step was started on
                // equipment E1 and the caller passes E2, so the reply names E1's line and nothing
                // is queued.
                if (dt3.Rows[0]["EQP_CODE"].ToString() != eqpcode) {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败,当前报工产线应为："+ dt3.Rows[0]["NAME"].ToString() + "!";
                    mes.data = null;
                    return mes;
                }

                // Both branches queue the same header, sub-row and defect statements, so a change
                // to one should be mirrored in the other.
                if (dt1.Rows.Count > 0)
                {
                    // Predicts the id the header insert below will get; ISNULL falls back to 1
                    // when IDENT_CURRENT yields null. The sub-rows and defect rows use this value
                    // as their link.
                    sqlStr = @"select ISNULL(IDENT_CURRENT('TK_Wrk_Record')+1,1) as id";
                    DataTable dt5 = DapperHelper.selecttable(sqlStr);

                    // The header stores the reported good quantity in good_qty. Quantities stay
                    // strings here and are converted by the database when the statement runs.
                    sqlStr = @"insert into  TK_Wrk_Record(wo_code,step_seq,step_code,eqp_code,materiel_code,task_qty,start_qty,good_qty,ng_qty,style,lm_user,lm_date) 
                                values(@mesordercode,@stepseq,@stepcode,@eqpcode,@partcode,@taskqty,@startqty,@reportqty,@ngqty,@style,@lm_user,@lm_date)";
                    trans.Add(new { sqlStr, param = new { mesordercode, stepseq, stepcode, eqpcode, partcode, taskqty, startqty, reportqty, ngqty, style = "B", lm_user = username, lm_date = dt } });

                    // One sub-row per reporter, each carrying the full reportqty and ngqty.
                    // Example: reporters "U1;U2" with reportqty 10 give two sub-rows of 10 each,
                    // while the header holds 10.
                    for (int i = 0; i < saleuser.Length; i++)
                    {
                        sqlStr = @"insert into  TK_Wrk_RecordSub(m_id,eqp_code,report_person,report_date,report_qty,usergroup_code,ng_qty,style,lm_user,lm_date) 
                                values(@m_id,@eqp_code,@report_person,@report_date,@report_qty,@usergroup_code,@ng_qty,@style,@lm_user,@lm_date)";
                        trans.Add(new { sqlStr, param = new { m_id = int.Parse(dt5.Rows[0]["ID"].ToString()), eqp_code = eqpcode, report_person = saleuser[i], report_date = dt, report_qty = reportqty,
                            usergroup_code = usergroupcode, ng_qty = ngqty, style = "B", lm_user = username, lm_date = dt } });
                    }
                    // Defect rows are queued only when codes were given and ngqty is not the
                    // literal "0". Each code gets the whole ngqty; codes "D1;D2" with ngqty 3 give
                    // two rows of 3.
                    if (badcode != "" && ngqty != "0") {
                        for (int i = 0; i < baduser.Length; i++)
                        {
                            sqlStr = @"insert into  CSR_WorkRecord_Defect(record_id,wo_code,partnumber,step_seq,step_code,defect_qty,defect_code,remarks,style,lm_user,lm_date) 
                                values(@record_id,@wo_code,@partcode,@stepseq,@stepcode,@ngqty,@defect_code,@remarks,@style,@lm_user,@lm_date)";
                            trans.Add(new
                            {
                                sqlStr,
                                param = new
                                {
                                    record_id = int.Parse(dt5.Rows[0]["ID"].ToString()),
                                    wo_code= mesordercode, partcode, stepseq, stepcode, 
                                    ngqty,
                                    defect_code= baduser[i],
                                    remarks,
                                    style = "B",
                                    lm_user = username,
                                    lm_date = dt
                                }
                            });
                        }

                    }
                }
                else
                {
                    // Same predicted-id step as the branch above, needed because the children link
                    // to the header by this value.
                    sqlStr = @"select ISNULL(IDENT_CURRENT('TK_Wrk_Record')+1,1) as id";
                    DataTable dt5 = DapperHelper.selecttable(sqlStr);

                    sqlStr = @"insert into  TK_Wrk_Record(wo_code,step_seq,step_code,eqp_code,materiel_code,task_qty,start_qty,good_qty,ng_qty,style,lm_user,lm_date) 
                                values(@mesordercode,@stepseq,@stepcode,@eqpcode,@partcode,@taskqty,@startqty,@reportqty,@ngqty,@style,@lm_user,@lm_date)";
                    trans.Add(new { sqlStr, param = new { mesordercode, stepseq, stepcode, eqpcode, partcode, taskqty, startqty, reportqty, ngqty, style = "B", lm_user = username, lm_date = dt } });


                    for (int i = 0; i < saleuser.Length; i++)
                    {
                        sqlStr = @"insert into  TK_Wrk_RecordSub(m_id,eqp_code,report_person,report_date,report_qty,usergroup_code,ng_qty,style,lm_user,lm_date) 
                                values(@m_id,@eqp_code,@report_person,@report_date,@report_qty,@usergroup_code,@ng_qty,@style,@lm_user,@lm_date)";
                        trans.Add(new
                        {
                            sqlStr,
                            param = new
                            {
                                m_id = int.Parse(dt5.Rows[0]["ID"].ToString()), eqp_code = eqpcode, report_person = saleuser[i], report_date = dt, report_qty = reportqty,
                                usergroup_code = usergroupcode, ng_qty = ngqty, style = "B", lm_user = username, lm_date = dt
                            }
                        });
                    }
                    if (badcode != ""&& ngqty!="0")
                    {
                        for (int i = 0; i < baduser.Length; i++)
                        {
                            sqlStr = @"insert into  CSR_WorkRecord_Defect(record_id,wo_code,partnumber,step_seq,step_code,defect_qty,defect_code,remarks,style,lm_user,lm_date) 
                                values(@record_id,@wo_code,@partcode,@stepseq,@stepcode,@ngqty,@defect_code,@remarks,@style,@lm_user,@lm_date)";
                            trans.Add(new
                            {
                                sqlStr,
                                param = new
                                {
                                    record_id = int.Parse(dt5.Rows[0]["ID"].ToString()),
                                    wo_code = mesordercode, partcode, stepseq, stepcode,
                                    ngqty,
                                    defect_code = baduser[i],
                                    remarks,
                                    style = "B",
                                    lm_user = username,
                                    lm_date = dt
                                }
                            });
                        }
                    }
                }
                // Adds this report's good and NG quantities to the step's running totals. It is
                // queued last, so it runs with the inserts in the same batch.
                sqlStr = @"update TK_Wrk_Step set good_qty=good_qty+@reportqty,ng_qty=ng_qty+@ngqty  where wo_code=@mesordercode and step_code=@stepcode";
                trans.Add(new { sqlStr, param = new {mesordercode, stepcode, reportqty, ngqty } });

                // Runs every queued statement in list order; a false result yields the generic
                // failure reply.
                bool r = DapperHelper.DoTransaction(trans);
                if (r == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "操作成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                // Exceptions from the lookups, row indexing or int.Parse end here; the reply
                // carries the exception text instead of a fixed message.
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }

            return mes;
        }

        //保存工序外协发料信息
        public static ToMessage SavaMesOrderStepOut(string mesordercode, string partcode, string stepseq, string stepcode, string wxcode, 
            string outuser, string taskqty, string fqty,string username)
        {
            // Records material sent to an outsourcing supplier (wxcode) for a step. Dispatches to
            // the same supplier for the same step accumulate on one 'F' header, and each dispatch
            // adds a sub-row. The step and the whole order are then marked START.
            ToMessage mes = new ToMessage();
            string sqlStr = "";

            List<object> trans = new List<object>();
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // Single timestamp shared by the header, sub-row and lm fields of this dispatch.
                string dt = DateTime.Now.ToString();
                trans.Clear();
                // Finds an existing dispatch header for this order, step and supplier; a match
                // means this is a further dispatch rather than the first one.
                sqlStr = @"select *  from TK_Wrk_OutRecord where wo_code=@wo_code and step_code=@step_code and wx_code=@wx_code and style='F'";
                dp.Add("@wo_code", mesordercode, null, null, null);
                dp.Add("@step_code", stepcode, null, null, null);
                dp.Add("@wx_code", wxcode, null, null, null);
                DataTable dt1 = DapperHelper.selectdata(sqlStr, dp);
                if (dt1.Rows.Count > 0)
                {
                    // Further dispatch: the quantity is added to the header. Example: 50 already
                    // sent plus fqty "20" gives 70. decimal.Parse here throws on non-numeric
                    // input, which the catch reports.
                    sqlStr = @"update TK_Wrk_OutRecord set fqty=fqty+@fqty,lm_user=@username,lm_date=@CreateDate
                             where wo_code=@mesordercode and step_code=@stepcode and wx_code=@wx_code and style='F'";
                    trans.Add(new { sqlStr, param = new { mesordercode, stepcode, wx_code= wxcode, fqty = decimal.Parse(fqty), username, CreateDate = dt } });
                    sqlStr = @"insert into  TK_Wrk_OutRecordSub(m_id,wx_code,out_person,out_time,fqty,style,lm_user,lm_date) 
                                values(@m_id,@wx_code,@out_person,@out_time,@fqty,@style,@lm_user,@lm_date)";
                    // The sub-row links to the existing header's real ID read from dt1, so no id
                    // prediction is needed on this path.
                    trans.Add(new { sqlStr, param = new {m_id= int.Parse(dt1.Rows[0]["ID"].ToString()), wx_code=wxcode, out_person = outuser, out_time = dt, fqty
                        , style = 'F'
                        , lm_user= username, lm_date = dt } });
                }
                else
                {
                    // First dispatch: predicts the header's id so the sub-row queued after it can
                    // reference it.
                    sqlStr = @"select ISNULL(IDENT_CURRENT('TK_Wrk_OutRecord')+1,1) as id";
                    DataTable dt3 = DapperHelper.selecttable(sqlStr);


                    // New 'F' header holding this first quantity; later dispatches update its
                    // fqty.
                    sqlStr = @"insert into  TK_Wrk_OutRecord(wo_code,step_seq,step_code,wx_code,materiel_code,style,fqty,lm_user,lm_date) 
                                values(@mesordercode,@stepseq,@stepcode,@wx_code,@partcode,@style,@fqty,@lm_user,@lm_date)";
                    trans.Add(new
                    {
                        sqlStr,
                        param = new
                        {
                            mesordercode, stepseq, stepcode, wx_code = wxcode, partcode, style= 'F', fqty, lm_user = username, lm_date = dt
                        }
                    });

                    sqlStr = @"insert into  TK_Wrk_OutRecordSub(m_id,wx_code,out_person,out_time,fqty,style,lm_user,lm_date) 
                                values(@m_id,@wx_code,@out_person,@out_time,@fqty,@style,@lm_user,@lm_date)";
                    trans.Add(new
                    {
                        sqlStr,
                        param = new
                        {
                            m_id = int.Parse(dt3.Rows[0]["ID"].ToString()),
                            wx_code = wxcode, out_person = outuser, out_time = dt, fqty
                            , style = 'F'
                            , lm_user = username,
                            lm_date = dt
                        }
                    });
                }


                // Marks the step as started. The order's header in TK_Wrk_Man is marked START as
                // well, by wo_code alone.
                sqlStr = @"update TK_Wrk_Step set status='START'  where wo_code=@mesordercode and step_code=@stepcode";
                trans.Add(new { sqlStr, param = new { mesordercode, stepcode } });

                sqlStr = @"update TK_Wrk_Man set status='START'  where wo_code=@mesordercode";
                trans.Add(new { sqlStr, param = new { mesordercode} });

                // Nothing has been written before this call; the dispatch succeeds or fails as one
                // batch result.
                bool r = DapperHelper.DoTransaction(trans);
                if (r == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "发料成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "发料失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                // Parse and lookup exceptions give a 300 reply with the exception text.
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }

            return mes;

        }


        //保存工序外协收货信息
        public static ToMessage SavaMesOrderStepIn(string mesordercode, string partcode, string stepseq, string stepcode, string wxcode,
            string inuser, string taskqty, string sqty,string ngqty,string badcode,string remarks, string username)
        {
            // Records goods received back from an outsourcing supplier. It checks the supplier
            // against the dispatch, then checks the received good plus NG quantity against what
            // was sent and what was already received. It queues a new 'S' receipt header, its
            // sub-row and any defect rows, then adds the receipt to the step totals.
            ToMessage mes = new ToMessage();
            string sqlStr = "";
            string[] baduser = new string[] { };

            List<object> trans = new List<object>();
            DynamicParameters dp = new DynamicParameters();
            try
            {
                // Single timestamp shared by every row this receipt writes.
                string dt = DateTime.Now.ToString();
                if (ngqty != "" || ngqty != "0")
                {
                    baduser = badcode.Split(';');
                }
                trans.Clear();
                // Earlier receipts ('S' rows) for this order, step and supplier; used for the
                // remaining-quantity check.
                sqlStr = @"select *  from TK_Wrk_OutRecord where wo_code=@wo_code and step_code=@step_code and wx_code=@wx_code and style='S'";
                dp.Add("@wo_code", mesordercode, null, null, null);
                dp.Add("@step_code", stepcode, null, null, null);
                dp.Add("@wx_code", wxcode, null, null, null);
                DataTable dt1 = DapperHelper.selectdata(sqlStr, dp);

                // The dispatch ('F') row for this supplier, joined to TCustomer for its name; no
                // row means material was never sent to this supplier for the step.
                sqlStr = @"select A.wx_code,B.name,A.fqty   from TK_Wrk_OutRecord A
                        inner join TCustomer B on A.wx_code=B.code
                        where A.wo_code=@wo_code and A.step_code=@step_code and wx_code=@wx_code and A.style='F' ";
                dp.Add("@wo_code", mesordercode, null, null, null);
                dp.Add("@step_code", stepcode, null, null, null);
                dp.Add("@wx_code", wxcode, null, null, null);
                DataTable dt3 = DapperHelper.selectdata(sqlStr, dp);

                // Supplier mismatch: the reply lists the names of the suppliers the step was
                // actually sent to, and nothing is written.
                if (dt3.Rows.Count <= 0) {
                    sqlStr = @"select A.wx_code,B.name,A.fqty   from TK_Wrk_OutRecord A
                        inner join TCustomer B on A.wx_code=B.code
                        where A.wo_code=@wo_code and A.step_code=@step_code and A.style='F' ";
                    // Re-adding the names on the shared bag refreshes the values for this broader
                    // query, which ignores the supplier filter.
                    dp.Add("@wo_code", mesordercode, null, null, null);
                    dp.Add("@step_code", stepcode, null, null, null);
                    DataTable dt5 = DapperHelper.selectdata(sqlStr, dp);

                    // Collects the supplier names of every dispatch row for the step and joins
                    // them with commas for the message, e.g. "A,B".
                    var dtlist = dt5.AsEnumerable().Select(x => x.Field<string>("NAME")).ToList().ToList();
                    string dtlist1 = string.Join(",", dtlist.Select(x => x.ToString()).ToArray());
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败,当前收料外协供方与发料外协供应商不匹配,应为：【" + dtlist1 + "】!";
                    mes.data = null;
                    return mes;
                }

                // First guard: a single receipt cannot exceed the dispatched quantity. Example:
                // 100 sent, 80 good plus 30 NG gives 110 > 100, so it is rejected. decimal.Parse
                // throws on empty or non-numeric input, which the catch reports.
                if (decimal.Parse(sqty) + decimal.Parse(ngqty) > decimal.Parse(dt3.Rows[0]["FQTY"].ToString()))
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败,当前收料数量+不良数量,不能大于发料数量:"+ dt3.Rows[0]["FQTY"].ToString() + "!";
                    mes.data = null;
                    return mes;
                }

                if (dt1.Rows.Count > 0)
                {
                    

                    // The remaining quantity is the dispatched FQTY minus what has already been
                    // received, good, defective and scrapped. Example: 100 sent, 60 good and 10
                    // defective received so far, a new receipt of 30 good plus 15 defective gives
                    // 115 > 100, so it is rejected and 30 is shown as pending.
                    decimal sqty1 = dt1.AsEnumerable().Select(d => d.Field<decimal>("SQTY") + d.Field<decimal>("NG_QTY") + d.Field<decimal>("BAD_QTY")).Sum();
                    // Total dispatched quantity over the matching 'F' rows, compared against prior
                    // receipts plus this one.
                    decimal fqty = dt3.AsEnumerable().Select(d => d.Field<decimal>("FQTY")).Sum();

                    if (sqty1 + decimal.Parse(sqty)+ decimal.Parse(ngqty) > fqty)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,当前收料数量+不良数量,不能大于待收数量:" + (fqty - sqty1).ToString() + "!";
                        mes.data = null;
                        return mes;
                    }
                    // Predicts the id of the receipt header queued next so the sub-row and defect
                    // rows can reference it.
                    sqlStr = @"select ISNULL(IDENT_CURRENT('TK_Wrk_OutRecord')+1,1) as id";
                    DataTable dt5 = DapperHelper.selecttable(sqlStr);

                    // Unlike dispatch, every receipt inserts its own 'S' header instead of
                    // updating one; the remaining-quantity check above relies on summing these
                    // rows.
                    sqlStr = @"insert into  TK_Wrk_OutRecord(wo_code,step_seq,step_code,wx_code,materiel_code,style,sqty,ng_qty,lm_user,lm_date) 
                                values(@mesordercode,@stepseq,@stepcode,@wx_code,@partcode,@style,@sqty,@ngqty,@lm_user,@lm_date)";
                    trans.Add(new { sqlStr, param = new { mesordercode, stepseq, stepcode, wx_code = wxcode, partcode, style='S', sqty, ngqty, lm_user = username, lm_date = dt } });

                    // The anonymous property is named wxcode to match the @wxcode placeholder in
                    // this statement.
                    sqlStr = @"insert into  TK_Wrk_OutRecordSub(m_id,wx_code,in_person,in_time,sqty,ng_qty,style,lm_user,lm_date) 
                                values(@m_id,@wxcode,@in_person,@in_time,@sqty,@ng_qty,@style,@lm_user,@lm_date)";
                    trans.Add(new {
                        sqlStr, param = new
                        {
                            m_id = int.Parse(dt5.Rows[0]["ID"].ToString()), wxcode, in_person = inuser, in_time = dt, sqty, ng_qty = ngqty, style="S", lm_user = username, lm_date = dt
                        }
                    });

                    // Defect rows with style "S" are queued only when codes were given and ngqty
                    // is not "0"; each code receives the full ngqty.
                    if (badcode != "" && ngqty != "0")
                    {
                        for (int i = 0; i < baduser.Length; i++)
                        {
                            sqlStr = @"insert into  CSR_WorkRecord_Defect(record_id,wo_code,partnumber,step_seq,step_code,defect_qty,defect_code,remarks,style,lm_user,lm_date) 
                                values(@record_id,@wo_code,@partcode,@stepseq,@stepcode,@ngqty,@defect_code,@remarks,@style,@lm_user,@lm_date)";
                            trans.Add(new
                            {
                                sqlStr,
                                param = new
                                {
                                    record_id = int.Parse(dt5.Rows[0]["ID"].ToString()),wo_code=mesordercode, partcode, stepseq, stepcode,ngqty,defect_code= baduser[i],
                                    remarks,
                                    style="S",
                                    lm_user= username,
                                    lm_date = dt
                                }
                            });
                        }
                    }
                }
                else
                {
                    // First receipt for this supplier: only the guard against the dispatched
                    // quantity applies, and the statements queued here match the other branch.
                    sqlStr = @"select ISNULL(IDENT_CURRENT('TK_Wrk_OutRecord')+1,1) as id";
                    DataTable dt5 = DapperHelper.selecttable(sqlStr);

                    sqlStr = @"insert into  TK_Wrk_OutRecord(wo_code,step_seq,step_code,wx_code,materiel_code,style,sqty,ng_qty,lm_user,lm_date) 
                                values(@mesordercode,@stepseq,@stepcode,@wx_code,@partcode,@style,@sqty,@ngqty,@lm_user,@lm_date)";
                    trans.Add(new { sqlStr, param = new { mesordercode, stepseq, stepcode, wx_code = wxcode, partcode, style = 'S', sqty, ngqty, lm_user = username, lm_date = dt } });

                    sqlStr = @"insert into  TK_Wrk_OutRecordSub(m_id,wx_code,in_person,in_time,sqty,ng_qty,style,lm_user,lm_date) 
                                values(@m_id,@wxcode,@in_person,@in_time,@sqty,@ng_qty,@style,@lm_user,@lm_date)";
                    trans.Add(new
                    {
                        sqlStr,
                        param = new
                        {
                            m_id = int.Parse(dt5.Rows[0]["ID"].ToString()),
                            wxcode,in_person = inuser, in_time = dt, sqty, ng_qty = ngqty, style="S",
                            lm_user = username,
                            lm_date = dt
                        }
                    });

                    if (badcode != "" && ngqty != "0")
                    {
                        for (int i = 0; i < baduser.Length; i++)
                        {
                            sqlStr = @"insert into  CSR_WorkRecord_Defect(record_id,wo_code,partnumber,step_seq,step_code,defect_qty,defect_code,remarks,style,lm_user,lm_date) 
                                values(@record_id,@wo_code,@partcode,@stepseq,@stepcode,@ngqty,@defect_code,@remarks,@style,@lm_user,@lm_date)";
                            trans.Add(new
                            {
                                sqlStr,
                                param = new
                                {
                                    record_id = int.Parse(dt5.Rows[0]["ID"].ToString()),
                                    wo_code = mesordercode, partcode, stepseq, stepcode,
                                    ngqty,
                                    defect_code = baduser[i],
                                    remarks,
                                    style = "S",
                                    lm_user = username,
                                    lm_date = dt
                                }
                            });
                        }
                    }
                }
                // Adds the received good and NG quantities to the step totals, the same way an
                // in-house report does.
                sqlStr = @"update TK_Wrk_Step set good_qty=good_qty+@sqty,ng_qty=ng_qty+@ngqty  where wo_code=@mesordercode and step_code=@stepcode";
                trans.Add(new { sqlStr, param = new { mesordercode, stepcode, sqty, ngqty } });

                // All statements queued above run here; before this call the method has only read
                // data.
                bool r = DapperHelper.DoTransaction(trans);
                if (r == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "收成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "收料失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                // Exceptions from parsing or lookups produce a 300 reply with the exception text.
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }

            return mes;
        }


        //工序不良返工
        public static ToMessage EditOrderNgStepSeave(ReportDefectHandle json, string username)
        {
            // Applies rework decisions to NG quantities. Each row of json.Data moves repair_qty
            // from NG to good and bad_qty from NG to scrap on a report record (STYLE "Z") or a
            // supplier receipt (STYLE "S"), and logs a DefectHandle row. The summed amounts are
            // then applied to the step totals.
            ToMessage mes = new ToMessage();
            string sqlStr = "";
            string[] saleuser = new string[] { };

            List<object> trans = new List<object>();
            DynamicParameters dp = new DynamicParameters();
            // Running totals across all handled rows, applied once to TK_Wrk_Step after the loop.
            decimal sumrepair_qty, sumbad_qty;
            sumrepair_qty  = 0;
            sumbad_qty = 0;
            try
            {
                // Single timestamp shared by every DefectHandle row written in this call.
                string dt = DateTime.Now.ToString();
                trans.Clear();

                // Rows with a STYLE other than "Z" or "S" match neither block, so they queue
                // nothing and add nothing to the totals.
                for (int i = 0; i < json.Data.Rows.Count; i++)
                {
                    if (json.Data.Rows[i]["STYLE"].ToString()=="Z") {
                        // Moves quantities inside the report sub-rows whose m_id equals the row's
                        // ID. Example: ng 10, repair 6, bad 3 gives report_qty +6, ng 1 and bad
                        // +3.
                        sqlStr = @"update TK_Wrk_RecordSub set report_qty=report_qty+@repair_qty,ng_qty=ng_qty-@repair_qty-@bad_qty,bad_qty=bad_qty+@bad_qty
                                where  m_id=@m_id and style='B'";
                        trans.Add(new { sqlStr, param = new { m_id = int.Parse(json.Data.Rows[i]["ID"].ToString())
                            , repair_qty = decimal.Parse(json.Data.Rows[i]["REPAIR_QTY"].ToString())
                            , bad_qty = decimal.Parse(json.Data.Rows[i]["BAD_QTY"].ToString())
                        } });

                        // The same shift on the report header, identified by the row's ID together
                        // with its order and step codes.
                        sqlStr = @"update TK_Wrk_Record set good_qty=good_qty+@repair_qty,ng_qty=ng_qty-@repair_qty-@bad_qty,bad_qty=bad_qty+@bad_qty
                        where wo_code=@wo_code and step_code=@step_code and id=@id and style='B'";
                        trans.Add(new { sqlStr, param = new
                        {
                            repair_qty=decimal.Parse(json.Data.Rows[i]["REPAIR_QTY"].ToString())
                            , bad_qty = decimal.Parse(json.Data.Rows[i]["BAD_QTY"].ToString())
                            ,wo_code= json.Data.Rows[i]["WO_CODE"].ToString(), step_code= json.Data.Rows[i]["STEP_CODE"].ToString(), id = int.Parse(json.Data.Rows[i]["ID"].ToString())
                        }
                        });

                        // Logs the decision. record_subid takes the row's M_ID column, and the
                        // style written here is "B" even though the row's STYLE is "Z".
                        sqlStr = @"insert into  CSR_WorkRecord_DefectHandle(record_subid,wo_code,partnumber,step_seq,step_code,repair_qty,bad_qty,defect_code,style,lm_user,lm_date) 
                                values(@record_subid,@wo_code,@partcode,@stepseq,@stepcode,@repair_qty,@bad_qty,@defect_code,@style,@lm_user,@lm_date)";
                        trans.Add(new
                        {
                            sqlStr,
                            param = new
                            {
                                record_subid = int.Parse(json.Data.Rows[i]["M_ID"].ToString())
                                ,wo_code= json.Data.Rows[i]["WO_CODE"].ToString()
                                ,partcode= json.Data.Rows[i]["MATERIEL_CODE"].ToString()
                                ,stepseq= json.Data.Rows[i]["SEQ"].ToString()
                                ,stepcode= json.Data.Rows[i]["STEP_CODE"].ToString()
                                ,repair_qty=decimal.Parse(json.Data.Rows[i]["REPAIR_QTY"].ToString())
                                ,bad_qty=decimal.Parse(json.Data.Rows[i]["BAD_QTY"].ToString())
                                ,defect_code= json.Data.Rows[i]["DEFECT_CODE"].ToString()
                                ,style = "B"
                                ,lm_user=username
                                ,lm_date = dt
                            }
                        });

                        // Adds this row's amounts to the step-level totals.
                        sumrepair_qty = sumrepair_qty +decimal.Parse(json.Data.Rows[i]["REPAIR_QTY"].ToString());
                        sumbad_qty = sumbad_qty + decimal.Parse(json.Data.Rows[i]["BAD_QTY"].ToString());
                    }
                    if (json.Data.Rows[i]["STYLE"].ToString() == "S")
                    {
                        // For supplier receipts, repaired quantity moves into sqty instead of
                        // report_qty; the NG and bad arithmetic is the same as above.
                        sqlStr = @"update TK_Wrk_OutRecordSub set sqty=sqty+@repair_qty,ng_qty=ng_qty-@repair_qty-@bad_qty,bad_qty=bad_qty+@bad_qty
                                where  m_id=@m_id and style='S'";
                        trans.Add(new { sqlStr, param = new
                        { m_id = int.Parse(json.Data.Rows[i]["ID"].ToString())
                            , repair_qty = decimal.Parse(json.Data.Rows[i]["REPAIR_QTY"].ToString())
                            , bad_qty = decimal.Parse(json.Data.Rows[i]["BAD_QTY"].ToString())
                        } });

                        // Applies the same shift to the receipt header, matched by ID, order and
                        // step.
                        sqlStr = @"update TK_Wrk_OutRecord set sqty=sqty+@repair_qty,ng_qty=ng_qty-@repair_qty-@bad_qty,bad_qty=bad_qty+@bad_qty
                        where wo_code=@wo_code and step_code=@step_code and id=@id and style='S'";
                        trans.Add(new
                        {
                            sqlStr,
                            param = new
                            {
                                repair_qty = decimal.Parse(json.Data.Rows[i]["REPAIR_QTY"].ToString())
                                , bad_qty = decimal.Parse(json.Data.Rows[i]["BAD_QTY"].ToString())
                                , wo_code = json.Data.Rows[i]["WO_CODE"].ToString(), step_code = json.Data.Rows[i]["STEP_CODE"].ToString(), id = int.Parse(json.Data.Rows[i]["ID"].ToString())
                            }
                        });

                        // Logs the supplier-side decision with style "S" so it can be told apart
                        // from in-house handling.
                        sqlStr = @"insert into  CSR_WorkRecord_DefectHandle(record_subid,wo_code,partnumber,step_seq,step_code,repair_qty,bad_qty,defect_code,style,lm_user,lm_date) 
                                values(@record_subid,@wo_code,@partcode,@stepseq,@stepcode,@repair_qty,@bad_qty,@defect_code,@style,@lm_user,@lm_date)";
                        trans.Add(new
                        {
                            sqlStr,
                            param = new
                            {
                                record_subid = int.Parse(json.Data.Rows[i]["M_ID"].ToString())
                                ,
                                wo_code = json.Data.Rows[i]["WO_CODE"].ToString()
                                ,
                                partcode = json.Data.Rows[i]["MATERIEL_CODE"].ToString()
                                ,
                                stepseq = json.Data.Rows[i]["SEQ"].ToString()
                                ,
                                stepcode = json.Data.Rows[i]["STEP_CODE"].ToString()
                                ,
                                repair_qty = decimal.Parse(json.Data.Rows[i]["REPAIR_QTY"].ToString())
                                ,
                                bad_qty = decimal.Parse(json.Data.Rows[i]["BAD_QTY"].ToString())
                                ,
                                defect_code = json.Data.Rows[i]["DEFECT_CODE"].ToString()
                                ,style = "S"
                                ,
                                lm_user = username
                                ,
                                lm_date = dt
                            }
                        });

                        // Supplier rows count toward the same step totals as in-house rows.
                        sumrepair_qty = sumrepair_qty + decimal.Parse(json.Data.Rows[i]["REPAIR_QTY"].ToString());
                        sumbad_qty = sumbad_qty + decimal.Parse(json.Data.Rows[i]["BAD_QTY"].ToString());
                    }
                }

                // Applies the summed shift to the step taken from the first row, so all rows are
                // expected to belong to that order and step. An empty table makes Rows[0] throw,
                // and the catch turns that into a 300 reply.
                sqlStr = @"update TK_Wrk_Step set good_qty=good_qty+@sumrepair_qty,ng_qty=ng_qty-@sumrepair_qty-@sumbad_qty,bad_qty=bad_qty+@sumbad_qty  where wo_code=@wo_code and step_code=@stepcode";
                trans.Add(new
                {
                    sqlStr,
                    param = new
                    {
                        wo_code = json.Data.Rows[0]["WO_CODE"].ToString()
                        ,
                        stepcode = json.Data.Rows[0]["STEP_CODE"].ToString()
                        ,
                        sumrepair_qty
                        ,
                        sumbad_qty
                    }
                });

                // Every per-row update, the DefectHandle inserts and the step update run here
                // together; a false result gives the generic failure message.
                bool r = DapperHelper.DoTransaction(trans);
                if (r == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "操作成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                // Exceptions from parsing a column or indexing rows end here with the exception
                // text as the message.
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }

            return mes;
        }
    }
}
