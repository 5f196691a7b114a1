using System.Data;
using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;
using System.Collections.Generic;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Facade for ERP and production orders, step reporting, inspection, report approval, capacity
    /// planning and scheduling. Nothing here transforms data: every member forwards to
    /// ProductionManagementDAL with the same arguments, and quantities and dates stay strings so
    /// that parsing and range checks happen downstream.
    /// </summary>
    public class ProductionManagementBLL
    {
        #region ERP订单管理

        /// <summary>
        /// ERP订单管理
        /// </summary>
        /// <param name="erporderstus"></param>
        /// <param name="erpordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="paydatestartdate"></param>
        /// <param name="paydateenddate"></param>
        /// <param name="creatuser"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage ErpOrderSearch( string erporderstus, string erpordercode, string partcode, string partname, string partspec, int startNum, string paydatestartdate, string paydateenddate,  string paydatestartdate1, string paydateenddate2,string creatuser, int endNum, string prop, string order)
        {
            // The parameter order mixes filters and paging (startNum sits in the middle and endNum
            // near the end), and the two date-range pairs are passed by position. Reordering them
            // here or in the DAL silently mixes up the filters.
            return ProductionManagementDAL.ErpOrderSearch(erporderstus, erpordercode, partcode, partname, partspec, startNum, paydatestartdate, paydateenddate, paydatestartdate1, paydateenddate2, creatuser, endNum, prop, order);

        }
        /// <summary>
        /// ERP订单管理保存标记
        /// </summary>
        /// <param name="erporderid"></param>
        /// <param name="erpordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="wkshopcode"></param>
        /// <param name="warehousecode"></param>
        /// <param name="erpqty"></param>
        /// <param name="markqty"></param>
        /// <param name="ordernum"></param>
        /// <param name="relse_qty"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage MarkSaveErpOrder(string erporderid, string erpordercode, string partcode, string wkshopcode, string warehousecode, string erpqty, string markqty, string ordernum, string relse_qty, string username)
        {
            // erpqty, markqty, ordernum and relse_qty arrive as strings; any comparison between
            // the marked and ordered quantities is done in the data layer.
            return ProductionManagementDAL.MarkSaveErpOrder(erporderid, erpordercode, partcode, wkshopcode,warehousecode, erpqty, markqty, ordernum, relse_qty, username);
        }

        /// <summary>
        /// 订单关闭
        /// </summary>
        /// <param name="erporderid"></param>
        /// <param name="erpordercode"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage ClosedErpOrder(string erporderid, string erpordercode, string username)
        {
            // Closing is keyed by both erporderid and erpordercode, and username is recorded as
            // the operator.
            return ProductionManagementDAL.ClosedErpOrder( erporderid, erpordercode, username);
        }
        #endregion

        #region Mes订单管理

        /// <summary>
        /// Mes订单管理查询
        /// </summary>
        /// <param name="mesorderstus"></param>
        /// <param name="mesordercode"></param>
        /// <param name="sourceorder"></param>
        /// <param name="ordertype"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="startNum"></param>
        /// <param name="creatuser"></param>
        /// <param name="createdate"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderSearch(string mesorderstus, string mesordercode, string sourceorder, string ordertype, string partcode, string partname, string partspec, int startNum, string creatuser, string createdate, int endNum, string prop, string order)
        {
            // The argument order matches MesOrderBitchClosedSearch exactly, so the two searches
            // can be called the same way.
            return ProductionManagementDAL.MesOrderSearch(mesorderstus, mesordercode, sourceorder, ordertype, partcode, partname, partspec, startNum, creatuser, createdate, endNum, prop, order);
        }

        /// <summary>
        /// 新建订单查询下拉工艺路线
        /// </summary>
        /// <returns></returns>
        public static ToMessage PartSelectRoute(string partcode)
        {
            // The routes listed for partcode are the values expected as routecode by
            // RouteSelectWkshop and AddUpdateMesOrder.
            return ProductionManagementDAL.PartSelectRoute(partcode);
        }

        /// <summary>
        /// 工艺路线选车间 
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="routecode"></param>
        /// <returns></returns>
        public static ToMessage RouteSelectWkshop(string partcode, string routecode)
        {
            // Workshops depend on both the part and the chosen route, so the caller picks the
            // route first.
            return ProductionManagementDAL.RouteSelectWkshop(partcode, routecode);
        }

        /// <summary>
        /// 流转卡追溯下拉工艺路线
        /// </summary>
        /// <param name="routecode"></param>
        /// <returns></returns>
        public static ToMessage SelectRouteStep(string routecode)
        {
            return ProductionManagementDAL.SelectRouteStep(routecode);
        }

        /// <summary>
        /// 新建制令单保存
        /// </summary>
        /// <param name="mesorderstus"></param>
        /// <param name="mesordercode"></param>
        /// <param name="sourceorder"></param>
        /// <param name="ordertype"></param>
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
        public static ToMessage AddUpdateMesOrder( string mesorderstus, string mesordercode, string sourceorder, string ordertype, string partcode, string mesqty, string routecode, string wkshopcode, string planstartdate, string planenddate, string orderlev, string username, string opertype)
        {
            // Create and update share this entry, chosen by opertype; planstartdate and
            // planenddate are strings, so their format and ordering are checked downstream.
            return ProductionManagementDAL.AddUpdateMesOrder( mesorderstus,mesordercode, sourceorder, ordertype, partcode, mesqty, routecode, wkshopcode, planstartdate, planenddate, orderlev, username, opertype);
        }

        /// <summary>
        /// 删除制令单
        /// </summary>
        /// <param name="m_po"></param>
        /// <returns></returns>
        public static ToMessage DeleteMesOrder(string souceid, string wocode, string m_po, string orderqty)
        {
            // The order quantity is passed along with the ids, which lets the data layer adjust
            // quantities tied to the source order when the work order is removed.
            return ProductionManagementDAL.DeleteMesOrder(souceid, wocode, m_po, orderqty);
        }

        /// <summary>
        /// 制令单生产关闭
        /// </summary>
        /// <param name="username"></param>
        /// <param name="m_po"></param>
        /// <returns></returns>
        public static ToMessage ClosedMesOrder(string username, string wocode, string m_po)
        {
            // This closes one order; the batch forms are MesOrderBitchClosedSeave and
            // MesOrderBitchAntiClosedSeave.
            return ProductionManagementDAL.ClosedMesOrder(username,wocode, m_po);
        }
        #endregion

        #region 订单工作中心进度

        /// <summary>
        /// 查询流转卡工序
        /// </summary>
        /// <param name="wo_code"></param>
        /// <returns></returns>
        public static ToMessage SearchWorkStep(string wo_code)
        {
            return ProductionManagementDAL.SearchWorkStep(wo_code);
        }

        /// <summary>
        /// 订单工创中心进度查询
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepSearch(string orderstepqrcode, int startNum, int endNum, string prop, string order)
        {
            // The progress, finish-code and defect reports take the same orderstepqrcode, page
            // window and sort arguments, so callers can switch between them by changing only the
            // method.
            return ProductionManagementDAL.MesOrderStepSearch(orderstepqrcode, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 订单工创中心完工码查询
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderWxStepSearch(string orderstepqrcode, int startNum, int endNum, string prop, string order)
        {
            return ProductionManagementDAL.MesOrderWxStepSearch(orderstepqrcode, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 不良报表查询
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderNgStepSearch(string orderstepqrcode, int startNum, int endNum, string prop, string order)
        {
            return ProductionManagementDAL.MesOrderNgStepSearch(orderstepqrcode, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 不良报表子页面查询
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderNgSubStepSearch(string orderstepqrcode)
        {
            return ProductionManagementDAL.MesOrderNgSubStepSearch(orderstepqrcode);
        }


        /// <summary>
        /// 订单工创中心进度开工按钮
        /// </summary>
        /// <param name="OperType"></param>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepStart(string OperType, string SelectType,string orderstepqrcode)
        {
            // OperType and SelectType are forwarded unread; together they choose which start-step
            // behaviour the data layer runs.
            return ProductionManagementDAL.MesOrderStepStart(OperType, SelectType, orderstepqrcode);
        }

        /// <summary>
        /// 订单工创中心进度开工备选设备查询
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepStartSelectEqp(string orderstepqrcode)
        {
            return ProductionManagementDAL.MesOrderStepStartSelectEqp(orderstepqrcode);
        }

        /// <summary>
        /// 订单工创中心进度开工界面报工人班组下拉查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderStepReportSelectUserGroup()
        {
            return ProductionManagementDAL.MesOrderStepReportSelectUserGroup();
        }
        

        /// <summary>
        /// 订单工创中心进度开工界面报工人下拉查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderGroupSelectUser(string usergroupcode)
        {
            // usergroupcode is expected to come from MesOrderStepReportSelectUserGroup, so the
            // group list has to load first.
            return ProductionManagementDAL.MesOrderGroupSelectUser(usergroupcode);
        }
        /// <summary>
        /// 订单工创中心进度开工界面设备工艺参数查询
        /// </summary>
        /// <param name="usercode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderSelectUser(string usercode)
        {
            // The summary speaks of equipment process parameters, yet the only argument is
            // usercode.
            return ProductionManagementDAL.MesOrderSelectUser(usercode);
        }

        /// <summary>
        /// 订单工创中心进度完工码查询
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepSelectWX(string orderstepqrcode)
        {
            return ProductionManagementDAL.MesOrderStepSelectWX(orderstepqrcode);
        }

        /// <summary>
        /// 订单工创中心进度不良原因查询
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepSelectCause(string orderstepqrcode)
        {
            return ProductionManagementDAL.MesOrderStepSelectCause(orderstepqrcode);
        }


        /// <summary>
        /// 工创中心开工保存
        /// </summary>
        /// <param name="mesordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="stepseq"></param>
        /// <param name="stepcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="taskqty"></param>
        /// <param name="startqty"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage SavaMesOrderStepStart(string mesordercode, string partcode, string stepseq, string stepcode, string eqpcode, string taskqty, string startqty, string username)
        {
            // Starting a step passes both taskqty and startqty as strings; whether startqty may
            // exceed taskqty is decided downstream.
            return ProductionManagementDAL.SavaMesOrderStepStart(mesordercode, partcode, stepseq, stepcode, eqpcode, taskqty, startqty, username);
        }

        /// <summary>
        /// 工创中心报工保存
        /// </summary>
        /// <param name="mesordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="stepseq"></param>
        /// <param name="stepcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="usergroupcode"></param>
        /// <param name="reportuser"></param>
        /// <param name="taskqty"></param>
        /// <param name="startqty"></param>
        /// <param name="reportqty"></param>
        /// <param name="ngqty"></param>
        /// <param name="badcode"></param>
        /// <param name="remarks"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage SavaMesOrderStepReport(string mesordercode, string partcode, string stepseq, string stepcode, string eqpcode, string usergroupcode, string reportuser, string taskqty, string startqty, 
            string reportqty, string ngqty, string badcode, string remarks, string username)
        {
            // Reporting carries good (reportqty) and defective (ngqty) counts together with
            // badcode for the defect reason. For example, a report of 8 good and 2 defective sends
            // "8" and "2" with the matching cause code.
            return ProductionManagementDAL.SavaMesOrderStepReport(mesordercode, partcode, stepseq, stepcode, eqpcode, usergroupcode, reportuser, taskqty, startqty, reportqty, ngqty, badcode, remarks, username);
        }

        /// <summary>
        /// 工创中心完工出站保存
        /// </summary>
        /// <param name="mesordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="stepseq"></param>
        /// <param name="stepcode"></param>
        /// <param name="wxcode"></param>
        /// <param name="outuser"></param>
        /// <param name="taskqty"></param>
        /// <param name="fqty"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage SavaMesOrderStepOut(string mesordercode, string partcode, string stepseq, string stepcode, string wxcode, string outuser, string taskqty, string fqty,
            string username)
        {
            // Check-out after finishing records the finish code (wxcode) and the quantity sent
            // (fqty) against taskqty.
            return ProductionManagementDAL.SavaMesOrderStepOut(mesordercode, partcode, stepseq, stepcode, wxcode, outuser, taskqty, fqty, username);
        }

        /// <summary>
        /// 工创中心完工入库保存
        /// </summary>
        /// <param name="mesordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="stepseq"></param>
        /// <param name="stepcode"></param>
        /// <param name="wxcode"></param>
        /// <param name="inuser"></param>
        /// <param name="taskqty"></param>
        /// <param name="sqty"></param>
        /// <param name="ngqty"></param>
        /// <param name="badcode"></param>
        /// <param name="remarks"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage SavaMesOrderStepIn(string mesordercode, string partcode, string stepseq, string stepcode, string wxcode, string inuser, string taskqty, string sqty,
            string ngqty, string badcode, string remarks, string username)
        {
            // Check-in records the received quantity sqty and any defects (ngqty, badcode) found
            // on return.
            return ProductionManagementDAL.SavaMesOrderStepIn(mesordercode, partcode, stepseq, stepcode, wxcode, inuser, taskqty, sqty, ngqty, badcode, remarks, username);
        }

        /// <summary>
        /// 报工不良过账保存
        /// </summary>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage EditOrderNgStepSeave(ReportDefectHandle json, string username)
        {
            // This is the only member that takes a single ReportDefectHandle object instead of
            // separate fields; it is passed straight through.
            return ProductionManagementDAL.EditOrderNgStepSeave(json, username);
        }
        #endregion

        #region 订单工序检验

        /// <summary>
        /// 订单工序检验查询
        /// </summary>
        /// <param name="orderstepqrcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepCheckSearch(string orderstepqrcode)
        {
            return ProductionManagementDAL.MesOrderStepCheckSearch(orderstepqrcode);
        }

        /// <summary>
        /// 订单工序检验新增下拉查询key
        /// </summary>
        /// <returns></returns>
        public static ToMessage MesOrderStepCheckSelect()
        {
            return ProductionManagementDAL.MesOrderStepCheckSelect();
        }

        /// <summary>
        /// 订单工序检验新增检验项List加载
        /// </summary>
        /// <param name="checkstandcode"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepCheckItemList(string checkstandcode)
        {
            // checkstandcode selects the inspection standard whose items are loaded; it is
            // expected to come from MesOrderStepCheckSelect.
            return ProductionManagementDAL.MesOrderStepCheckItemList(checkstandcode);
        }

        /// <summary>
        /// 订单工序检验新增保存
        /// </summary>
        /// <param name="mesordercode"></param>
        /// <param name="partcode"></param>
        /// <param name="stepcode"></param>
        /// <param name="checkstanedcode"></param>
        /// <param name="checkusercode"></param>
        /// <param name="checktypecode"></param>
        /// <param name="checkresult"></param>
        /// <param name="checkdescr"></param>
        /// <param name="checkqty"></param>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveMesOrderStepCheckItem(string mesordercode, string partcode, string stepcode, string checkstanedcode, string checkusercode, string checktypecode, string checkresult, string checkdescr, string checkqty, string username, List<StepCheck> json)
        {
            // Header fields and the list of StepCheck items go down in one call, so the header and
            // its items are saved together in the data layer.
            return ProductionManagementDAL.SaveMesOrderStepCheckItem(mesordercode, partcode, stepcode, checkstanedcode, checkusercode, checktypecode, checkresult, checkdescr, checkqty, username, json);
        }

        #endregion

        #region 报工确认

        /// <summary>
        /// 订单工单统计查询
        /// </summary>
        /// <param name="verify"></param>
        /// <param name="wo_code"></param>
        /// <param name="partnumber"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="reportuser"></param>
        /// <param name="reportdateopendate"></param>
        /// <param name="reportdateclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepVerifySearch(string verify, string wo_code, string partnumber, string partname, string partspec, string reportuser, string reportdateopendate, string reportdateclosedate,int startNum, int endNum, string prop, string order)
        {
            // verify is the approval-state filter, and the report-date range is given as two
            // strings.
            return ProductionManagementDAL.MesOrderStepVerifySearch(verify, wo_code, partnumber, partname, partspec, reportuser, reportdateopendate, reportdateclosedate, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 报工修改保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepUpdateSeave(string username, List<UpdateProductReport> json)
        {
            // Edit, approve, reject and delete all take the same List<UpdateProductReport>, so one
            // selection on the page can be sent to any of them; an empty list is passed down
            // unchanged.
            return ProductionManagementDAL.MesOrderStepUpdateSeave(username, json);
        }

        /// <summary>
        /// 订单统计审核通过保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepVerifySeave(string username, List<UpdateProductReport> json)
        {
            return ProductionManagementDAL.MesOrderStepVerifySeave(username, json);
        }

        /// <summary>
        /// 订单统计审核拒绝保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepNoVerifySeave(string username, List<UpdateProductReport> json)
        {
            return ProductionManagementDAL.MesOrderStepNoVerifySeave(username, json);
        }

        /// <summary>
        /// 订单统计删除
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage MesOrderStepDeleteSeave(string username, List<UpdateProductReport> json)
        {
            return ProductionManagementDAL.MesOrderStepDeleteSeave(username, json);
        }

        /// <summary>
        /// 工单批量关闭查询
        /// </summary>
        /// <param name="mesorderstus"></param>
        /// <param name="mesordercode"></param>
        /// <param name="sourceorder"></param>
        /// <param name="ordertype"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="startNum"></param>
        /// <param name="creatuser"></param>
        /// <param name="createdate"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MesOrderBitchClosedSearch(string mesorderstus, string mesordercode, string sourceorder, string ordertype, string partcode, string partname, string partspec, int startNum, string creatuser, string createdate, int endNum, string prop, string order)
        {
            // Its signature matches MesOrderSearch, so both can share the same filter form.
            return ProductionManagementDAL.MesOrderBitchClosedSearch(mesorderstus, mesordercode, sourceorder, ordertype, partcode, partname, partspec, startNum, creatuser, createdate, endNum, prop, order);
        }

        /// <summary>
        /// 工单批量关闭保存
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static ToMessage MesOrderBitchClosedSeave(string username, DataTable dt)
        {
            // The rows to close arrive as a DataTable; its columns have to match what the data
            // layer reads, because this layer never looks at them.
            return ProductionManagementDAL.MesOrderBitchClosedSeave(username, dt);
        }
        /// <summary>
        /// 工单批量反关闭保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static ToMessage MesOrderBitchAntiClosedSeave(string username, DataTable dt)
        {
            // This reverses MesOrderBitchClosedSeave and takes the same DataTable shape.
            return ProductionManagementDAL.MesOrderBitchAntiClosedSeave( username, dt);
        }
        #endregion

        #region 产能计划
        /// <summary>
        /// 产能计划查询
        /// </summary>
        /// <param name="workshop"></param>
        /// <param name="devicetype"></param>
        /// <param name="stustype"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage CapacityPlanningSearch(string workshop, string devicetype, string stustype, int startNum, int endNum, string prop, string order)
        {
            return ProductionManagementDAL.CapacityPlanningSearch(workshop, devicetype, stustype, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 保存新弹窗
        /// </summary>
        /// <param name="type"></param>
        /// <param name="captplanid"></param>
        /// <param name="wkshopcode"></param>
        /// <param name="capunitcode"></param>
        /// <param name="capsetupcode"></param>
        /// <param name="captplantype"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage CapacityPlanSubmit( string type, string captplanid, string wkshopcode, string capunitcode, string capsetupcode, string captplantype, string username)
        {
            // type chooses which submit action the data layer runs for the plan with the given
            // captplanid.
            return ProductionManagementDAL.CapacityPlanSubmit( type, captplanid, wkshopcode, capunitcode, capsetupcode, captplantype, username);
        }

        /// <summary>
        /// 各班次产能计划弹窗
        /// </summary>
        /// <param name="captplanid"></param>
        /// <returns></returns>
        public static ToMessage CapacityPlanningCalendar(string captplanid)
        {
            return ProductionManagementDAL.CapacityPlanningCalendar(captplanid);
        }

        /// <summary>
        /// 产能计划点击班次查询
        /// </summary>
        /// <param name="captplanid"></param>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static ToMessage CapacityPlanningOnclickSelect(string captplanid, string datetime)
        {
            // datetime picks the shift date inside the plan, as a string.
            return ProductionManagementDAL.CapacityPlanningOnclickSelect(captplanid,datetime);
        }

        /// <summary>
        /// 产能计划点击班次修改保存
        /// </summary>
        /// <param name="captplanid"></param>
        /// <param name="wkshopcode"></param>
        /// <param name="capunitcode"></param>
        /// <param name="capsetupcode"></param>
        /// <param name="captplantype"></param>
        /// <param name="type"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage CapacityPlanningGivePlanSubmit(string captplanid, string wkshopcode, string capunitcode, string capsetupcode, string captplantype, List<CapaPlan> objs, string type, string username)
        {
            // The per-shift rows travel as List<CapaPlan>, and type chooses the save behaviour, as
            // in CapacityPlanSubmit.
            return ProductionManagementDAL.CapacityPlanningGivePlanSubmit(captplanid, wkshopcode, capunitcode, capsetupcode, captplantype, objs, type, username);
        }
        #endregion

        #region 自动排产
        /// <summary>
        /// 高级排产工单查询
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
            return ProductionManagementDAL.AdvancedSchedulingSearch(workshop, wocode, partcode, partname, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 高级排产查询对应设备
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="wkshpcode"></param>
        /// <param name="partcode"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="mes"></param>
        /// <returns></returns>
        public static List<AdvancedSchedulingDevice> OnclickAdvancedSchedulingDevice(string wocode, string wkshpcode, string partcode, string startdate, string enddate,ref ToMessage mes)
        {
            // Unlike the other members, this returns the device list directly and reports status
            // through the ref ToMessage, so callers have to check mes as well as the returned
            // list.
            return ProductionManagementDAL.OnclickAdvancedSchedulingDevice(wocode,wkshpcode,partcode,startdate,enddate,ref mes);
        }

        /// <summary>
        /// 已排产查询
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
            // Returns a raw DataTable, with botproccode narrowing the results to one process.
            return ProductionManagementDAL.AlreadyScheduling(wocode, wkshpcode, partcode, botproccode, startdate, enddate);
        }

        /// <summary>
        /// 已排产提交
        /// </summary>
        /// <param name="username"></param>
        /// <param name="wocode"></param>
        /// <param name="botprocecode"></param>
        /// <param name="objs"></param>
        /// <returns></returns>
        public static ToMessage SubmitAlreadyScheduling(string username, string wocode, string botprocecode, List<AlreadyScheduling> objs)
        {
            // Submits the schedule rows for one work order and process in a single call.
            return ProductionManagementDAL.SubmitAlreadyScheduling(username, wocode, botprocecode,objs);
        }
        #endregion

    }
}
