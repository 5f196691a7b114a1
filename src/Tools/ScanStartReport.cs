/*
 * Decides, after a work-order step label is scanned, which operator dialog to open and which
 * quantities to offer in it. Each method first reads the scanned step's row with its part and step
 * details, then the step one seq higher to fill the next-step fields. It then branches on the
 * step's flwtype and, in the second method, on the requested operation. Limits come from summed
 * record rows: the plan quantity for a first step, otherwise the previous route step's good or
 * received total, less what this step has already recorded. Answers go back in a ToMessage whose
 * code is "200" or "300" and whose count selects the dialog.
 */
using Dapper;
using log4net;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using VueWebApi.Models;

namespace VueWebApi.Tools
{
    /// <summary>
    /// 扫码开工报工操作流程
    /// </summary>
    public class ScanStartReport
    {

        /// <summary>
        /// Scans a label for an in-house step ('Z') and decides whether the operator gets the start
        /// dialog, the report dialog, or a refusal. The result goes in its own mes object. code
        /// "200" means go ahead and "300" means refused. count 0 opens the start dialog and count 1
        /// opens the report dialog.
        /// </summary>
        public static ToMessage ZZEncodingSeach(string ordercode, string stepcode)
        {
            // mes is the only value handed back. Each refusal fills code "300", count 0, a message
            // and null data, then returns at once. Success branches fill code "200", the dialog
            // count and sdr, then fall through to the final return.
            ToMessage mes = new ToMessage();
            string selectsql = "";
            string flwtype = "";
            string isbott = "";
            string isend = "";
            // sdr first receives the header fields from the step query and later the four quantity
            // fields from whichever branch succeeds. It only reaches the caller when a branch
            // attaches it to mes.data.
            ScanStartReportData sdr = new ScanStartReportData();
            // One DynamicParameters object serves every query in this call. Dapper's Add replaces
            // the value when the name is already present, so re-adding @ordercode, @stepcode or
            // @seq rebinds them. Names added for earlier queries stay in the object. A moved query
            // must still find the value its SQL expects bound at that moment. For example,
            // @stepcode is later rebound to the previous step's code so that its records are read.
            DynamicParameters dp = new DynamicParameters();
            try
            {

                // The left joins return the step row even when the step master, work-order header
                // or material row is missing; those columns then read as DBNull and turn into
                // empty strings below. PLAN_QTY and SEQ come from TK_Wrk_Step itself and are
                // parsed as decimals. An empty or non-numeric value throws, and the catch block
                // returns the exception text as a refusal.
                selectsql = @"select A.wo_code,P.partcode,P.partname,P.partspec, T.stepcode,T.stepname,A.seq,T.flwtype,T.descr,A.status,A.plan_qty,A.isbott,A.isend  
                        from TK_Wrk_Step A
                        left join  TStep T on A.step_code=T.stepcode
                        left join  TK_Wrk_Man M on A.wo_code=M.wo_code
                        left join  TMateriel_Info P on M.materiel_code=P.partcode
                        where A.wo_code=@ordercode and A.step_code=@stepcode";
                dp.Add("@ordercode", ordercode, null, null, null, null, null);
                dp.Add("@stepcode", stepcode, null, null, null, null, null);
                var resultdata = DapperHelper.selectdata(selectsql, dp);
                // Only the first matching row is used; if the order and step code matched several
                // rows, the rest are ignored.
                if (resultdata.Rows.Count > 0) //判断当前扫码标签任务是否存在
                {
                    sdr.wo_code = resultdata.Rows[0]["WO_CODE"].ToString();
                    sdr.partnumber = resultdata.Rows[0]["PARTCODE"].ToString();
                    sdr.partname = resultdata.Rows[0]["PARTNAME"].ToString();
                    sdr.partspec = resultdata.Rows[0]["PARTSPEC"].ToString();
                    sdr.stepcode = resultdata.Rows[0]["STEPCODE"].ToString();
                    sdr.stepname = resultdata.Rows[0]["STEPNAME"].ToString();
                    sdr.stepdesc = resultdata.Rows[0]["DESCR"].ToString();
                    // planqty is filled here for the header and is set again to the same value by
                    // every success branch that follows.
                    sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                    // flwtype, isbott and isend stay local because they only steer the branching
                    // below and are never returned to the caller.
                    flwtype = resultdata.Rows[0]["FLWTYPE"].ToString();
                    isbott = resultdata.Rows[0]["ISBOTT"].ToString();
                    isend = resultdata.Rows[0]["ISEND"].ToString();
                    sdr.seq = resultdata.Rows[0]["SEQ"].ToString();

                    // The next step is found by position within the same order: the TK_Wrk_Step
                    // row whose seq is this seq plus one. For example, seq 3 looks for seq 4. The
                    // result only fills the next-step display fields, and nothing later depends on
                    // it.
                    selectsql = @"select A.isbott,A.isend,T.stepcode,T.stepname from TK_Wrk_Step A
                            left join  TStep T on A.step_code=T.stepcode
                            where A.wo_code=@ordercode and A.seq=@seq+1 ";
                    dp.Add("@ordercode", ordercode, null, null, null, null, null);
                    // @ordercode is rebound with the same value. @seq is bound as the parsed SEQ,
                    // so SEQ must hold numeric text or the parse error is returned through the
                    // catch block.
                    dp.Add("@seq", decimal.Parse(resultdata.Rows[0]["SEQ"].ToString()), null, null, null, null, null);
                    var resultdatanext = DapperHelper.selectdata(selectsql, dp);
                    // If no seq+1 row exists, nextstepcode and nextstepname keep whatever values
                    // ScanStartReportData gives them on construction.
                    if (resultdatanext.Rows.Count > 0) //判断是否存在下道工序
                    {
                        sdr.nextstepcode = resultdatanext.Rows[0]["STEPCODE"].ToString();
                        sdr.nextstepname = resultdatanext.Rows[0]["STEPNAME"].ToString();
                    }
                    // This check runs after the lookup so that it overrides it: a step flagged
                    // isend "Y" reports no next step even when a row with the next seq exists.
                    if (isend == "Y") //当前是否为末道工序
                    {
                        sdr.nextstepcode = "";
                        sdr.nextstepname = "";
                    }
                }
                else
                {
                    // An unknown order and step pair is refused before the flow type is looked at,
                    // so no quantity query runs.
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前扫码工序任务不存在!";
                    mes.data = null;
                    return mes;
                }

                // Only flwtype "Z" leads to a quantity calculation. "W" is refused with a pointer
                // to the outsourced page. Any other value, including an empty one from a missing
                // TStep row, hits default, and mes returns without this method setting its code or
                // data.
                switch (flwtype)
                {
                    case "Z":
                        // A step with isbott "Y" is handled as having no predecessor. Its limits
                        // come from the plan quantity, and the route's previous step is never
                        // queried.
                        if (isbott == "Y") //判断当前工序是第几道工序
                        {
                            // The 'S' records of this step only decide which dialog opens. With
                            // none, the start dialog opens (count 0); with any, the report dialog
                            // opens (count 1). Their quantity columns are never read.
                            selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='S'";
                            dp.Add("@ordercode", ordercode, null, null, null, null, null);
                            dp.Add("@stepcode", stepcode, null, null, null, null, null);
                            var datadr = DapperHelper.selectdata(selectsql, dp);
                            if (datadr.Rows.Count > 0)
                            {
                                // The 'B' records of this step hold the quantities recorded so
                                // far, split into GOOD_QTY, NG_QTY and BAD_QTY, and all three
                                // count as already used.
                                selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='B'";
                                dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                var datadrfd = DapperHelper.selectdata(selectsql, dp);
                                if (datadrfd.Rows.Count > 0)//存在报工数据
                                {
                                    // Field<decimal> needs each of these columns to be a non-null
                                    // decimal. A DBNull or a differently typed column throws, and
                                    // the catch block turns that into a "300" answer.
                                    decimal gQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("GOOD_QTY")).Sum();
                                    decimal nQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("NG_QTY")).Sum();
                                    decimal bQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("BAD_QTY")).Sum();
                                    // Remaining is plan minus good, NG and bad together. For
                                    // example, plan 100 with 60 good, 5 NG and 5 bad leaves 30,
                                    // and reportqty becomes 70. Exactly 100 recorded gives 0, and
                                    // over-recording gives a negative value; both are refused.
                                    decimal noreportqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString()) - (gQtySum + nQtySum + bQtySum);
                                    if (noreportqty <= 0)
                                    {
                                        mes.code = "300";
                                        mes.count = 0;
                                        mes.Message = "当前工序无可报工数量!";
                                        mes.data = null;
                                        return mes;
                                    }

                                    sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                    // startqty carries the full plan quantity even when part is
                                    // already recorded, while noreportqty carries the remainder.
                                    // In the example above they would be 100 and 30.
                                    sdr.startqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                    sdr.noreportqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString()) - gQtySum - nQtySum - bQtySum;
                                    sdr.reportqty = gQtySum + nQtySum + bQtySum;
                                    mes.code = "200";
                                    mes.count = 1;
                                    mes.Message = "弹窗报工界面!";
                                    mes.data = sdr;
                                }
                                else
                                {
                                    // The step has been started but nothing is recorded yet. The
                                    // report dialog opens with the whole plan as remaining and
                                    // reportqty 0. There is no zero check here, so a plan of 0
                                    // still opens the dialog.
                                    sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                    sdr.startqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                    sdr.noreportqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                    sdr.reportqty = 0;
                                    mes.code = "200";
                                    mes.count = 1;
                                    mes.Message = "弹窗报工界面!";
                                    mes.data = sdr;
                                }
                            }
                            else
                            {
                                // Without an 'S' record the start dialog opens with the full plan
                                // quantity. The 'B' records are not consulted in this branch.
                                sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                sdr.startqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                sdr.noreportqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                sdr.reportqty = 0;
                                mes.code = "200";
                                mes.count = 0;
                                mes.Message = "弹窗开工界面!";
                                mes.data = sdr;
                            }
                        }
                        else
                        {
                            // The predecessor is looked up on the route (TFlw_Rtdt, through the
                            // work order's route_code) at seq minus one, not in TK_Wrk_Step. The
                            // step's seq must therefore line up with the route's seq. For example,
                            // seq 3 reads route row seq 2, whose flwtype picks the table that
                            // supplies the limit.
                            selectsql = @"select A.step_code,S.stepname,S.flwtype  from TFlw_Rtdt A
                                               left join TK_Wrk_Man M on A.rout_code=M.route_code
                                               left join TStep S on A.step_code=S.stepcode
                                               where M.wo_code=@wocode  and A.seq=@seq-1";
                            // @wocode takes the WO_CODE read from the first query, and @seq
                            // replaces the value bound for the next-step lookup with the same
                            // parsed SEQ.
                            dp.Add("@wocode", resultdata.Rows[0]["WO_CODE"].ToString(), null, null, null, null, null);
                            dp.Add("@seq", decimal.Parse(resultdata.Rows[0]["SEQ"].ToString()), null, null, null, null, null);
                            var resultwo = DapperHelper.selectdata(selectsql, dp);
                            // A missing predecessor row on the route is refused with the message
                            // asking for an administrator check; no records are read.
                            if (resultwo.Rows.Count > 0) //判断当前工序的上一个工序是自制还是外协(开报工需上道工序的数量）
                            {
                                // As in the first-step path, the 'S' records only choose between
                                // the start dialog (none) and the report dialog (any).
                                selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='S'";
                                dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                var datadr = DapperHelper.selectdata(selectsql, dp);
                                if (datadr.Rows.Count > 0) //判断体内是否有数据（有数据即存在报工数量）
                                {
                                    selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='B'";
                                    dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                    dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                    var datadrfd = DapperHelper.selectdata(selectsql, dp);
                                    // With both 'S' and 'B' records present, the report dialog
                                    // opens. Its remaining quantity is the predecessor's output
                                    // less this step's 'B' totals.
                                    if (datadrfd.Rows.Count > 0) //判断体前是否有数据。有数据弹出报工界面(开报工都弹输入数量界面）
                                    {
                                        // The two flow type checks are separate ifs; only one can
                                        // match, because each compares the same value to a
                                        // different literal.
                                        if (resultwo.Rows[0]["FLWTYPE"].ToString() == "Z")
                                        {
                                            selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='B'";
                                            dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                            // @stepcode is rebound to the predecessor's STEP_CODE,
                                            // so this query reads the previous step's 'B' records
                                            // while @ordercode still holds the scanned order.
                                            dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null); //上一店工序的数量作为最大可报的数量(自制）
                                            var resultsql = DapperHelper.selectdata(selectsql, dp);
                                            if (resultsql.Rows.Count > 0)
                                            {
                                                decimal gQtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("GOOD_QTY")).Sum();//总良品数据
                                                decimal gQtySumafter = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("GOOD_QTY")).Sum();//总良品数据
                                                decimal nQtySumafter = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("NG_QTY")).Sum();//总伪劣品数据
                                                decimal bQtySumafter = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("BAD_QTY")).Sum(); //总报废数据
                                                // Only the predecessor's good quantity counts as
                                                // input; its NG and bad quantities are not carried
                                                // forward. For example, predecessor good 80 and this
                                                // step's 50 good, 3 NG and 2 bad gives 25 remaining
                                                // and reportqty 55.
                                                decimal noreportqty = gQtySum - gQtySumafter - nQtySumafter - bQtySumafter; //总最大可报数据-已报数据
                                                if (noreportqty <= 0)
                                                {
                                                    mes.code = "300";
                                                    mes.count = 0;
                                                    mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + "无可报数量!";
                                                    mes.data = null;
                                                    return mes;
                                                }
                                                sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                // Unlike the first-step path, startqty here equals
                                                // the remaining quantity, not the plan.
                                                sdr.startqty = noreportqty;
                                                sdr.noreportqty = noreportqty;
                                                sdr.reportqty = gQtySumafter + nQtySumafter + bQtySumafter;
                                                mes.code = "200";
                                                mes.count = 1;
                                                mes.Message = "弹窗报工界面!";
                                                mes.data = sdr;
                                            }
                                            else
                                            {
                                                // If the previous in-house step has no 'B' records,
                                                // the scan is refused even though this step already
                                                // has its own records.
                                                mes.code = "300";
                                                mes.count = 0;
                                                mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未报工,本道不允许开报工!";
                                                mes.data = null;
                                                return mes;
                                            }

                                        }
                                        // For an outsourced predecessor, the cap is the summed
                                        // SQTY of its 'S' rows in TK_Wrk_OutRecord rather than any
                                        // good quantity.
                                        if (resultwo.Rows[0]["FLWTYPE"].ToString() == "W")
                                        {
                                            selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='S'";
                                            dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                            dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null);//上一店工序的数量作为最大可报的数量(外协)
                                            var resultsql = DapperHelper.selectdata(selectsql, dp);
                                            if (resultsql.Rows.Count > 0)
                                            {
                                                decimal sqtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("SQTY")).Sum(); //总收料数据
                                                decimal gQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("GOOD_QTY")).Sum(); //总良品数据
                                                decimal nQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("NG_QTY")).Sum();//总伪劣品数据
                                                decimal bQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("BAD_QTY")).Sum(); //总报废数据
                                                // For example, 40 received at the previous step,
                                                // with 30 good, 0 NG and 2 bad already recorded
                                                // here, leaves 8.
                                                decimal noreportqty = sqtySum - gQtySum - nQtySum - bQtySum; //总最大可报数量-已报数量=可报数量
                                                if (noreportqty <= 0)
                                                {
                                                    mes.code = "300";
                                                    mes.count = 0;
                                                    mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + "无可报数量!";
                                                    mes.data = null;
                                                    return mes;
                                                }
                                                sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                sdr.startqty = noreportqty;
                                                sdr.noreportqty = noreportqty;
                                                sdr.reportqty = gQtySum + nQtySum + bQtySum;
                                                mes.code = "200";
                                                mes.count = 1;
                                                mes.Message = "弹窗报工界面!";
                                                mes.data = sdr;
                                            }
                                            else
                                            {
                                                // With no 'S' out-records for the previous
                                                // outsourced step, the scan is refused and the
                                                // operator is sent to the outsourced page.
                                                mes.code = "300";
                                                mes.count = 0;
                                                mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未收料,本道不允许开报工,请前往外协操作页执行!";
                                                mes.data = null;
                                                return mes;
                                            }
                                        }

                                    }
                                    else //没有仓体前数据 弹窗报工界面
                                    {
                                        // The step has been started but has no 'B' records, so the
                                        // predecessor's whole output is remaining. There is no
                                        // zero check here, so a predecessor total of 0 still opens
                                        // the report dialog with 0.
                                        if (resultwo.Rows[0]["FLWTYPE"].ToString() == "Z")
                                        {
                                            selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='B'";
                                            dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                            dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null); //上一店工序的数量作为最大可报的数量(自制）
                                            var resultsql = DapperHelper.selectdata(selectsql, dp);
                                            if (resultsql.Rows.Count > 0)
                                            {
                                                decimal gQtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("GOOD_QTY")).Sum();//总良品数据
                                                // Nothing has been recorded at this step yet, so the
                                                // predecessor's good total is the whole remaining
                                                // quantity.
                                                decimal noreportqty = gQtySum;
                                                sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                sdr.startqty = noreportqty;
                                                sdr.noreportqty = noreportqty;
                                                sdr.reportqty = 0;
                                                mes.code = "200";
                                                mes.count = 1;
                                                mes.Message = "弹窗报工界面!";
                                                mes.data = sdr;
                                            }
                                            else
                                            {
                                                mes.code = "300";
                                                mes.count = 0;
                                                mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未报工,本道不允许开报工!";
                                                mes.data = null;
                                                return mes;
                                            }

                                        }
                                        if (resultwo.Rows[0]["FLWTYPE"].ToString() == "W")
                                        {
                                            selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='S'";
                                            dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                            dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null);//上一店工序的数量作为最大可报的数量(外协)
                                            var resultsql = DapperHelper.selectdata(selectsql, dp);
                                            if (resultsql.Rows.Count > 0)
                                            {
                                                decimal sqtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("SQTY")).Sum(); //总收料数据
                                                // No quantity is subtracted; the received total
                                                // passes straight into startqty and noreportqty, and
                                                // reportqty is 0.
                                                decimal noreportqty = sqtySum; //上道总收料数量=可报数量
                                                sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                sdr.startqty = noreportqty;
                                                sdr.noreportqty = noreportqty;
                                                sdr.reportqty = 0;
                                                mes.code = "200";
                                                mes.count = 1;
                                                mes.Message = "弹窗报工界面!";
                                                mes.data = sdr;
                                            }
                                            else
                                            {
                                                mes.code = "300";
                                                mes.count = 0;
                                                mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未收料,本道不允许开报工,请前往外协操作页执行!";
                                                mes.data = null;
                                                return mes;
                                            }
                                        }

                                    }
                                }
                                else //体内没有数据（没有数据即不存在报工数量）
                                {
                                    // Not yet started: the start dialog (count 0) opens, using the
                                    // predecessor's output as both the starting and the remaining
                                    // quantity.
                                    if (resultwo.Rows[0]["FLWTYPE"].ToString() == "Z")
                                    {
                                        selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='B'";
                                        dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                        dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null);//上一店工序的数量作为最大可报的数量(自制）
                                        var resultsql = DapperHelper.selectdata(selectsql, dp);
                                        if (resultsql.Rows.Count > 0)
                                        {
                                            // The good total goes to a string and is parsed back,
                                            // which yields the same decimal under the same culture
                                            // before it fills startqty and noreportqty.
                                            string goodqty = resultsql.AsEnumerable().Select(d => d.Field<decimal>("GOOD_QTY")).Sum().ToString();//上道良品数据
                                            sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                            sdr.startqty = decimal.Parse(goodqty);
                                            sdr.noreportqty = decimal.Parse(goodqty);
                                            sdr.reportqty = 0;
                                            mes.code = "200";
                                            mes.count = 0;
                                            mes.Message = "弹窗开工界面!";
                                            mes.data = sdr;

                                        }
                                        else
                                        {
                                            mes.code = "300";
                                            mes.count = 0;
                                            mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未报工,本道不允许开报工!";
                                            mes.data = null;
                                            return mes;
                                        }

                                    }
                                    // Outsourced predecessor, step not started: the start dialog
                                    // opens with the predecessor's received total and no zero
                                    // check.
                                    if (resultwo.Rows[0]["FLWTYPE"].ToString() == "W")
                                    {
                                        selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='S'";
                                        dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                        dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null);//上一店工序的数量作为最大可报的数量(外协)
                                        var resultsql = DapperHelper.selectdata(selectsql, dp);
                                        if (resultsql.Rows.Count > 0)
                                        {
                                            decimal sqtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("SQTY")).Sum(); //总收料数据
                                            sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                            sdr.startqty = sqtySum;
                                            sdr.noreportqty = sqtySum;
                                            sdr.reportqty = 0;
                                            mes.code = "200";
                                            mes.count = 0;
                                            mes.Message = "弹窗开工界面!";
                                            mes.data = sdr;
                                        }
                                        else
                                        {
                                            mes.code = "300";
                                            mes.count = 0;
                                            mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未收料,本道不允许开报工,请前往外协操作页执行!";
                                            mes.data = null;
                                            return mes;
                                        }
                                    }

                                }

                            }
                            else
                            {
                                // This refusal covers every non-first in-house step whose seq
                                // minus one has no route row.
                                mes.code = "300";
                                mes.count = 0;
                                mes.Message = "未找到当前工序的上道工序信息,请联系管理员核实!";
                                mes.data = null;
                                return mes;
                            }
                        }
                        break;
                    // The outsourced label is refused through break rather than return; it reaches
                    // the final return with the same content.
                    case "W":
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "当前标签为外协标签,请前往外协操作标签页扫码!";
                        mes.data = null;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the database, decimal.Parse or Field<decimal>,
                // becomes a "300" answer carrying the exception message and null data. A partly
                // filled sdr is never returned.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
                return mes;
            }


            // Success branches and the "W" refusal end here.
            return mes;
        }

        /// <summary>
        /// Outsourced counterpart of ZZEncodingSeach. SelectType "OUT" computes an issuable
        /// quantity and opens the issue dialog (count 2). "IN" computes a receivable quantity and
        /// opens the receive dialog (count 3). Both accept only flwtype "W" and refuse "Z"; other
        /// SelectType values hit default and return mes unset.
        /// </summary>
        public static ToMessage WXEncodingSeach(string SelectType, string ordercode, string stepcode)
        {
            ToMessage mes = new ToMessage();
            string selectsql = "";
            string flwtype = "";
            string isbott = "";
            string isend = "";
            // sdr and dp play the same roles as in ZZEncodingSeach: sdr gathers header and
            // quantity fields, and dp is reused by every query, with re-added names replacing
            // earlier values.
            ScanStartReportData sdr = new ScanStartReportData();
            DynamicParameters dp = new DynamicParameters();
            try
            {

                // This header query, the seq+1 next-step lookup and the isend override repeat
                // ZZEncodingSeach line for line. A change to one method is not picked up by the
                // other.
                selectsql = @"select A.wo_code,P.partcode,P.partname,P.partspec, T.stepcode,T.stepname,A.seq,T.flwtype,T.descr,A.status,A.plan_qty,A.isbott,A.isend  
                        from TK_Wrk_Step A
                        left join  TStep T on A.step_code=T.stepcode
                        left join  TK_Wrk_Man M on A.wo_code=M.wo_code
                        left join  TMateriel_Info P on M.materiel_code=P.partcode
                        where A.wo_code=@ordercode and A.step_code=@stepcode";
                dp.Add("@ordercode", ordercode, null, null, null, null, null);
                dp.Add("@stepcode", stepcode, null, null, null, null, null);
                var resultdata = DapperHelper.selectdata(selectsql, dp);
                if (resultdata.Rows.Count > 0) //判断当前扫码标签任务是否存在
                {
                    sdr.wo_code = resultdata.Rows[0]["WO_CODE"].ToString();
                    sdr.partnumber = resultdata.Rows[0]["PARTCODE"].ToString();
                    sdr.partname = resultdata.Rows[0]["PARTNAME"].ToString();
                    sdr.partspec = resultdata.Rows[0]["PARTSPEC"].ToString();
                    sdr.stepcode = resultdata.Rows[0]["STEPCODE"].ToString();
                    sdr.stepname = resultdata.Rows[0]["STEPNAME"].ToString();
                    sdr.stepdesc = resultdata.Rows[0]["DESCR"].ToString();
                    sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                    flwtype = resultdata.Rows[0]["FLWTYPE"].ToString();
                    isbott = resultdata.Rows[0]["ISBOTT"].ToString();
                    isend = resultdata.Rows[0]["ISEND"].ToString();
                    sdr.seq = resultdata.Rows[0]["SEQ"].ToString();

                    selectsql = @"select A.isbott,A.isend,T.stepcode,T.stepname from TK_Wrk_Step A
                            left join  TStep T on A.step_code=T.stepcode
                            where A.wo_code=@ordercode and A.seq=@seq+1 ";
                    dp.Add("@ordercode", ordercode, null, null, null, null, null);
                    dp.Add("@seq", decimal.Parse(resultdata.Rows[0]["SEQ"].ToString()), null, null, null, null, null);
                    var resultdatanext = DapperHelper.selectdata(selectsql, dp);
                    if (resultdatanext.Rows.Count > 0) //判断是否存在下道工序
                    {
                        sdr.nextstepcode = resultdatanext.Rows[0]["STEPCODE"].ToString();
                        sdr.nextstepname = resultdatanext.Rows[0]["STEPNAME"].ToString();
                    }
                    if (isend == "Y") //当前工序是否末道工序
                    {
                        sdr.nextstepcode = "";
                        sdr.nextstepname = "";
                    }
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前扫码工序任务不存在!";
                    mes.data = null;
                    return mes;
                }

                // A C# string switch compares ordinally and case-sensitively, so only the exact
                // texts "OUT" and "IN" select an operation.
                switch (SelectType)
                {
                    case "OUT":  //发料
                        switch (flwtype)
                        {
                            case "Z":

                                mes.code = "300";
                                mes.count = 0;
                                mes.Message = "当前标签为自制标签,请前往自制操作标签页扫码!";
                                mes.data = null;
                                break;
                            case "W":

                                // An outsourced first step (isbott "Y") draws its limit from the
                                // plan quantity; the route's previous step is not read.
                                if (isbott == "Y") //判断当前工序是第几道工序
                                {
                                    // This step's 'F' rows in TK_Wrk_OutRecord carry FQTY together
                                    // with NG_QTY and BAD_QTY, and all three reduce what can still
                                    // be issued.
                                    selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='F'";
                                    dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                    dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                    var datafw = DapperHelper.selectdata(selectsql, dp);
                                    if (datafw.Rows.Count > 0)
                                    {
                                        decimal fQtySum = datafw.AsEnumerable().Select(d => d.Field<decimal>("FQTY")).Sum();//总发料数据
                                        decimal nQtySum = datafw.AsEnumerable().Select(d => d.Field<decimal>("NG_QTY")).Sum();//总伪劣数据
                                        decimal bQtySum = datafw.AsEnumerable().Select(d => d.Field<decimal>("BAD_QTY")).Sum();//总报废数据
                                        // For example, plan 100 with 70 issued, 2 NG and 3 bad
                                        // leaves 25 issuable. reportqty is then set to FQTY alone,
                                        // so it shows 70 and not 75.
                                        decimal noreportqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString()) - fQtySum - nQtySum - bQtySum;//末道工序的计划数量-发料、伪劣、报废数据=可发数量
                                        if (noreportqty <= 0)
                                        {
                                            mes.code = "300";
                                            mes.count = 0;
                                            mes.Message = "当前工序无可发料数量!";
                                            mes.data = null;
                                            return mes;
                                        }

                                        sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                        sdr.noreportqty = noreportqty;
                                        sdr.reportqty = fQtySum;
                                        sdr.startqty = noreportqty;
                                        mes.code = "200";
                                        mes.count = 2;
                                        mes.Message = "弹窗发料界面!";
                                        mes.data = sdr;
                                    }
                                    else
                                    {
                                        // With no 'F' rows, the whole plan is issuable and
                                        // reportqty is 0. There is no zero check, so a plan of 0
                                        // still opens the issue dialog.
                                        sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                        sdr.noreportqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                        sdr.reportqty = 0;
                                        sdr.startqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString()); ;
                                        mes.code = "200";
                                        mes.count = 2;
                                        mes.Message = "弹窗发料界面!";
                                        mes.data = sdr;
                                    }
                                }
                                else
                                {
                                    // As in the in-house path, the predecessor is the route row at
                                    // seq minus one, found through the work order's route_code.
                                    selectsql = @"select A.step_code,S.stepname,S.flwtype  from TFlw_Rtdt A
                                               left join TK_Wrk_Man M on A.rout_code=M.route_code
                                               left join TStep S on A.step_code=S.stepcode
                                               where M.wo_code=@wocode  and A.seq=@seq-1";
                                    dp.Add("@wocode", resultdata.Rows[0]["WO_CODE"].ToString(), null, null, null, null, null);
                                    dp.Add("@seq", decimal.Parse(resultdata.Rows[0]["SEQ"].ToString()), null, null, null, null, null);
                                    var resultwo = DapperHelper.selectdata(selectsql, dp);
                                    if (resultwo.Rows.Count > 0) //判断当前工序的上一个工序是自制还是外协(开报工需上道工序的数量
                                    {
                                        selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='F'";
                                        dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                        dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                        var datadrfd = DapperHelper.selectdata(selectsql, dp);
                                        // Unlike the in-house path there is no start/report split.
                                        // Every successful issue answer uses count 2, whether or
                                        // not 'F' rows exist.
                                        if (datadrfd.Rows.Count > 0) //判断是否有发料数据。有数据弹出发料界面
                                        {
                                            // This branch pairs the checks with else-if, while the
                                            // no-'F' branch uses two separate ifs; the result is
                                            // the same because only one value can match.
                                            if (resultwo.Rows[0]["FLWTYPE"].ToString() == "Z")
                                            {
                                                selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='B'";
                                                dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                                // @stepcode is rebound to the predecessor's code, so
                                                // the 'B' records read are the previous step's, not
                                                // this one's.
                                                dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null); //上一店工序的数量作为最大可发的数量(自制）
                                                var resultsql = DapperHelper.selectdata(selectsql, dp);
                                                if (resultsql.Rows.Count > 0)
                                                {
                                                    decimal gQtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("GOOD_QTY")).Sum();//上道报工总良品数据
                                                    decimal fQtysqlfwSum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("FQTY")).Sum();//总发料数据
                                                    decimal nsqlfwQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("NG_QTY")).Sum();//总伪劣数据
                                                    decimal bsqlfwQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("BAD_QTY")).Sum();//总报废数据
                                                    // For example, predecessor good 50, with 40 issued,
                                                    // 1 NG and 1 bad here, leaves 8 issuable and
                                                    // reportqty 42.
                                                    decimal noreportqty = gQtySum - fQtysqlfwSum - nsqlfwQtySum - bsqlfwQtySum;//上道良品数量-发料、伪劣、报废数据=可发数量
                                                    if (noreportqty <= 0)
                                                    {
                                                        mes.code = "300";
                                                        mes.count = 0;
                                                        mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + "无可发数量!";
                                                        mes.data = null;
                                                        return mes;
                                                    }
                                                    sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                    sdr.noreportqty = noreportqty;
                                                    sdr.reportqty = fQtysqlfwSum + nsqlfwQtySum + bsqlfwQtySum;
                                                    sdr.startqty = noreportqty;
                                                    mes.code = "200";
                                                    mes.count = 2;
                                                    mes.Message = "弹窗发料界面!";
                                                    mes.data = sdr;
                                                }
                                                else
                                                {
                                                    mes.code = "300";
                                                    mes.count = 0;
                                                    mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未报工,本道不允许发料!";
                                                    mes.data = null;
                                                    return mes;
                                                }

                                            }
                                            else if (resultwo.Rows[0]["FLWTYPE"].ToString() == "W")
                                            {
                                                selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='S'";
                                                dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                                // The previous outsourced step's 'S' rows supply
                                                // SQTY, the amount that came back from it, and that
                                                // total is the ceiling for issuing here.
                                                dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null);//上一店工序的数量作为最大可报的数量(外协)
                                                var resultsql = DapperHelper.selectdata(selectsql, dp);
                                                if (resultsql.Rows.Count > 0)
                                                {
                                                    decimal sqtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("SQTY")).Sum(); //总收料数据
                                                    decimal fQtySqlSum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("FQTY")).Sum();//总发料数据
                                                    decimal nsqlQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("NG_QTY")).Sum();//总伪劣数据
                                                    decimal bsqlQtySum = datadrfd.AsEnumerable().Select(d => d.Field<decimal>("BAD_QTY")).Sum(); //总报废数据
                                                    // For example, 60 received at the predecessor, with
                                                    // 45 issued, 0 NG and 5 bad here, leaves 10.
                                                    decimal noreportqty = sqtySum - fQtySqlSum - nsqlQtySum - bsqlQtySum;  //总最大可发数量-已发数量=可发数量
                                                    if (noreportqty <= 0)
                                                    {
                                                        mes.code = "300";
                                                        mes.count = 0;
                                                        mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + "无可发数量!";
                                                        mes.data = null;
                                                        return mes;
                                                    }
                                                    sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                    sdr.noreportqty = noreportqty;
                                                    sdr.reportqty = fQtySqlSum + nsqlQtySum + bsqlQtySum;
                                                    sdr.startqty = noreportqty;
                                                    mes.code = "200";
                                                    mes.count = 2;
                                                    mes.Message = "弹窗发料界面!";
                                                    mes.data = sdr;
                                                }
                                                else
                                                {
                                                    mes.code = "300";
                                                    mes.count = 0;
                                                    mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未报工,本道不允许发料!";
                                                    mes.data = null;
                                                    return mes;
                                                }
                                            }

                                        }
                                        else //没有发料数据 弹窗发料界面
                                        {
                                            // With no 'F' rows yet, the predecessor's full output
                                            // is issuable. The in-house case has no zero check,
                                            // while the outsourced case below does.
                                            if (resultwo.Rows[0]["FLWTYPE"].ToString() == "Z")
                                            {
                                                selectsql = "select *   from TK_Wrk_Record where wo_code=@ordercode and step_code=@stepcode and style='B'";
                                                dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                                dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null); //上一店工序的数量作为最大可发的数量(自制）
                                                var resultsql = DapperHelper.selectdata(selectsql, dp);
                                                if (resultsql.Rows.Count > 0)
                                                {

                                                    decimal gQtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("GOOD_QTY")).Sum();//上工序总良品数据
                                                    // Nothing has been issued at this step yet, so the
                                                    // previous step's good total passes unchanged into
                                                    // noreportqty and startqty.
                                                    decimal noreportqty = gQtySum;
                                                    sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                    sdr.noreportqty = noreportqty;
                                                    sdr.reportqty = 0;
                                                    sdr.startqty = noreportqty;
                                                    mes.code = "200";
                                                    mes.count = 2;
                                                    mes.Message = "弹窗发料界面!";
                                                    mes.data = sdr;
                                                }
                                                else
                                                {
                                                    mes.code = "300";
                                                    mes.count = 0;
                                                    mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未报工,本道不允许发料!";
                                                    mes.data = null;
                                                    return mes;
                                                }

                                            }
                                            if (resultwo.Rows[0]["FLWTYPE"].ToString() == "W")
                                            {
                                                selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='S'";
                                                dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                                dp.Add("@stepcode", resultwo.Rows[0]["STEP_CODE"].ToString(), null, null, null, null, null);//上一店工序的数量作为最大可报的数量(外协)
                                                var resultsql = DapperHelper.selectdata(selectsql, dp);
                                                if (resultsql.Rows.Count > 0)
                                                {
                                                    decimal sqtySum = resultsql.AsEnumerable().Select(d => d.Field<decimal>("SQTY")).Sum(); //总收料数据
                                                    decimal noreportqty = sqtySum; //上道总收料数量=可发数量
                                                    // Within the no-'F' branch, only this outsourced
                                                    // case refuses a received total of zero or less.
                                                    if (noreportqty <= 0)
                                                    {
                                                        mes.code = "300";
                                                        mes.count = 0;
                                                        mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + "无可发数量!";
                                                        mes.data = null;
                                                        return mes;
                                                    }
                                                    sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                    sdr.noreportqty = noreportqty;
                                                    sdr.reportqty = 0;
                                                    sdr.startqty = noreportqty;
                                                    mes.code = "200";
                                                    mes.count = 2;
                                                    mes.Message = "弹窗发料界面!";
                                                    mes.data = sdr;
                                                }
                                                else
                                                {
                                                    mes.code = "300";
                                                    mes.count = 0;
                                                    mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 的上道工序：" + resultwo.Rows[0]["STEPNAME"].ToString() + " 未收料,本道不允许发料!";
                                                    mes.data = null;
                                                    return mes;
                                                }
                                            }

                                        }

                                    }
                                    else
                                    {
                                        mes.code = "300";
                                        mes.count = 0;
                                        mes.Message = "未找到当前工序的上道工序信息,请联系管理员核实!";
                                        mes.data = null;
                                        return mes;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    // Receiving is measured against what this same step has issued, so 'F' rows
                    // must exist before any receive dialog opens.
                    case "IN":  //收料
                        switch (flwtype)
                        {
                            case "Z":

                                mes.code = "300";
                                mes.count = 0;
                                mes.Message = "当前标签为自制标签,请前往自制操作标签页扫码!";
                                mes.data = null;
                                break;
                            case "W":
                                // For a first outsourced step, receiving depends only on this
                                // step's own 'F' and 'S' rows; the plan quantity serves only as a
                                // display field.
                                if (isbott == "Y") //判断当前工序是第几道工序
                                {
                                    selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='F'";
                                    dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                    dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                    var datafw = DapperHelper.selectdata(selectsql, dp);
                                    if (datafw.Rows.Count > 0)
                                    {
                                        // The 'S' rows of this step hold SQTY, NG_QTY and BAD_QTY,
                                        // and all three count against the issued total.
                                        selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='S'";
                                        dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                        dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                        var datafwss = DapperHelper.selectdata(selectsql, dp);
                                        if (datafwss.Rows.Count > 0)
                                        {
                                            decimal fQtySum = datafw.AsEnumerable().Select(d => d.Field<decimal>("FQTY")).Sum();//总发料数据
                                            decimal sQtySum = datafwss.AsEnumerable().Select(d => d.Field<decimal>("SQTY")).Sum();//总收料数据
                                            decimal nQtySum = datafwss.AsEnumerable().Select(d => d.Field<decimal>("NG_QTY")).Sum();//总伪劣数据
                                            decimal bQtySum = datafwss.AsEnumerable().Select(d => d.Field<decimal>("BAD_QTY")).Sum();//总报废数据
                                            // For example, 60 issued with 50 received, 2 NG and 3
                                            // bad leaves 5 to receive, and reportqty becomes 55.
                                            decimal noreportqty = fQtySum - sQtySum - nQtySum - bQtySum;//末道外协工序发料数量-已收料数量=可收数量
                                            if (noreportqty <= 0)
                                            {
                                                mes.code = "300";
                                                mes.count = 0;
                                                mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 无可收料数量!";
                                                mes.data = null;
                                                return mes;
                                            }
                                            sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                            sdr.noreportqty = noreportqty;
                                            sdr.reportqty = sQtySum + nQtySum + bQtySum;
                                            sdr.startqty = noreportqty;
                                            mes.code = "200";
                                            mes.count = 3;
                                            mes.Message = "弹窗收料界面!";
                                            mes.data = sdr;
                                        }
                                        else
                                        {
                                            // Issued but nothing received yet: the whole issued
                                            // total is receivable, with no zero check.
                                            decimal fQtySum = datafw.AsEnumerable().Select(d => d.Field<decimal>("FQTY")).Sum();//总发料数据
                                            sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                            sdr.noreportqty = fQtySum;
                                            sdr.reportqty = 0;
                                            sdr.startqty = fQtySum;
                                            mes.code = "200";
                                            mes.count = 3;
                                            mes.Message = "弹窗收料界面!";
                                            mes.data = sdr;
                                        }

                                    }
                                    else
                                    {
                                        mes.code = "300";
                                        mes.count = 0;
                                        // Receiving without any 'F' row at this step is refused
                                        // with a request to issue first.
                                        mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 未发料,请先发料!";
                                        mes.data = null;
                                        return mes;
                                    }
                                }
                                else
                                {
                                    // For receiving, the predecessor lookup only gates the scan: a
                                    // route row must exist at seq minus one. Its flwtype and
                                    // records are never used, and the quantities below come from
                                    // this step's 'F' and 'S' rows alone.
                                    selectsql = @"select A.step_code,S.stepname,S.flwtype  from TFlw_Rtdt A
                                               left join TK_Wrk_Man M on A.rout_code=M.route_code
                                               left join TStep S on A.step_code=S.stepcode
                                               where M.wo_code=@wocode  and A.seq=@seq-1";
                                    dp.Add("@wocode", resultdata.Rows[0]["WO_CODE"].ToString(), null, null, null, null, null);
                                    dp.Add("@seq", decimal.Parse(resultdata.Rows[0]["SEQ"].ToString()), null, null, null, null, null);
                                    var resultwo = DapperHelper.selectdata(selectsql, dp);
                                    if (resultwo.Rows.Count > 0) //判断当前工序的上一个工序是自制还是外协(开报工需上道工序的数量）
                                    {
                                        selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='F'";
                                        dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                        dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                        var datafw = DapperHelper.selectdata(selectsql, dp);
                                        // From here the logic matches the first-step receive
                                        // branch: 'F' rows are required, and 'S' rows, if present,
                                        // are subtracted.
                                        if (datafw.Rows.Count > 0)
                                        {
                                            selectsql = "select *   from TK_Wrk_OutRecord where wo_code=@ordercode and step_code=@stepcode and style='S'";
                                            dp.Add("@ordercode", ordercode, null, null, null, null, null);
                                            dp.Add("@stepcode", stepcode, null, null, null, null, null);
                                            var datafwss = DapperHelper.selectdata(selectsql, dp);
                                            if (datafwss.Rows.Count > 0)
                                            {
                                                decimal fQtysqlfwSum = datafw.AsEnumerable().Select(d => d.Field<decimal>("FQTY")).Sum();//总发料数据
                                                decimal sQtysqlfwSum = datafwss.AsEnumerable().Select(d => d.Field<decimal>("SQTY")).Sum();//总收料数据
                                                decimal nsqlfwQtySum = datafwss.AsEnumerable().Select(d => d.Field<decimal>("NG_QTY")).Sum();//总伪劣数据
                                                decimal bsqlfwQtySum = datafwss.AsEnumerable().Select(d => d.Field<decimal>("BAD_QTY")).Sum();//总报废数据
                                                // For example, 30 issued with 20 received, 1 NG and
                                                // 1 bad leaves 8 receivable and reportqty 22.
                                                decimal noreportqty = fQtysqlfwSum - sQtysqlfwSum - nsqlfwQtySum - bsqlfwQtySum;//外协工序发料数量-已收料数量=可收数量
                                                if (noreportqty <= 0)
                                                {
                                                    mes.code = "300";
                                                    mes.count = 0;
                                                    mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 无可收料数量!";
                                                    mes.data = null;
                                                    return mes;
                                                }
                                                sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                sdr.noreportqty = noreportqty;
                                                sdr.reportqty = sQtysqlfwSum + nsqlfwQtySum + bsqlfwQtySum;
                                                sdr.startqty = noreportqty;
                                                mes.code = "200";
                                                mes.count = 3;
                                                mes.Message = "弹窗收料界面!";
                                                mes.data = sdr;
                                            }
                                            else
                                            {
                                                // With no 'S' rows yet, the summed FQTY becomes both
                                                // the receivable and the starting quantity.
                                                decimal fQtysqlfwSum = datafw.AsEnumerable().Select(d => d.Field<decimal>("FQTY")).Sum();//总发料数据
                                                sdr.planqty = decimal.Parse(resultdata.Rows[0]["PLAN_QTY"].ToString());
                                                sdr.noreportqty = fQtysqlfwSum;
                                                sdr.reportqty = 0;
                                                sdr.startqty = fQtysqlfwSum;
                                                mes.code = "200";
                                                mes.count = 3;
                                                mes.Message = "弹窗收料界面!";
                                                mes.data = sdr;
                                            }

                                        }
                                        else
                                        {
                                            mes.code = "300";
                                            mes.count = 0;
                                            mes.Message = "当前工序：" + resultdata.Rows[0]["STEPNAME"].ToString() + " 未发料,请先发料!";
                                            mes.data = null;
                                            return mes;
                                        }

                                    }
                                    else
                                    {
                                        // As in the issue path, a non-first step without a route
                                        // row at seq minus one cannot be received.
                                        mes.code = "300";
                                        mes.count = 0;
                                        mes.Message = "未找到当前工序的上道工序信息,请联系管理员核实!";
                                        mes.data = null;
                                        return mes;
                                    }
                                }

                                break;
                            default:
                                break;
                        }
                        break;
                    // Any SelectType other than "OUT" or "IN" leaves mes as it was constructed.
                    default:
                        break;
                };
            }
            catch (Exception ex)
            {
                // Exceptions from the queries, the decimal parses or Field<decimal> become a "300"
                // answer carrying the exception message.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
                return mes;
            }
            // Successful issue and receive answers, along with the "Z" refusals that use break,
            // all reach this return.
            return mes;
        }
    }
}
