/*
 * Submits a previewed equipment schedule for one work order's bottleneck step. It first checks
 * that the step is still NEW. It then replaces the per-equipment schedule rows for the order and
 * builds per-equipment summaries from them. Next it spreads BOM material quantities over those
 * summaries and marks the step, the other steps and the work order header as SCHED. The writes go
 * through three separate DapperHelper.DoTransaction batches built in one shared list. Each batch
 * reads what the previous one committed, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using VueWebApi.DLL;
using VueWebApi.Models;
using VueWebApi.Tools;
using System.Net.Http;
using System.Data.SqlClient;

namespace VueWebApi.DLL.DAL
{
    public partial class ProductionManagementDAL
    {
        /// <summary>
        /// 提交预排
        /// </summary>
        /// <param name="username"></param>
        /// <param name="wocode"></param>
        /// <param name="botprocecode"></param>
        /// <param name="objs"></param>
        /// <returns></returns>
        public static ToMessage SubmitAlreadyScheduling(string username, string wocode, string botprocecode, List<AlreadyScheduling> objs)
        {
            // Every return path sets code to "200" or "300" with a message, and data is cleared on
            // every failure.
            ToMessage mes = new ToMessage();
            string psql = "";
            // Holds anonymous { sql, parameters } entries that make up one transaction batch; it
            // is cleared before each new batch is built.
            List<Object> list = new List<Object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                // The fixed-width "yyyy-MM-dd HH:mm" text sorts the same way as the times, so
                // string Max and Min give the latest end and earliest start. An empty objs list
                // makes Max throw, and the catch block reports that.
                string Endgs = objs.Max(t => Convert.ToDateTime(t.AlreEndDate).ToString("yyyy-MM-dd HH:mm"));
                string Startgs = objs.Min(t => Convert.ToDateTime(t.AlreStartDate).ToString("yyyy-MM-dd HH:mm"));
                psql = @"select 
                        A.id, A.status,
                        '0' BottFrointv,  convert(varchar(100),B.plan_enddate-0,21) Plan_end ,
                        convert(varchar(100),B.plan_startdate+0,21) plan_start
                        from TK_Wrk_Step A
                        left join TK_Wrk_Man B on A.wo_code=B.wo_code  
                        where A.wo_code=@wocode and A.step_code=@botprocecode and A.isbott='Y'";
                param.Add("@wocode", wocode);
                param.Add("@botprocecode", botprocecode);
                DataTable tkwrkdt = DapperHelper.selectdata(psql, param);
                // If no bottleneck step matches the order and step code, Rows[0] throws and the
                // catch block returns the exception message.
                string stepid = tkwrkdt.Rows[0]["ID"].ToString();
                string status = tkwrkdt.Rows[0]["STATUS"].ToString();
                decimal BottPrev = 0;
                // BottFrointv comes from the query's constant '0' column, and BottPrev starts at
                // 0, so the date shifts below add zero days.
                decimal BottFrointv = decimal.Parse(tkwrkdt.Rows[0]["BottFrointv"].ToString());
                // Only a step in NEW status gets past these two checks; SCHED gets its own
                // message, and any other status is treated as already dispatched.
                if (status != "NEW" && status != "SCHED")
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前排程任务已经派发,提交取消！";
                    mes.data = null;
                    return mes;
                }
                if(status== "SCHED")
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前排程任务已经排程,提交取消！";
                    mes.data = null;
                    return mes;
                }
                // The three deletes clear any earlier schedule for the whole order, so
                // resubmitting does not stack rows.
                list.Clear();
                //删除之前排程设备分布信息
                psql = @"delete TK_Wrk_EqpAps  where wo_code=@wocode";
                list.Add(new { sql = psql, parameters = new { wocode } });
                psql = @"delete TK_Wrk_EqpApsSum  where wo_code=@wocode";
                list.Add(new { sql = psql, parameters = new { wocode } });
                psql = @"delete TK_Wrk_EqpSum_Allo  where wo_code=@wocode";
                list.Add(new { sql = psql, parameters = new { wocode } });
                //保存预排信息
                float allocQty = 0;
                for (int i = 0; i < objs.Count; i++)
                {
                    psql = @"insert into TK_Wrk_EqpAps (wo_code,step_taid,eqp_code,time_start,time_end,alloc_qty,status)
                            values(@wo_code,@step_taid,@eqp_code,@time_start,@time_end,@alloc_qty,@status)";
                    list.Add(new { sql = psql, parameters = new { wo_code = wocode, step_taid = stepid, eqp_code = objs[i].AlreDevicNumber, time_start = objs[i].AlreStartDate, time_end = objs[i].AlreEndDate, alloc_qty = objs[i].AlreQty, status = "NEW" } });
                    // allocQty totals the submitted quantities, e.g. 100.5 and 200 give 300.5, and
                    // becomes sched_qty on the steps.
                    allocQty += float.Parse(objs[i].AlreQty.ToString());
                }
                bool bo1 = DapperHelper.DoTransaction(list);
                if (!bo1) {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "先预排,再点击提交！";
                    mes.data = null;
                    return mes;
                }
                list.Clear();
                psql = "select distinct eqp_code from TK_Wrk_EqpAps where wo_code=@wocode";
                param.Add("@wocode", wocode);
                // The query returns one row per equipment code that now has schedule rows for the
                // order, and drives the summary inserts.
                DataTable tkwrkeqpdt = DapperHelper.selectdata(psql, param);
                //生成设备任务汇总表
                for (int j = 0; j < tkwrkeqpdt.Rows.Count; j++)
                {
                    psql = @"insert into  TK_Wrk_EqpApsSum (wo_code,eqp_code,step_taid,p_date, t_date, qty,status)
                           select  min(wo_code),min(eqp_code),min(step_taid),min(time_start),max(time_end),sum(Alloc_Qty),'NEW' from TK_Wrk_EqpAps  
                           where wo_code=@wocode and eqp_code=@eqpcode";
                    // Each summary row covers one equipment: earliest time_start, latest time_end
                    // and the summed alloc_qty of its schedule rows.
                    list.Add(new { sql = psql, parameters = new { wocode = wocode, eqpcode = tkwrkeqpdt.Rows[j]["EQP_CODE"].ToString() } });
                }
                bool bo2 = DapperHelper.DoTransaction(list);
                if (!bo2) {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "生成设备任务汇总表出错，排产失败！";
                    mes.data = null;
                    return mes;
                }
                list.Clear();
                //生成设备任务汇总表-物料分摊
                psql = @"insert into TK_Wrk_EqpSum_Allo(m_id, seq, invcode, qty,wo_code,pn_type)
                        select A.id M_id, B.seq,B.materiel_code,(round(A.qty,2)*BE.Base_Quantity*(1+BE.LOSS_QUANTITY/100))/BM.quantity  qty,A.wo_code,B.materieltype  
                        from TK_Wrk_EqpApsSum A 
                        left join TK_Wrk_Allo B on A.Wo_Code= B.Wo_Code 
                        left join TBom_Deta BE  ON B.bom_id=BE.m_id and B.materiel_code=BE.smateriel_code
                        left join  TBom_Main BM on BE.m_Id=BM.id  where A.wo_code=@wocode";
                // Material quantity is round(summary qty,2) × Base_Quantity × (1 +
                // LOSS_QUANTITY/100) ÷ BOM quantity. For example, 100 × 2 × 1.05 ÷ 1 gives 210.
                // The insert reads the summary rows committed by the previous batch.
                list.Add(new { sql = psql, parameters = new { wocode } });
                //调整工单任务开始结束时间
                psql = @"update TK_Wrk_Step   set plan_startdate =convert(varchar(100),@plan_startdate,21),  plan_enddate =convert(varchar(100),@plan_enddate,21),  status = 'SCHED', sched_qty =@sched_qty where id =@id";
                // The bottleneck step keeps the exact minute-level start and end from the
                // submitted rows.
                list.Add(new { sql = psql, parameters = new { plan_startdate = Startgs, plan_enddate = Endgs, sched_qty = allocQty, id = stepid } });
                psql = @"update TK_Wrk_Step   set plan_startdate =convert(varchar(100),@plan_startdate,21),  plan_enddate =convert(varchar(100),@plan_enddate,21),  status = 'SCHED', sched_qty =@sched_qty where wo_code =@wocode and isbott='N'";
                // The non-bottleneck steps get date-only bounds, moved BottPrev days earlier and
                // BottFrointv days later. A start at 14:30 becomes midnight of that day.
                list.Add(new { sql = psql, parameters = new { plan_startdate = Convert.ToDateTime(Startgs).AddDays(Convert.ToDouble(-BottPrev)).ToString("yyyy-MM-dd"), plan_enddate = Convert.ToDateTime(Endgs).AddDays(Convert.ToDouble(BottFrointv)).ToString("yyyy-MM-dd"), sched_qty = allocQty, wocode = wocode } });
                psql = @"update TK_Wrk_Man set status='SCHED',plan_startdate =convert(varchar(100),@plan_startdate,21),  plan_enddate =convert(varchar(100),@plan_enddate,21), exchag='Y',allocfag='N' where wo_code =@wocode";
                // The work order header gets the same date-only range as the non-bottleneck steps,
                // with exchag set to 'Y' and allocfag set to 'N'.
                list.Add(new { sql = psql, parameters = new { plan_startdate = Convert.ToDateTime(Startgs).AddDays(Convert.ToDouble(-BottPrev)).ToString("yyyy-MM-dd"), plan_enddate = Convert.ToDateTime(Endgs).AddDays(Convert.ToDouble(BottFrointv)).ToString("yyyy-MM-dd"), sched_qty = allocQty, wocode = wocode } });
                bool bo = DapperHelper.DoTransaction(list);
                if (bo)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "提交排程成功！";
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "提交排程失败！";
                    mes.data = null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an empty list, a missing step row or an unparsable date
                // or quantity, is returned as a code 300 with the exception text.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }


        #region 公共
        /// <summary>
        /// These static fields are shared by every caller in the process, not held per request.
        /// </summary>
        public static string strProcName = "";
        public static List<SqlParameter> listStr = new List<SqlParameter>();
        #endregion
    }
}
