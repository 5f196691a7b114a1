/*
 * Handles scan-driven lookups and the start-of-work save for the process steps of work orders.
 * Most methods take a scanned text of the form "workorder;step", split it on ';' and use the parts
 * as parameters in SQL against the step task, work order, material and step master tables. Each
 * method builds its own parameters and returns a ToMessage: code "200" with data on success, and
 * "300" with the exception text or a prompt on failure. The search methods locate self-made ('Z'),
 * outsourced ('W') or NG steps, and the lookup methods list equipment, groups, users, suppliers
 * and defect causes. SavaMesOrderStepStart writes the start record and the step and order status
 * changes as one batch handed to DapperHelper.DoTransaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using VueWebApi.Models;
using VueWebApi.Tools;
using System.Data;
using Dapper;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace VueWebApi.DLL.DAL
{
    public partial class ProductionManagementDAL
    {
        #region 自制工单工序报工SCAN

        /// <summary>
        /// 扫码查询当前可执行工序
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepSearch(string orderstepqrcode, int startNum, int endNum, string prop, string order)
        {
            // Returns a page of open self-made ('Z') step tasks, narrowed to the scanned work
            // order and step when both are present. When the scanned step is outsourced, it
            // returns a prompt pointing to the outsourcing page instead of a list.
            ToMessage mes = new ToMessage();
            string sql = "";
            string temporder = "";

            string ordercode = "";
            string stepcode = "";

            DynamicParameters parameter = new DynamicParameters();

            int type = 0;

            try
            {
                // A null or empty code adds no filter, and stepcode stays empty, so the flow type
                // check is skipped and the query returns every non-closed self-made step, paged.
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    // The text is expected as 'workorder;step'. A single part is only a work order
                    // and is rejected at once. Three or more parts match neither branch, so both
                    // codes stay empty and the query runs with no filter.
                    string[] codestr = orderstepqrcode.Split(';');

                    if (codestr.Length == 1)
                    {
                        ordercode = codestr[0];
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "请扫描工序二维码!";
                        mes.data = null;

                        return mes;
                    }
                    else if (codestr.Length == 2)
                    {
                        ordercode = codestr[0];
                        stepcode = codestr[1];
                    }

                    // With a two-part code both blocks run, narrowing A to the scanned work order
                    // and S to the scanned step. DynamicParameters keeps one value per name, so
                    // adding @ordercode again only sets the same value again. temporder holds only
                    // fixed SQL text.
                    if (ordercode != "" && ordercode != null)
                    {
                        temporder += "and A.wo_code=@ordercode ";
                        parameter.Add("@ordercode", ordercode);
                    }

                    if (ordercode != "" && stepcode != "")
                    {
                        temporder += "and A.wo_code=@ordercode ";
                        parameter.Add("@ordercode", ordercode);

                        temporder += "and S.stepcode=@stepcode ";
                        parameter.Add("@stepcode", stepcode);
                    }
                }

                // The step's flow type is checked before the main query. A 'W' step gets a
                // redirect message instead of an empty list. If the code is not in TStep, the
                // check is skipped, and the S.flwtype='Z' condition below then returns nothing.
                if (stepcode != "")
                {
                    sql = "select *  from TStep  where stepcode=@stepcode";
                    parameter.Add("@stepcode", stepcode);
                    DataTable ts = DapperHelper.selectdata(sql, parameter);
                    if (ts.Rows.Count > 0)
                    {
                        // DataTable column lookup is case-insensitive when the name is
                        // unambiguous, so 'FLWTYPE' matches the flwtype column the query returns.
                        if (ts.Rows[0]["FLWTYPE"].ToString() == "W")
                        {
                            mes.code = "300";
                            mes.count = 0;
                            mes.Message = "当前工序任务为外协工序任务,请前往外协操作页签执行!";
                            mes.data = null;

                            return mes;
                        }
                    }
                }

                // Joins each step task to its work order header, the order's material and the step
                // master. The left joins keep a task whose header or material is missing, but the
                // S.flwtype condition drops tasks with no TStep row.
                sql = @"select A.status,A.wo_code,B.route_code,M.partcode,M.partname,M.partspec,A.seq,A.isbott,A.isend,
                            S.stepcode,S.stepname,S.descr,A.plan_qty,A.good_qty,A.ng_qty,A.bad_qty,A.plan_startdate,A.plan_enddate
                            from TK_Wrk_Step A
                            left join TK_Wrk_Man B on A.wo_code=B.wo_code
                            left join TMateriel_Info M on B.materiel_code=M.partcode
                            left join TStep S on A.step_code=S.stepcode
                            where A.status<>'CLOSED' and S.flwtype='Z'  " + temporder;


                // GetPageList applies the caller's sort column, direction and row window. Its out
                // value is stored in mes.count only when rows come back.
                IEnumerable<dynamic> defects = DapperHelper.GetPageList<dynamic>(sql, parameter, prop, order, startNum, endNum, out type);

                // Code '200' carries the rows. '300' covers both the case of no open matching task
                // and any exception, whose text becomes the message.
                if (defects.ToList().Count > 0)
                {
                    mes.code = "200";
                    mes.count = type;
                    mes.Message = "查询成功!";
                    mes.data = defects.ToList();
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "无可执行的生产任务,任务已完成或已关闭!";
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
        /// 扫码查询当前可执行外协工序
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderWxStepSearch(string orderstepqrcode, int startNum, int endNum, string prop, string order)
        {
            // Repeats MesOrderStepSearch for outsourced steps. The scanned text is parsed and
            // filtered the same way, but the flow type roles are swapped: a 'Z' step is sent to
            // the self-made page, and the list holds only flwtype 'W' tasks.
            ToMessage mes = new ToMessage();
            string sql = "";
            string temporder = "";

            string ordercode = "";
            string stepcode = "";

            DynamicParameters parameter = new DynamicParameters();

            int type = 0;

            try
            {
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    string[] codestr = orderstepqrcode.Split(';');

                    // The parsing rule matches the self-made search. One part is rejected, two
                    // parts give the work order and step, and more parts leave both empty, which
                    // removes the filters.
                    if (codestr.Length == 1)
                    {
                        ordercode = codestr[0];
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "请扫描工序二维码!";
                        mes.data = null;

                        return mes;
                    }
                    else if (codestr.Length == 2)
                    {
                        ordercode = codestr[0];
                        stepcode = codestr[1];
                    }

                    if (ordercode != "" && ordercode != null)
                    {
                        temporder += "and A.wo_code=@ordercode ";
                        parameter.Add("@ordercode", ordercode);
                    }

                    if (ordercode != "" && stepcode != "")
                    {
                        temporder += "and A.wo_code=@ordercode ";
                        parameter.Add("@ordercode", ordercode);

                        temporder += "and S.stepcode=@stepcode ";
                        parameter.Add("@stepcode", stepcode);
                    }
                }

                // A step code missing from TStep passes this check unchanged, and the flwtype='W'
                // condition in the main query then decides whether anything is listed.
                if (stepcode != "")
                {
                    sql = "select *  from TStep  where stepcode=@stepcode";
                    parameter.Add("@stepcode", stepcode);
                    DataTable ts = DapperHelper.selectdata(sql, parameter);
                    if (ts.Rows.Count > 0)
                    {
                        if (ts.Rows[0]["FLWTYPE"].ToString() == "Z")
                        {
                            mes.code = "300";
                            mes.count = 0;
                            mes.Message = "当前工序任务为自制工序任务,请前往自制操作页签执行!";
                            mes.data = null;

                            return mes;
                        }
                    }
                }

                // Uses the same columns and joins as the self-made query. Only the flwtype literal
                // differs, so both lists have the same shape.
                sql = @"select A.status,A.wo_code,B.route_code,M.partcode,M.partname,M.partspec,A.seq,A.isbott,A.isend,
                            S.stepcode,S.stepname,S.descr,A.plan_qty,A.good_qty,A.ng_qty,A.bad_qty,A.plan_startdate,A.plan_enddate
                            from TK_Wrk_Step A
                            left join TK_Wrk_Man B on A.wo_code=B.wo_code
                            left join TMateriel_Info M on B.materiel_code=M.partcode
                            left join TStep S on A.step_code=S.stepcode
                            where A.status<>'CLOSED' and S.flwtype='W'  " + temporder;


                IEnumerable<dynamic> defects = DapperHelper.GetPageList<dynamic>(sql, parameter, prop, order, startNum, endNum, out type);

                if (defects.ToList().Count > 0)
                {
                    mes.code = "200";
                    mes.count = type;
                    mes.Message = "查询成功!";
                    mes.data = defects.ToList();
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "无可执行的生产任务,任务已完成或已关闭!";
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
        /// 扫码查询维修工单(缓存区)
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderNgStepSearch(string orderstepqrcode, int startNum, int endNum, string prop, string order)
        {
            // Lists open step tasks with a positive NG quantity, without any flow type
            // restriction, so both self-made and outsourced steps can appear.
            ToMessage mes = new ToMessage();
            string sql = "";
            string temporder = "";

            string ordercode = "";
            string stepcode = "";

            DynamicParameters parameter = new DynamicParameters();

            int type = 0;

            try
            {
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    string[] codestr = orderstepqrcode.Split(';');

                    if (codestr.Length == 1)
                    {
                        ordercode = codestr[0];
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "请扫描工序二维码!";
                        mes.data = null;

                        return mes;
                    }
                    else if (codestr.Length == 2)
                    {
                        ordercode = codestr[0];
                        stepcode = codestr[1];
                    }

                    if (ordercode != "" && ordercode != null)
                    {
                        temporder += "and A.wo_code=@ordercode ";
                        parameter.Add("@ordercode", ordercode);
                    }

                    if (ordercode != "" && stepcode != "")
                    {
                        temporder += "and A.wo_code=@ordercode ";
                        parameter.Add("@ordercode", ordercode);

                        temporder += "and S.stepcode=@stepcode ";
                        parameter.Add("@stepcode", stepcode);
                    }
                }

                // Unlike the other searches, this check validates existence rather than flow type.
                // The order and step pair must have a TK_Wrk_Step row, otherwise the scan is
                // reported as invalid before any paging happens.
                if (stepcode != "")
                {
                    sql = "select *  from TK_Wrk_Step  where step_code=@stepcode and wo_code=@ordercode";
                    parameter.Add("@stepcode", stepcode);
                    parameter.Add("@ordercode", ordercode);
                    DataTable ts = DapperHelper.selectdata(sql, parameter);
                    if (ts.Rows.Count <= 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "当前工序任务不存在,无效条码!";
                        mes.data = null;

                        return mes;
                    }
                }

                // Only tasks with ng_qty above zero qualify. For example, an open step with
                // good_qty 10 and ng_qty 0 is left out, while the same step with ng_qty 2 is
                // listed.
                sql = @"select A.wo_code,M.partcode,M.partname,M.partspec,A.seq,A.isend,
                            S.stepcode,S.stepname,S.descr,A.plan_qty,A.good_qty,A.ng_qty,A.bad_qty
                            from TK_Wrk_Step A
                            left join TK_Wrk_Man B on A.wo_code=B.wo_code
                            left join TMateriel_Info M on B.materiel_code=M.partcode
                            left join TStep S on A.step_code=S.stepcode
                            where A.status<>'CLOSED' and A.ng_qty>0 " + temporder;


                IEnumerable<dynamic> defects = DapperHelper.GetPageList<dynamic>(sql, parameter, prop, order, startNum, endNum, out type);

                if (defects.ToList().Count > 0)
                {
                    mes.code = "200";
                    mes.count = type;
                    mes.Message = "查询成功!";
                    mes.data = defects.ToList();
                }
                else
                {
                    // An empty result uses '301' instead of '300', so a caller can tell "nothing
                    // to repair" apart from a rejected scan or an exception, which still return
                    // '300'.
                    mes.code = "301";
                    mes.count = 0;
                    mes.Message = "无可执行的生产任务,任务已完成或已关闭!";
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
        /// 获取再制作工单信息
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderNgSubStepSearch(string orderstepqrcode)
        {
            // Loads one scanned step with its quantities, finds the following step in the same
            // work order, and calls a stored procedure for defect handling rows. It returns the
            // step summary and those rows together.
            ToMessage mes = new ToMessage();
            string sql = "";
            string temporder = "";

            string ordercode = "";
            string stepcode = "";

            DynamicParameters parameter = new DynamicParameters();
            // This is a separate parameter set for the stored procedure. It carries only
            // @ordercode and @stepcode, and none of the @seq value added to the query parameters
            // below.
            DynamicParameters parameter1 = new DynamicParameters();

            Dictionary<string, object> dic = new Dictionary<string, object>();

            ScanStartReportData data = new ScanStartReportData();

            int type = 0;

            try
            {
                // A null or empty code, or one with more than two parts, leaves both codes empty.
                // The lookup below then finds no row and reports the scanned step as missing.
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    string[] codestr = orderstepqrcode.Split(';');

                    if (codestr.Length == 1)
                    {
                        ordercode = codestr[0];
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "请扫描工序二维码!";
                        mes.data = null;

                        return mes;
                    }
                    else if (codestr.Length == 2)
                    {
                        ordercode = codestr[0];
                        stepcode = codestr[1];
                    }
                }
                sql = @"select A.wo_code,P.partcode,P.partname,P.partspec, T.stepcode,T.stepname,A.seq,T.flwtype,T.descr,A.status,A.plan_qty,A.good_qty,A.ng_qty,A.bad_qty,A.isbott,A.isend  
                        from TK_Wrk_Step A
                        left join  TStep T on A.step_code=T.stepcode
                        left join  TK_Wrk_Man M on A.wo_code=M.wo_code
                        left join  TMateriel_Info P on M.materiel_code=P.partcode
                        where A.wo_code=@ordercode and A.step_code=@stepcode";

                parameter.Add("@ordercode", ordercode);
                parameter.Add("@stepcode", stepcode);

                DataTable ts = DapperHelper.selectdata(sql, parameter);

                // Only the first row is read, so the work order and step pair is treated as the
                // key of a single task.
                if (ts.Rows.Count > 0)
                {
                    data.wo_code = ts.Rows[0]["WO_CODE"].ToString();
                    data.partnumber = ts.Rows[0]["PARTCODE"].ToString();
                    data.partname = ts.Rows[0]["PARTNAME"].ToString();
                    data.partspec = ts.Rows[0]["PARTSPEC"].ToString();
                    data.stepcode = ts.Rows[0]["STEPCODE"].ToString();
                    data.stepname = ts.Rows[0]["STEPNAME"].ToString();
                    data.stepdesc = ts.Rows[0]["DESCR"].ToString();
                    // The good quantity is stored in noreportqty and the NG quantity in noputqty.
                    // Parsing uses the text form, so a NULL quantity becomes an empty string and
                    // Parse throws. The catch then returns that message with '300'.
                    data.planqty = decimal.Parse(ts.Rows[0]["PLAN_QTY"].ToString());
                    data.noreportqty = decimal.Parse(ts.Rows[0]["GOOD_QTY"].ToString());
                    data.noputqty = decimal.Parse(ts.Rows[0]["NG_QTY"].ToString());

                    string isend = ts.Rows[0]["ISEND"].ToString();
                    data.seq = ts.Rows[0]["SEQ"].ToString();

                    // The next step is the row in the same work order whose seq is one higher. For
                    // example, a scanned seq of 3 looks up seq 4. With no such row, the next-step
                    // fields keep their defaults.
                    sql = @"select A.isbott,A.isend,T.stepcode,T.stepname from TK_Wrk_Step A
                            left join  TStep T on A.step_code=T.stepcode
                            where A.wo_code=@ordercode and A.seq=@seq+1 ";

                    // The first parameter set is reused. @seq is bound as a decimal, so @seq+1 is
                    // computed by the database. @ordercode is set again to the same value.
                    parameter.Add("@ordercode", ordercode);
                    parameter.Add("@seq", decimal.Parse(ts.Rows[0]["SEQ"].ToString()));
                    DataTable tp = DapperHelper.selectdata(sql, parameter);

                    if (tp.Rows.Count > 0)
                    {
                        data.nextstepcode = tp.Rows[0]["STEPCODE"].ToString();
                        data.nextstepname = tp.Rows[0]["STEPNAME"].ToString();

                    }

                    // A final step ('Y' in isend) has no successor, so the next-step fields are
                    // cleared even if a seq+1 row was found.
                    if (isend == "Y")
                    {
                        data.nextstepcode = "";
                        data.nextstepname = "";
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

                // The procedure gets the scanned order and step. If it returns no rows, the whole
                // call answers '300' even though the step itself was found above.
                sql = @"h_p_IFCLD_MesReportDefectHandleSelect";

                parameter1.Add("@ordercode", ordercode);
                parameter1.Add("@stepcode", stepcode);

                DataTable dt = DapperHelper.selectProcedure(sql, parameter1);

                if (dt.Rows.Count > 0)
                {
                    // data1 holds the step summary object and data2 holds the procedure's table as
                    // returned. count stays 0 on this path.
                    dic.Add("data1", data);
                    dic.Add("data2", dt);

                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "查询成功!";
                    mes.data = dic;
                }
                else
                {

                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "无可执行的生产任务,任务已完成或已关闭!";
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

        #endregion

        #region 自制工单工序开工SCAN

        //开工工序选择

        /// <summary>
        /// 自制(Z)/外协(W)开工工序扫码查询
        /// </summary>
        /// <param name="OperType"></param>
        /// <param name="SelectType"></param>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepStart(string OperType, string SelectType, string orderstepqrcode)
        {
            // Checks the scanned text, then passes the work order and step to the ScanStartReport
            // search chosen by OperType. Its ToMessage replaces the local one and is returned as
            // is.
            ToMessage mes = new ToMessage();
            string sql = "";
            string temporder = "";

            string ordercode = "";
            string stepcode = "";
            string eqpcode = "";
            string strordercode = "";

            DynamicParameters parameter = new DynamicParameters();

            try
            {
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    string[] codestr = orderstepqrcode.Split(';');

                    // A one-part code is rejected with a prompt to scan the step code. With three
                    // or more parts, both codes stay empty and are still passed on.
                    if (codestr.Length == 1)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "请扫描工序条码!";
                        mes.data = null;

                        return mes;
                    }
                    else if (codestr.Length == 2)
                    {
                        ordercode = codestr[0];
                        stepcode = codestr[1];
                    }

                    // 'ZZ' selects the self-made search, and 'WX' selects the outsourced one with
                    // SelectType. Any other OperType leaves mes as a fresh ToMessage with no code
                    // or message set.
                    switch (OperType)
                    {
                        case "ZZ":
                            mes = ScanStartReport.ZZEncodingSeach(ordercode, stepcode);
                            break;
                        case "WX":
                            mes = ScanStartReport.WXEncodingSeach(SelectType, ordercode, stepcode);
                            break;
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
        /// 自制开工获取设备列表
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepStartSelectEqp(string orderstepqrcode)
        {
            // Lists the equipment linked to the scanned step. A one-part code leaves stepcode
            // empty, so the query matches rows whose step_code equals the empty string.
            ToMessage mes = new ToMessage();
            string sql = "";
            string ordercode = "";
            string stepcode = "";

            DynamicParameters parameter = new DynamicParameters();

            try
            {
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    string[] codestr = orderstepqrcode.Split(';');

                    if (codestr.Length == 1)
                    {
                        ordercode = codestr[0];
                    }
                    else if (codestr.Length == 2)
                    {
                        ordercode = codestr[0];
                        stepcode = codestr[1];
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

                // TFlw_Rteqp rows with style 'E' link a step to equipment. The left join gives
                // null code and name when the equipment record is absent.
                sql = @"select B.code,B.name from TFlw_Rteqp A
                        left join TEqpInfo B on A.eqp_code=B.code
                        where A.style='E' and A.step_code=@stepcode";

                parameter.Add("@stepcode", stepcode);

                DataTable dt = DapperHelper.selectdata(sql, parameter);

                // An empty table still returns '200', and count is not set on success.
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
        /// 获取用户组列表
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderStepReportSelectUserGroup()
        {
            // Returns every user group with no filter. selecttable runs the SQL without any
            // parameters.
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                sql = @"select group_code,group_name from TGroup";

                DataTable dt = DapperHelper.selecttable(sql);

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
        /// 根据不同的用户组获取用户列表
        /// </summary>
        /// <param name="usergroupcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderGroupSelectUser(string usergroupcode)
        {
            // Lists the users in the given group, leaving out rows whose is_delete is '1'. A null
            // group code binds as NULL, and the equality test then matches nothing.
            ToMessage mes = new ToMessage();
            string sql = "";

            DynamicParameters parameter = new DynamicParameters();

            try
            {

                sql = @"select usercode,username  from TUser where usergroup_code=@usergroupcode and is_delete<>'1'";

                parameter.Add("@usergroupcode", usergroupcode);

                DataTable dt = DapperHelper.selectdata(sql, parameter);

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
        /// Lists active users except usercode '9999'. A non-empty usercode narrows the list to that
        /// user, while null or empty returns every remaining user.
        /// </summary>
        public static ToMessage MesOrderSelectUser(string usercode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";

            string temporder = "";

            DynamicParameters parameter = new DynamicParameters();

            try
            {

                if (usercode != "" && usercode != null)
                {
                    temporder += "and usercode=@usercode ";
                    parameter.Add("@usercode", usercode);
                }

                sql = @"select usercode,username  from TUser where is_delete<>'1' and usercode<>'9999'" + temporder;

                parameter.Add("@usercode", usercode);

                DataTable dt = DapperHelper.selectdata(sql, parameter);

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
        /// 获取外协供应商列表
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepSelectWX(string orderstepqrcode)
        {
            // Lists the outsourcing suppliers linked to the scanned step. The code parsing and
            // empty-input handling match the equipment lookup.
            ToMessage mes = new ToMessage();
            string sql = "";
            string ordercode = "";
            string stepcode = "";

            DynamicParameters parameter = new DynamicParameters();

            try
            {
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    string[] codestr = orderstepqrcode.Split(';');

                    if (codestr.Length == 1)
                    {
                        ordercode = codestr[0];
                    }
                    else if (codestr.Length == 2)
                    {
                        ordercode = codestr[0];
                        stepcode = codestr[1];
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

                // For style 'W' rows, the eqp_code column is joined to TCustomer codes. The same
                // routing table that lists equipment for 'E' rows therefore lists suppliers here.
                sql = @"select C.code,C.name from TFlw_Rteqp A
                        left join TCustomer C on A.eqp_code=C.code
                        where A.step_code=@stepcode and A.style='W'";

                parameter.Add("@stepcode", stepcode);

                DataTable dt = DapperHelper.selectdata(sql, parameter);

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
        /// 获取不良原因列表
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepSelectCause(string orderstepqrcode)
        {
            // Lists the defect causes configured for the scanned step. A one-part code gives an
            // empty step code, just as in the equipment and supplier lookups.
            ToMessage mes = new ToMessage();
            string sql = "";
            string ordercode = "";
            string stepcode = "";

            DynamicParameters parameter = new DynamicParameters();

            try
            {
                if (orderstepqrcode != "" && orderstepqrcode != null)
                {
                    string[] codestr = orderstepqrcode.Split(';');

                    if (codestr.Length == 1)
                    {
                        ordercode = codestr[0];
                    }
                    else if (codestr.Length == 2)
                    {
                        ordercode = codestr[0];
                        stepcode = codestr[1];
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

                // TDefect_Step maps a step to defect codes, and TDefect supplies the display name.
                // A mapping with no TDefect row yields nulls.
                sql = @"select B.code,B.name from TDefect_Step A
                        left join TDefect B on A.defect_code=B.code
                        where A.step_code=@stepcode";

                parameter.Add("@stepcode", stepcode);

                DataTable dt = DapperHelper.selectdata(sql, parameter); 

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
        /// Records the start of a step and marks both the step task and its work order as started.
        /// Every argument arrives as a string, quantities included, and is bound as a parameter, so
        /// the database performs any conversion.
        /// </summary>
        public static ToMessage SavaMesOrderStepStart(string mesordercode, string partcode, string stepseq, string stepcode, string eqpcode, string taskqty, string startqty, string username)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list_cmd = new List<object>();
            DynamicParameters parameter = new DynamicParameters();

            try
            {
                // DateTime.Now.ToString() uses the server's current culture format. The same
                // string is stored as both the open time and the last-modified date.
                string opentime = DateTime.Now.ToString();

                list_cmd.Clear();

                // An existing style 'S' record for this order and step means the step has already
                // started. Returning here stops a second start record from being written.
                sql = @"select *  from TK_Wrk_Record where wo_code=@wo_code and step_code=@step_code  and style='S'";
                parameter.Add("@wo_code", mesordercode);
                parameter.Add("@step_code", stepcode);
                DataTable ds = DapperHelper.selectdata(sql, parameter);
                if (ds.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前工序任务已开工!";
                    mes.data = null;

                    return mes;

                }

                // Each statement is queued as a pair of SQL and an anonymous parameter object. The
                // whole list goes to DoTransaction in one call, so nothing is written before that
                // call.
                sql = @"insert into  TK_Wrk_Record(wo_code,step_seq,step_code,eqp_code,materiel_code,open_person,open_time,task_qty,start_qty,style,lm_user,lm_date) 
                                values(@mesordercode,@stepseq,@stepcode,@eqpcode,@partcode,@username,@opentime,@taskqty,@startqty,@style,@lm_user,@lm_date)";


                //写入开工信息
                list_cmd.Add(new KeyValuePair<string, object>(sql, new
                {
                    mesordercode = mesordercode,
                    stepseq = stepseq,
                    stepcode = stepcode,
                    eqpcode = eqpcode,
                    partcode = partcode,
                    username = username,
                    opentime = opentime,
                    taskqty = taskqty,
                    startqty = startqty,
                    style = "S",
                    lm_user = username,
                    lm_date = opentime
                }));

                sql = @"update TK_Wrk_Step set status='START'  where wo_code=@mesordercode and step_code=@stepcode";
                //修改工序状态
                list_cmd.Add(new KeyValuePair<string, object>(sql, new
                {
                    mesordercode = mesordercode,
                    stepcode = stepcode
                }));


                sql = @"update TK_Wrk_Step set status='START'  where wo_code=@mesordercode and step_code=@stepcode";
                //修改工序状态
                list_cmd.Add(new KeyValuePair<string, object>(sql, new
                {
                    mesordercode = mesordercode,
                    stepcode = stepcode
                }));


                // The work order header is set to START on every step start, not only the first,
                // because no status check comes before this update.
                sql = @"update TK_Wrk_Man set status='START'  where wo_code=@mesordercode";
                //修改工单状态
                list_cmd.Add(new KeyValuePair<string, object>(sql, new
                {
                    mesordercode = mesordercode
                }));


                // DoTransaction reports the outcome as a bool. On false, the method returns '300'
                // with the start-failed message; if it throws, the catch returns the exception
                // text instead.
                Boolean result = DapperHelper.DoTransaction(list_cmd);

                if (result)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "开工成功!";
                    mes.data = null;

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "开工失败!";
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
        #endregion
    }
}
