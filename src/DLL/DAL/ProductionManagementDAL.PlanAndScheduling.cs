/*
 * Backs the capacity-plan and advanced-scheduling screens with SQL run through Dapper and
 * DapperHelper. Each method reports its result in a ToMessage, with code "200" for success and
 * "300" for any refusal or caught exception, except the last, which returns a DataTable.
 * CapacityPlanningGivePlanSubmit writes a plan's work-date/shift rows, and on update refuses if
 * any changed date already has SCHED, ALLOC or START work orders booked on the workshop's
 * first_choke devices. AdvancedSchedulingSearch pages work orders with status NEW and isaps 'Y'.
 * OnclickAdvancedSchedulingDevice checks a work order's devices and workshop, then builds a
 * per-day grid of device shift start times from the capacity plans, and AlreadyScheduling returns
 * the bookings inside a date window for the same device list.
 */
using Dapper;
using NPOI.OpenXmlFormats.Dml.Diagram;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.DAL
{
    public partial class ProductionManagementDAL
    {
        /// <summary>
        /// 产能计划Give Plan
        /// </summary>
        /// <param name="captplanid"></param>
        /// <param name="capunitcode"></param>
        /// <param name="capsetupcode"></param>
        /// <param name="captplantype"></param>
        /// <param name="objs"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage CapacityPlanningGivePlanSubmit(string captplanid, string wkshopcode, string capunitcode, string capsetupcode, string captplantype, List<CapaPlan> objs, string type, string username)
        {
            // Every exit returns this one ToMessage. If type is neither "Add" nor "Update", it
            // comes back after the validations with none of its fields set.
            ToMessage mes = new ToMessage();
            string sqlStr = "";
            List<object> lstCommand = new List<object>();
            var param = new DynamicParameters();
            try
            {
                lstCommand.Clear();             
                // A null or empty capsetupcode is refused first. A null objs would throw at
                // Count() below, and the catch would report it as the exception message.
                if (capsetupcode == "" || capsetupcode == null)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "默认方案选择不能为空!";
                    mes.data = null;
                    return mes;
                }
                if (objs.Count() <= 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工作日历选择不能为空!";
                    mes.data = null;
                    return mes;

                }

                // Add only inserts, one TWkm_capac_plan_sub row per CapaPlan, storing name as the
                // work date and key as the shift code, and leaves the TWkm_capac_plan header
                // untouched. All inserts go to DoTransaction in one list, and its boolean result
                // picks the reply.
                if (type == "Add")
                {
                    for (int i = 0; i < objs.Count; i++)
                    {
                        sqlStr = @"insert into TWkm_capac_plan_sub(m_id, wkdate,wkshift_code) 
                                     values(@m_id,@wkdate,@wkshift_code)";
                        lstCommand.Add(new { SqlStr = sqlStr, Parameters = new { m_id = captplanid,  wkdate = objs[i].name, wkshift_code = objs[i].key } });
                       
                    }
                    bool ok = DapperHelper.DoTransaction(lstCommand);
                    if (ok)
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
                // Update first finds which date/shift entries change, and refuses if any such date
                // already has live bookings on the workshop's devices. Only then does it replace
                // the header fields and the whole set of sub rows.
                if (type == "Update")
                {
                    List<CapaPlan> lt1 = new List<CapaPlan>();
                    List<CapaPlan> lt2= new List<CapaPlan>();
                    for (int j = 0; j < objs.Count; j++)
                    {
                        lt1.Add(objs[j]);
                    }
                    // Dates are read back with CONVERT style 23 (yyyy-MM-dd), so stored rows have
                    // the same string form as the submitted names, both when compared and when
                    // used as @time_start.
                    sqlStr = "select CONVERT(varchar(100), wkdate, 23) wkdate,wkshift_code  from TWkm_capac_plan_sub where m_id=@m_id";
                    param.Add("@m_id", captplanid);
                    DataTable dt = DapperHelper.selectdata(sqlStr, param);
                    if (dt.Rows.Count > 0)
                    {
                        for (int k = 0; k < dt.Rows.Count; k++)
                        {
                            CapaPlan capaplan = new CapaPlan();
                            capaplan.name = dt.Rows[k]["wkdate"].ToString();
                            capaplan.key = dt.Rows[k]["wkshift_code"].ToString();
                            lt2.Add(capaplan);
                        }
                    }
                    // lt11 holds submitted entries that are not stored, and lt22 holds stored
                    // entries that were not submitted. Their union is every entry being added or
                    // removed. For example, with stored P and Q and submitted Q and R, where
                    // Except treats the two Qs as equal, the union is R and P, and the unchanged Q
                    // is not checked.
                    List<CapaPlan> lt11 = lt1.Except(lt2).ToList();
                    List<CapaPlan> lt22 = lt2.Except(lt1).ToList();
                    lt22 = lt11.Union(lt22).ToList();
                    // Candidate devices are the workshop's equipment linked through route steps
                    // whose TFlw_Rtdt row has first_choke='Y'. Distinct keeps one row per device
                    // even when several such steps use it.
                    string sqlstr11 = @"select distinct A.code,A.name  from TEqpInfo A 
                                  left join TFlw_Rteqp B on A.code=B.eqp_code
                                  left join TFlw_Rtdt D on B.step_code=D.step_code                 
                                  where A.wksp_code=@wkshopcode  and D.first_choke='Y'  order by A.code";
                    // The same DynamicParameters object is reused across queries, and adding an
                    // existing name replaces its value. So @m_id from the earlier query rides
                    // along here without being referenced.
                    param.Add("@wkshopcode", wkshopcode);
                    DataTable dt1 = DapperHelper.selectdata(sqlstr11, param);
                    // Every changed entry is checked against every candidate device. If either
                    // list is empty, no check runs and the update goes ahead.
                    if (lt22.Count > 0)
                    {
                        if (dt1.Rows.Count > 0)
                        {
                            for (int m = 0; m < lt22.Count; m++)
                            {
                                for (int n = 0; n < dt1.Rows.Count; n++)
                                {
                                    // Matching is by date only. Any APS booking that starts on the
                                    // entry's date on that device, for a work order with isaps 'Y'
                                    // and status SCHED, ALLOC or START, blocks the change whatever
                                    // the shift code is.
                                    string sqlstr22 = @"select  A.wo_code,A.eqp_code,A.Time_Start,A.time_end, 
                                                     (case  B.Status when 'SCHED' then '已排程' when 'ALLOC' then '已派发' when 'START' then '已开工' end ) status   
                                                      from TK_Wrk_EqpAps  A
                                                      left join TK_Wrk_Man B on A.wo_code=B.wo_code
                                                      left join TEqpInfo C on A.eqp_code=C.code
                                                      where CONVERT(varchar(100), time_start, 23)=@time_start and A.eqp_code=@eqp_code and B.isaps='Y' and B.status IN('SCHED','ALLOC','START')";
                                    // Re-adding @time_start and @eqp_code on each pass overwrites
                                    // the previous iteration's values.
                                    param.Add("@time_start", lt22[m].name);
                                    param.Add("@eqp_code", dt1.Rows[n]["CODE"]);
                                
                                    DataTable dt3 = DapperHelper.selectdata(sqlstr22, param);
                                    if (dt3.Rows.Count > 0)
                                    {
                                        // The loop returns on its first row, so the reply names
                                        // only the first conflicting booking found. DataTable
                                        // column lookup ignores case, which is why TIME_START,
                                        // STATUS and WO_CODE reach the lower-case columns.
                                        for (int a = 0; a < dt3.Rows.Count; a++)
                                        {
                                            mes.code = "300";
                                            mes.count = 0;
                                            mes.Message = "修改失败！,日期：" + dt3.Rows[a]["TIME_START"]?.ToString() + "有【" + dt3.Rows[a]["STATUS"]?.ToString() + "】工单："+ dt3.Rows[a]["WO_CODE"]?.ToString();
                                            mes.data = null;
                                            return mes;
                                        }
                                      
                                    }
                                }
                            }
                        }
                    }
                     // The header update, the delete of all existing sub rows and the reinsert of
                     // every submitted entry go into one command list, so DoTransaction receives
                     // the full replacement as a single batch. lm_date gets DateTime.Now formatted
                     // as a string in the current culture.
                     sqlStr = @"update TWkm_capac_plan set wkshift_code=@wkshift_code,classtype=@classtype,lm_user=@lm_user,lm_date=@lm_time  where id=@id";
                    lstCommand.Add(new { SqlStr = sqlStr, Parameters = new { id= captplanid, wkshift_code = capsetupcode, classtype = captplantype, lm_user = username, lm_time = System.DateTime.Now.ToString() } });
                    // Deleting before reinserting makes the submitted list, not the difference
                    // computed above, the complete set of sub rows. Any stored entry left out of
                    // objs is removed.
                    sqlStr = @"delete TWkm_capac_plan_sub  where m_id=@id";
                    lstCommand.Add(new { SqlStr = sqlStr, Parameters = new { id = captplanid } });
                    for (int i = 0; i < objs.Count; i++)
                    {
                        sqlStr = @"insert into TWkm_capac_plan_sub(m_id,wkdate,wkshift_code) values(@m_id,@wkdate,@wkshift_code)";
                        lstCommand.Add(new { SqlStr = sqlStr, Parameters = new { m_id = captplanid, wkdate = objs[i].name, wkshift_code = objs[i].key } });
                     
                    }
                    bool ok = DapperHelper.DoTransaction(lstCommand);
                    if (ok)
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
              
            }
            catch (System.Exception e)
            {
                // Any exception, including database errors raised during the conflict checks,
                // becomes a "300" reply carrying the exception's message.
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            return mes;
        }




        /// <summary>
        /// 高级排程List查询
        /// </summary>
        /// <param name="workshop"></param>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage AdvancedSchedulingSearch(string workshop, string wocode, string partcode, string partname, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            var param = new DynamicParameters();
            // Each filter adds a fragment beginning with "and", appended after the fixed where
            // clause, and binds its value as a parameter. The like filters wrap the value in % on
            // the SQL side, so partial codes and names match.
            string where = "";

            try
            {             
                if (workshop != "" && workshop != null)
                {
                    where += "and A.wkshp_code=@workshop ";
                    param.Add("@workshop", workshop);
                }
                if (wocode != "" && wocode != null)
                {
                    where += "and A.wo_code like '%'+@wocode+'%' ";
                    param.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    where += "and A.materiel_code like '%'+@partcode+'%' ";
                    param.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    where += "and C.partname like '%'+@partname+'%' ";
                    param.Add("@partname", partname);
                }
                // With no filters, the fragment becomes "and 1=1 ", which leaves the result
                // unchanged.
                if (where == "")
                {
                    where = "and 1=1 ";
                }             

                int count;

                // One row is returned per work order and each TK_Wrk_Step row flagged isbott='Y',
                // restricted to status NEW and isaps 'Y'. AdvaScheSpeed shows scheduled over
                // planned quantity: sched_qty 40 and plan_qty 100 give "40/100", and a null counts
                // as 0. Flag is 'Y' when the latest TK_Wrk_EqpAps end date is on or before the
                // step's plan_enddate (compared as style-23 strings), or when the order has no
                // bookings. PiroQue 1, 2 and 3 map to the three priority labels; any other value
                // gives null.
                string sqlStr = @"select
                             A.id              AdvaScheId, 
                             A.status          AdvaScheStus,
                             A.wo_code         AdvaScheWorkCode,
                             A.wkshp_code      AdvaScheWorkShopid,
                             M.org_name        AdvaScheWorkShop,
                             A.materiel_code   AdvaSchePartNumber,
                             C.partname        AdvaSchePartName,
                             C.partspec        AdvaSchePartSpec,
                             D.name            AdvaSchePartModel,
                             A.plan_qty        AdvaScheQty,
                             U.name            AdvaScheUom,
                             isnull(E.sched_qty,0)       AdvaScheYPQty,
	                         CONVERT(varchar(100), B.planenddate, 23) AdvaScheEndDate,
	                         convert(varchar(20),isnull(E.sched_qty,0))+'/'+convert(varchar(20),isnull(A.plan_qty,0)) AdvaScheSpeed,
                             A.route_code    AdvaScheRoutid,
                             F.name        AdvaScheRoutName, 
                             E.step_code   AdvaScheBotProcid,
                             G.stepname        AdvaScheBotProcName,
	                         CONVERT(varchar(100), H.maxtime, 23) AdvaSchePCEndDate,
                             CONVERT(varchar(100), H.mintime, 23) AdvaSchePCStartDate,
                            (case  when CONVERT(varchar(100), H.maxtime, 23)<=CONVERT(varchar(100), E.plan_enddate, 23) then 'Y'  when H.MAXTime is null  then 'Y'  else 'N' end) Flag,
                            (case when A.PiroQue='1' then '特急' when A.PiroQue='2' then '紧急' when A.PiroQue='3' then '正常' end) AdvaSchePiroQue 
	                         from TK_Wrk_Man A
	                         left join TKimp_Ewo B on A.m_po=B.wo
	                         left join TMateriel_Info C on C.partcode= A.materiel_code
                             left join T_Dict D on C.stocktype_code= d.code
                             left join TK_Wrk_Step E on E.wo_code=A.wo_code
                             left join TFlw_Rout F  on A.route_code=F.code
                             left join TStep G  on E.step_code=G.stepcode
                             left join (select wo_code, max(TIME_END) MAXTime,min(time_start) MINTime  from TK_Wrk_EqpAps group by wo_code) H on A.wo_code=H.wo_code
	                         left join TUom U on C.uom_code=U.code
                             left join TOrganization M on A.wkshp_code=M.org_code
	                         where    E.isbott = 'Y' and A.status='NEW' and A.isaps='Y' " + where;

                // The sort column, direction and row bounds go to GetPageList with the built SQL.
                // The count it returns through the out parameter, not the length of the page, goes
                // into mes.count.
                IEnumerable<object> list = DapperHelper.GetPageList<object>(sqlStr, param, prop, order, startNum, endNum, out count);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = count;
                mes.data = list.ToList();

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
        /// 高级排程点击查询匹配设备和日历(先进排产)
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="wkshpcode"></param>
        /// <param name="partcode"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <returns></returns>
        public static List<AdvancedSchedulingDevice> OnclickAdvancedSchedulingDevice(string wocode, string wkshpcode, string partcode, string startdate, string enddate, ref ToMessage mes)
        {
            // Results travel two ways: the returned list holds the day grid, while mes, passed by
            // ref, carries the code and message, and is left as the caller passed it on success.
            // Callers must check mes.code. Refusals return lt as it stands: empty for the early
            // checks, and complete when no capacity is found.
            string sqlStr = "";
            string sqlStr1 = "";
            var param = new DynamicParameters();
            List<AdvancedSchedulingDevice> lt = new List<AdvancedSchedulingDevice>();
            
            // Both dates are parsed before the try, so an unparseable startdate or enddate throws
            // to the caller instead of becoming a "300" reply.
            DateTime date1 = Convert.ToDateTime(startdate);
            DateTime date2 = DateTime.Parse(enddate);
            try
            {
                // Only a start after the end is refused. Equal dates give a one-day grid.
                if (date1 > date2)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "要求交付时间不能小于当前系统时间！";
                    mes.data = null;
                    return lt;
                }
                bool flag = false;

                // Lists the devices, with their Enable flag, on the route steps marked
                // first_choke='Y' for this work order and part. No rows means the work order and
                // part pair was not found.
                sqlStr = @"select distinct C.eqp_code ,D.Enable  from TK_Wrk_Man A
                       left join TFlw_Rout K on A.route_code=K.code
                       left join TFlw_Rtdt B on K.code=B.rout_code and B.first_choke='Y'
                       left join TFlw_Rteqp C on B.step_code= C.step_code
                       left join TEqpInfo D on C.eqp_code=D.code
                       where A.wo_code=@wocode and A.materiel_code=@partcode";
                param.Add("@wocode", wocode);
                param.Add("@partcode", partcode);
                DataTable dt11 = DapperHelper.selectdata(sqlStr, param);
                //选择启用的设备
                if (dt11.Rows.Count > 0)
                {
                    // The request is refused only when every returned row has Enable 'N'; one
                    // enabled device is enough. A DBNull Enable, such as from a left join that
                    // found no device, reads as empty and is not counted as disabled.
                    int rowcount = dt11.Rows.Count;
                    int status = 0;
                    for (int j = 0; j < dt11.Rows.Count; j++)
                    {
                        if (dt11.Rows[j]["Enable"].ToString() == "N")
                        {
                            status += 1;
                        }
                    }
                    if (status == rowcount)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "设备不可用！";
                        mes.data = null;
                        return lt;
                    }
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工艺路线未关联设备！";
                    mes.data = null;
                    return lt;
                }
                // Uses the same joins as above, but collects the devices' workshops; the request
                // passes if any of them equals wkshpcode. Re-adding @wocode and @partcode replaces
                // them with the same values.
                sqlStr1 = @"select distinct D.wksp_code  from TK_Wrk_Man A
                         left join TFlw_Rout K on A.route_code=K.code
                         left join TFlw_Rtdt B on K.code=B.rout_code and B.first_choke='Y'
                         left join TFlw_Rteqp C on B.step_code= C.step_code
                         left join TEqpInfo D on C.eqp_code=D.code
                         where A.wo_code=@wocode and A.materiel_code=@partcode ";
                param.Add("@wocode", wocode);
                param.Add("@partcode", partcode);

                DataTable dt12 = DapperHelper.selectdata(sqlStr1, param);
                if (dt12.Rows.Count > 0)
                {
                    string status1= "0";
                    for (int k = 0; k < dt12.Rows.Count; k++)
                    {
                        // The loop stops at the first row in the requested workshop. A null
                        // wksp_code reads as empty and never matches.
                        if (dt12.Rows[k]["wksp_code"].ToString() == wkshpcode)
                        {
                            status1 = "1";
                            break;
                        }
                        else
                        {
                            status1 = "0";
                        }
                    }
                    if (status1 == "0")
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "排产设备车间与工单创建的车间不同！";
                        mes.data = null;
                        return lt;
                    }

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "设备没有关联车间！";
                    mes.data = null;
                    return lt;
                }

                // The devices in the grid come from SchedulingMethod.SchedulingMethodTF, not from
                // the queries above. Each entry supplies the id, name, Style, ClassType and the
                // two rate values checked below.
                List<APSList> Equlist = SchedulingMethod.SchedulingMethodTF(wocode, wkshpcode, partcode);
                // Builds one AdvancedSchedulingDevice per calendar day from date1 to date2
                // inclusive, each holding one child per device in Equlist order. For example,
                // three days and two devices give three entries of two children each.
                for (var date = date1; date <= date2; date = date.AddDays(1))
                {
                    AdvancedSchedulingDevice ss = new AdvancedSchedulingDevice();
                    ss.YearDate = date.ToString("yyyy-MM-dd");
                    ss.children = new List<AdvancedSchedulingDeviceCont>();
                    for (int i = 0; i < Equlist.Count; i++)
                    {
                        // Both rates are compared through ToString, so only values whose text is
                        // exactly "0" or empty are refused. The values don't change between days,
                        // so a failure shows on the first day, while lt is still empty.
                        if (Equlist[i].AdvaDevicCropMob.ToString() == "0" || Equlist[i].AdvaDevicCropMob.ToString() == "")
                        {
                            mes.code = "300";
                            mes.count = 0;
                            mes.Message = "排程设备" + Equlist[i].eqp_id.ToString() + "稼动率不能为0或为空！";
                            mes.data = null;
                            return lt;
                        }
                        if (Equlist[i].AdvaDevicRhythm.ToString() == "0" || Equlist[i].AdvaDevicRhythm.ToString() == "")
                        {
                            mes.code = "300";
                            mes.count = 0;
                            mes.Message = "排程设备" + Equlist[i].eqp_id.ToString() + "未设置节拍！";
                            mes.data = null;
                            return lt;
                        }
                        // Looks up the enabled capacity plan for this workshop, with the device's
                        // Style as equipment type and its ClassType, joined to the sub row whose
                        // work date equals the current day.
                        string str1 = @"select wktme1_start,wktme2_start,wktme3_start,wktme4_start,wktme5_start,G.name  
		                                        from  TWkm_capac_plan  E 
                                                left join TWkm_capac_plan_sub F on E.id=F.m_id
                                                left join TBas_wkshift_info G on F.wkshift_code=G.code
                                                where E.wkshop=@wkshop and E.eqp_typecode=@eqp_typecode  and E.ClassType=@classtype
		                                        and CONVERT(varchar(100), F.wkdate, 23)=@wkdate and E.enable='Y'";
                        param.Add("@wkshop", wkshpcode);
                        param.Add("@eqp_typecode", Equlist[i].Style.ToString());
                        param.Add("@classtype", Equlist[i].ClassType.ToString());
                        param.Add("@wkdate", date.ToString("yyyy-MM-dd"));
                        DataTable dt1 = DapperHelper.selectdata(str1, param);
                        AdvancedSchedulingDeviceCont childr = new AdvancedSchedulingDeviceCont();
                        childr.AdvaDevicNumber = Equlist[i].eqp_id.ToString();
                        childr.AdvaDevicName = Equlist[i].name.ToString();
                        childr.AdvaDevicCropMob = Equlist[i].AdvaDevicCropMob.ToString();
                        childr.AdvaDevicRhythm = Equlist[i].AdvaDevicRhythm.ToString();
                        // Only the first matching row is used. With no match, the five start times
                        // stay empty, which the final check reads as no capacity for that device
                        // and day.
                        if (dt1.Rows.Count > 0)
                        {
                            childr.OneStartDate = dt1.Rows[0]["wktme1_start"].ToString();
                            childr.TwoStartDate = dt1.Rows[0]["wktme2_start"].ToString();
                            childr.ThreeStartDate = dt1.Rows[0]["wktme3_start"].ToString();
                            childr.FourStartDate = dt1.Rows[0]["wktme4_start"].ToString();
                            childr.FiveStartDate = dt1.Rows[0]["wktme5_start"].ToString();
                            ss.children.Add(childr);
                            flag = true;
                        }
                        else
                        {
                            childr.OneStartDate = "";
                            childr.TwoStartDate = "";
                            childr.ThreeStartDate = "";
                            childr.FourStartDate = "";
                            childr.FiveStartDate = "";
                            ss.children.Add(childr);
                        }
                    }
                    lt.Add(ss);
                }
                // countval1 counts day entries, not children, because Select maps without
                // filtering. So it is above zero whenever the range produced at least one day.
                int countval1 = lt.Select(p => p.children).ToList().Count;
                if (countval1 > 0)
                {
                    // Each of countval2 to countval6 counts the days on which at least one device
                    // has a non-empty start time in shift slot one to five. Code 300 is set only
                    // when all five are zero, meaning no device has any start time on any day, and
                    // the full grid is still returned.
                    int countval2 = lt.Where(t => t.children.Select(s => s.OneStartDate).Any(x => x != "")).ToList().Count;
                    int countval3 = lt.Where(t => t.children.Select(s => s.TwoStartDate).Any(x => x != "")).ToList().Count;
                    int countval4 = lt.Where(t => t.children.Select(s => s.ThreeStartDate).Any(x => x != "")).ToList().Count;
                    int countval5 = lt.Where(t => t.children.Select(s => s.FourStartDate).Any(x => x != "")).ToList().Count;
                    int countval6 = lt.Where(t => t.children.Select(s => s.FiveStartDate).Any(x => x != "")).ToList().Count;
                    if ((countval2 <= 0 && countval3 <= 0 && countval4 <= 0 && countval5 <= 0 && countval6 <= 0))
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "排程设备未设置产能！";
                        mes.data = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception sets a "300" reply and returns lt, which may already hold the days
                // built before the failure.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
                return lt;
            }
            return lt;
        }
        /// <summary>
        /// 操作高级排程页面刷新后的数据
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="wkshpcode"></param>
        /// <param name="partcode"></param>
        /// <param name="botproccode"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <returns></returns>
        public static DataTable AlreadyScheduling(string wocode, string wkshpcode, string partcode, string botproccode, string startdate, string enddate)
        {
            var param = new DynamicParameters();
            try
            {
                // Uses the same device list OnclickAdvancedSchedulingDevice places in its grid,
                // and returns those devices' TK_Wrk_EqpAps bookings with a fixed status of 'S'.
                List<APSList> Equlist = SchedulingMethod.SchedulingMethodTF(wocode, wkshpcode, partcode);
                string[] eqparrary = Equlist.Select(a => a.eqp_id.ToString()).ToArray();
                string sqlStr = "";
                // Dapper expands the eqparrary array bound to @s1 into an IN list. Start and end
                // are compared as CONVERT style-21 strings (yyyy-mm-dd hh:mi:ss.mmm), so when
                // startdate and enddate are given as yyyy-MM-dd, the appended times keep string
                // order chronological. Only bookings lying wholly inside the days are selected.
                sqlStr = @"select B.wo_code,  B.eqp_code,B.time_start,B.time_end, 'S' status , B.alloc_qty,D.partname as part_name
	                           from TK_Wrk_EqpAps B 
                               left join TK_Wrk_Man C on B.wo_code=C.wo_code
                               left join  TMateriel_Info D on C.materiel_code=D.partcode
                               where  B.eqp_code in @s1 
	                           and convert(varchar(100),B.Time_Start,21)>=@startdate and convert(varchar(100),B.Time_End,21)<=@enddate order by time_end";
                param.Add("@s1", eqparrary);
                param.Add("@startdate", startdate + " 00:00:00");
                param.Add("@enddate", enddate + " 23:59:59");
                DataTable dt = DapperHelper.selectdata(sqlStr, param);
                // An empty result comes back as null rather than as an empty table, so callers
                // must test for null.
                return dt != null && dt.Rows.Count != 0 ? dt : null;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a new Exception carrying only the original message,
                // so the original exception type and stack trace do not reach the caller.
                throw new Exception(ex.Message);
            }
        }

    }
}
