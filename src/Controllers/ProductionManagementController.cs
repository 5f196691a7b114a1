/*
 * Exposes the production-management HTTP endpoints under api/ProductionManagement. They cover ERP
 * order search, split and close; MES order lookup, add/update, delete and close; step start,
 * reporting, outsourcing out and in, inspection and verification; batch close and reopen; capacity
 * planning; and scheduling. Each action collects its inputs from the query string, a JSON body
 * (JObject, typed list or DataTable) or raw request values, and write actions usually take the
 * acting user from the "admin" cookie. The action then calls the matching static
 * ProductionManagementBLL method, stores the ToMessage result in the shared mes field and returns
 * it through TJson.toJson. Paged searches turn page and rows into an inclusive 1-based row window
 * before delegating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Dapper;
using VueWebApi.Tools;
using System.Data.SqlClient;
using VueWebApi.DLL.BLL;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using VueWebApi.Models;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// 功能描述    ：生产管理
    /// 创建日期    ：2018-07-02
    /// </summary>
    [RoutePrefix("api/ProductionManagement")]
    [ControllerGroup("生产管理", "在线接口")]
    public class ProductionManagementController : ApiController
    {
        /// <summary>
        /// 初始化
        /// </summary>
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();

        #region ==============================ERP生产订单

        /// <summary>
        /// 功能描述    ：查询ERP生产订单
        /// 创建日期    ：2018-06-11
        /// </summary>
        /// <param name="erporderstus">订单状态</param>
        /// <param name="erpordercode">订单号</param>
        /// <param name="partcode">物料代码</param>
        /// <param name="partname">物料名称</param>
        /// <param name="partspec">物料规格</param>
        /// <param name="paystartdate">预计回款日期-开始</param>
        /// <param name="payenddate">预计回款日期预计回款日期</param>
        /// <param name="creatuser">创建人</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        /// <returns></returns>
        [Route("ErpOrderSearch")]
        [HttpGet]
        public HttpResponseMessage ErpOrderSearch(string erporderstus = null, string erpordercode = null, string partcode = null, string partname = null, string partspec = null,
            string paystartdate = null, string payenddate = null, string creatuser = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            #region 拆分字符串
            // Range filters arrive as one "start~end" string. These four bounds default to empty
            // strings, so when no range is sent the BLL still gets non-null values for both ends
            // of both ranges.
            string paystartdate1 = "";
            string paystartdate2 = "";
            string payenddate1 = "";
            string payenddate2 = "";
            // The split below runs only for a non-empty value, and that value must contain a '~'.
            // Without one, Split returns a single element, and reading index 1 throws
            // IndexOutOfRangeException before the BLL is reached.
            if (paystartdate != "" && paystartdate != null)
            {
                // Split runs once per index. For example, "2018-06-01~2018-06-30" gives
                // paystartdate1 "2018-06-01" and paystartdate2 "2018-06-30". Any segments after a
                // second '~' are ignored.
                paystartdate1 = paystartdate.Split('~')[0].ToString();
                paystartdate2 = paystartdate.Split('~')[1].ToString();
            }
            // The expected-payment end-date range follows the same "start~end" rule and the same
            // need for a '~' as the start-date range above.
            if (payenddate != "" && payenddate != null)
            {
                payenddate1 = payenddate.Split('~')[0].ToString();
                payenddate2 = payenddate.Split('~')[1].ToString();
            }
            #endregion

            // Converts the 1-based page number into an inclusive row window for the BLL. For
            // example, page 3 with rows 20 gives pages 41 and pagess 60. With the defaults page 0
            // and rows 0, both values are computed as 1 and 0.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;

            // Arguments are positional, and the order is not the parameter order of the action:
            // pages sits between partspec and the date bounds, and pagess comes after creatuser.
            // Any change must keep matching the BLL signature.
            mes = ProductionManagementBLL.ErpOrderSearch(erporderstus, erpordercode, partcode, partname, partspec, pages, paystartdate1, paystartdate2, payenddate1, payenddate2, creatuser, pagess, prop, order);

            // Wraps the ToMessage produced by the BLL into the HttpResponseMessage. Most actions
            // in this controller end this way.
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：Erp订单切分
        /// 创建日期    ：2018-06-11
        /// </summary>
        /// <param name="obj">Housemodel</param>
        /// <returns></returns>
        [Route("MarkSaveErpOrder")]
        [HttpPost]
        public HttpResponseMessage MarkSaveErpOrder([FromBody]JObject obj)
        {
            // The JObject indexer returns null for an absent property, so .ToString() throws on
            // any missing key. Every field read here is therefore required in the body. Quantities
            // stay strings, and any conversion happens in the BLL.
            string erporderid = obj["erporderid"].ToString();
            string erpordercode = obj["erpordercode"].ToString();
            string partcode = obj["partcode"].ToString();
            string wkshopcode = obj["wkshopcode"].ToString();
            string warehousecode = obj["warehousecode"].ToString();
            string erpqty = obj["erpqty"].ToString();
            string markqty = obj["markqty"].ToString();
            string ordernum = obj["ordernum"].ToString();
            string relse_qty = obj["relse_qty"].ToString();
            // The creating user comes from the "admin" request cookie, not from the body. If that
            // cookie is absent, the indexer yields null, and reading Value throws before any data
            // is saved.
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.MarkSaveErpOrder(erporderid, erpordercode, partcode, wkshopcode, warehousecode, erpqty, markqty, ordernum, relse_qty, createuser);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：ERP行关闭
        /// 创建日期    ：2018-06-11
        /// </summary>
        /// <param name="erporder">erp生产订单号</param>
        /// <returns></returns>
        [Route("ClosedErpOrder")]
        [HttpPost]
        public HttpResponseMessage ClosedErpOrder(string erporderid ,string erpordercode )
        {
            // erporderid and erpordercode are simple types, so Web API binds them from the query
            // string even though this is a POST. The user comes from the "admin" cookie.
            string CreateUser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.ClosedErpOrder(erporderid, erpordercode, CreateUser);
            return TJson.toJson(mes);
        }

        #endregion

        #region ==============================MES生产订单

        /// <summary>
        /// 功能描述    ：MES生产订单
        /// 创建日期    ：2018-07-02
        /// </summary>
        /// <param name="mesorderstus">订单状态</param>
        /// <param name="mesordercode">关联编号</param>
        /// <param name="sourceorder">来源单号</param>
        /// <param name="ordertype">订单类型</param>
        /// <param name="partcode">物料代码</param>
        /// <param name="partname">物料名称</param>
        /// <param name="partspec">物料规格</param>
        /// <param name="creatuser">创建人</param>
        /// <param name="creatdate">创建时间</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        /// <returns></returns>
        [Route("MesOrderSearch")]
        [HttpGet]
        public HttpResponseMessage MesOrderSearch(string mesorderstus = null, string mesordercode = null, string sourceorder = null,string ordertype=null, string partcode = null, string partname = null, string partspec = null, string creatuser = null,string createdate = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Uses the same page-to-row-window conversion as the ERP search. For example, page 2
            // with rows 10 gives rows 11 to 20.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;
            // Unlike the ERP search, createdate is passed through as a single value and is not
            // split into a range. pages and pagess are again placed between other filters to match
            // the BLL signature.
            mes = ProductionManagementBLL.MesOrderSearch(mesorderstus, mesordercode, sourceorder, ordertype, partcode, partname, partspec, pages, creatuser, createdate, pagess, prop, order);
            return TJson.toJson(mes);
        }

        #region ==============新增修改订单

        /// <summary>
        /// 功能描述    ：选择物料下拉框
        /// 创建日期    ：2018-07-02
        /// </summary>
        /// <param name="partcode">物料编码</param>
        /// <returns></returns>
        [Route("PartSelectRoute")]
        [HttpGet]
        public HttpResponseMessage PartSelectRoute(string partcode)
        {
            // Looks up routes for the given part code. The result is serialized directly, without
            // any filtering in the controller.
            mes = ProductionManagementBLL.PartSelectRoute(partcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：选择工艺路线选择车间
        /// 创建日期    ：2018-07-02
        /// </summary>
        /// <param name="routecode">工艺路线</param>
        /// <returns></returns>
        [Route("RouteSelectWkshop")]
        [HttpGet]
        public HttpResponseMessage RouteSelectWkshop(string partcode,string routecode)
        {
            // The workshop lookup receives both the part code and the route code, so both values
            // are forwarded to the BLL together.
            mes = ProductionManagementBLL.RouteSelectWkshop(partcode,routecode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：选择工序
        /// 创建日期    ：2018-07-02
        /// </summary>
        /// <param name="routecode">工艺路线</param>
        /// <returns></returns>
        [Route("SelectRouteStep")]
        [HttpGet]
        public HttpResponseMessage SelectRouteStep(string routecode)
        {
            // Returns the steps for a single route code. No part code is involved in this lookup.
            mes = ProductionManagementBLL.SelectRouteStep(routecode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：新增/修改订单
        /// 创建日期    ：2018-07-02
        /// </summary>
        /// <param name="obj">Housemodel</param>
        /// <returns></returns>
        [Route("AddUpdateMesOrder")]
        [HttpPost]
        public HttpResponseMessage AddUpdateMesOrder([FromBody]JObject obj)
        {
            // Every key below is required, because a missing one makes ToString throw on null. The
            // JObject indexer is case-sensitive, so the client must send "OperType" with that
            // exact capitalization even though the other keys are lower case.
            string mesorderstus = obj["mesorderstus"].ToString();
            string sourceorder = obj["sourceorder"].ToString();
            string ordertype = obj["ordertype"].ToString();
            string mesordercode = obj["mesordercode"].ToString();
            string partcode = obj["partcode"].ToString();
            string mesqty = obj["mesqty"].ToString();
            string routecode = obj["routecode"].ToString();
            string wkshopcode = obj["wkshopcode"].ToString();
            string planstartdate = obj["planstartdate"].ToString();
            string planenddate = obj["planenddate"].ToString();
            string orderlev = obj["orderlev"].ToString();
            string operType=obj["OperType"].ToString();
            // The acting user comes from the "admin" cookie. Add versus update is not decided
            // here; operType is forwarded and the BLL acts on it.
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // createuser precedes operType at the end of the argument list. Both are positional
            // strings, so swapping them would compile but pass the wrong values.
            mes = ProductionManagementBLL.AddUpdateMesOrder(mesorderstus, sourceorder, ordertype, mesordercode, partcode, mesqty, routecode, wkshopcode, planstartdate, planenddate, orderlev, createuser, operType);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：删除
        /// 创建日期    ：2018-07-02
        /// </summary>
        /// <param name="souceid">唯一标识</param>
        /// <param name="wocode">生产订单号</param>
        /// <param name="m_po">关联编号</param>
        /// <param name="orderqty">订单总数</param>
        /// <returns></returns>
        [Route("DeleteMesOrder")]
        [HttpPost]
        public HttpResponseMessage DeleteMesOrder(string souceid, string wocode,string m_po, string orderqty)
        {
            // All four values bind from the query string. This action reads no cookie, so no
            // acting user is forwarded to the BLL.
            mes = ProductionManagementBLL.DeleteMesOrder(souceid,wocode, m_po, orderqty);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：关闭
        /// 创建日期    ：2018-07-02
        /// </summary>
        /// <param name="wocode">生产订单号</param>
        /// <returns></returns>
        [Route("ClosedMesOrder")]
        [HttpPost]
        public HttpResponseMessage ClosedMesOrder(string wocode,string m_po)
        {
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The user argument comes first here, ahead of wocode and m_po, which differs from the
            // argument order of the ERP close action.
            mes = ProductionManagementBLL.ClosedMesOrder(createuser, wocode, m_po);
            return TJson.toJson(mes);
        }

        #endregion ==============新增修改订单

        #endregion ==============MES生产订单

        #region ==============MES生产订单(报工/班组报工)
        /// <summary>
        /// 查询订单工序
        /// </summary>
        /// <returns></returns>
        [Route("SearchWorkStep")]
        [HttpGet]
        public HttpResponseMessage SearchWorkStep(string wo_code)
        {
            // Returns the steps of one production order, identified by wo_code.
            mes = ProductionManagementBLL.SearchWorkStep(wo_code);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询MES工单
        /// 创建日期    ：2018.1.23
        /// <param name="orderstepqrcode">订单号</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        /// <returns></returns>
        [Route("MesOrderStepSearch")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepSearch(string orderstepqrcode = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same paging conversion as the other searches. For example, page 1 with rows 15 gives
            // rows 1 to 15.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;
            mes = ProductionManagementBLL.MesOrderStepSearch(orderstepqrcode, pages, pagess, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询MES工单
        /// 创建日期    ：2018.2.3
        /// <param name="orderstepqrcode">订单号</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        /// <returns></returns>
        [Route("MesOrderWxStepSearch")]
        [HttpGet]
        public HttpResponseMessage MesOrderWxStepSearch(string orderstepqrcode = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // This action shares its signature and paging with MesOrderStepSearch. Only the BLL
            // method it calls differs.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;
            mes = ProductionManagementBLL.MesOrderWxStepSearch(orderstepqrcode, pages, pagess, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询MES工单
        /// 创建日期    ：2018.2.3
        /// <param name="orderstepqrcode">订单号</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        /// <returns></returns>
        [Route("MesOrderNgStepSearch")]
        [HttpGet]
        public HttpResponseMessage MesOrderNgStepSearch(string orderstepqrcode = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // The same paging pattern again, this time sent to the NG step search.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;
            mes = ProductionManagementBLL.MesOrderNgStepSearch(orderstepqrcode, pages, pagess, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询MES工单
        /// 创建日期    ：2018.2.3
        /// <param name="orderstepqrcode">订单号</param>
        /// <returns></returns>
        [Route("MesOrderNgSubStepSearch")]
        [HttpGet]
        public HttpResponseMessage MesOrderNgSubStepSearch(string orderstepqrcode)
        {
            // Has no paging. Only the scanned step code is forwarded.
            mes = ProductionManagementBLL.MesOrderNgSubStepSearch(orderstepqrcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：开始/完成
        /// 创建日期    ：2018.1.25
        /// <param name="OperType">操作类型</param>
        /// <param name="orderstepqrcode">订单号</param>
        /// <param name="SelectType">选择类型:0设备,1人员,2工装</param>
        /// <returns></returns>
        [Route("MesOrderStepStart")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepStart(string OperType, string orderstepqrcode, string SelectType = null)
        {
            // The BLL takes SelectType before orderstepqrcode, which is the reverse of the
            // action's parameter order. SelectType may be null when the caller omits it.
            mes = ProductionManagementBLL.MesOrderStepStart(OperType, SelectType, orderstepqrcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询开始
        /// 创建日期    ：2018.2.3
        /// <param name="orderstepqrcode">订单号</param>
        /// <returns></returns>
        [Route("MesOrderStepStartSelectEqp")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepStartSelectEqp(string orderstepqrcode)
        {
            // Looks up the equipment choices for one step code.
            mes = ProductionManagementBLL.MesOrderStepStartSelectEqp(orderstepqrcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询生产组
        /// 创建日期    ：2018.1.30
        /// <returns></returns>
        [Route("MesOrderStepReportSelectUserGroup")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepReportSelectUserGroup()
        {
            // Has no parameters, so the full list of production groups comes from the BLL.
            mes = ProductionManagementBLL.MesOrderStepReportSelectUserGroup();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询用户
        /// 创建日期    ：2018.1.30
        /// <param name="usergroupcode">组编码</param>
        /// <returns></returns>
        [Route("MesOrderGroupSelectUser")]
        [HttpGet]
        public HttpResponseMessage MesOrderGroupSelectUser(string usergroupcode)
        {
            // Filters users by the group code chosen from the group lookup above.
            mes = ProductionManagementBLL.MesOrderGroupSelectUser(usergroupcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 功能描述    ：查询所有用户
        /// 创建日期    ：2018.07.21
        /// <returns></returns>
        [Route("MesOrderSelectUser")]
        [HttpGet]
        public HttpResponseMessage MesOrderSelectUser(string usercode = null)
        {
            // usercode is optional. When it is absent, null is forwarded and the BLL decides what
            // to return.
            mes = ProductionManagementBLL.MesOrderSelectUser(usercode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 功能描述    ：查询委外
        /// 创建日期    ：2018.1.31
        /// <param name="orderstepqrcode">订单号</param>
        /// <returns></returns>
        [Route("MesOrderStepSelectWX")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepSelectWX(string orderstepqrcode)
        {
            // Returns the outsourcing data for one step code.
            mes = ProductionManagementBLL.MesOrderStepSelectWX(orderstepqrcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询原因
        /// 创建日期    ：2018.2.2
        /// <param name="orderstepqrcode">订单号</param>
        /// <returns></returns>
        [Route("MesOrderStepSelectCause")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepSelectCause(string orderstepqrcode)
        {
            // Returns the cause data for one step code.
            mes = ProductionManagementBLL.MesOrderStepSelectCause(orderstepqrcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：开工完工保存
        /// 创建日期    ：2018.1.25
        /// </summary>
        /// <param name="obj">Housemodel</param>
        /// <returns></returns>
        [Route("SavaMesOrderStepStart")]
        [HttpPost]
        public HttpResponseMessage SavaMesOrderStepStart([FromBody]JObject obj)
        {
            // Each key is required, for the same null-ToString reason as the other JObject
            // actions. Codes and quantities are forwarded as strings in the order the BLL expects.
            string mesordercode = obj["mesordercode"].ToString();
            string partcode = obj["partcode"].ToString();
            string stepseq = obj["stepseq"].ToString();
            string stepcode = obj["stepcode"].ToString();
            string eqpcode = obj["eqpcode"].ToString();
            string taskqty = obj["taskqty"].ToString();
            string startqty = obj["startqty"].ToString();
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The user from the "admin" cookie is passed last, after the two quantities.
            mes = ProductionManagementBLL.SavaMesOrderStepStart(mesordercode, partcode, stepseq, stepcode, eqpcode, taskqty, startqty, createuser);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：报工
        /// 创建日期    ：2018.1.30
        /// </summary>
        /// <param name="obj">Housemodel</param>
        /// <returns></returns>
        [Route("SavaMesOrderStepReport")]
        [HttpPost]
        public HttpResponseMessage SavaMesOrderStepReport([FromBody]JObject obj)
        {
            // The report body includes the reporting user and group, quantities, a bad code and
            // remarks. Every key must be present, even if its value is empty, or reading it
            // throws.
            string mesordercode = obj["mesordercode"].ToString();
            string partcode = obj["partcode"].ToString();
            string stepseq = obj["stepseq"].ToString();
            string stepcode = obj["stepcode"].ToString();
            string eqpcode = obj["eqpcode"].ToString();
            string usergroupcode = obj["usergroupcode"].ToString();
            string reportuser = obj["reportuser"].ToString();
            string taskqty = obj["taskqty"].ToString();
            string startqty = obj["startqty"].ToString();
            string reportqty = obj["reportqty"].ToString();
            string ngqty = obj["ngqty"].ToString();
            string badcode = obj["badcode"].ToString();
            string remarks = obj["remarks"].ToString();
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // Fourteen positional string arguments are passed. Keep the quantity sequence taskqty,
            // startqty, reportqty, ngqty in this order when editing, because the compiler cannot
            // catch a swap.
            mes = ProductionManagementBLL.SavaMesOrderStepReport(mesordercode, partcode, stepseq, stepcode, eqpcode, usergroupcode, reportuser, taskqty, startqty, reportqty, ngqty, badcode, remarks, createuser);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：转出委外
        /// 创建日期    ：2018.1.31
        /// </summary>
        /// <param name="obj">Housemodel</param>
        /// <returns></returns>
        [Route("SavaMesOrderStepOut")]
        [HttpPost]
        public HttpResponseMessage SavaMesOrderStepOut([FromBody]JObject obj)
        {
            // Body for transferring a step out to an outsourcer: the order, part and step
            // identity, the outsourcer code wxcode, the handling user, and the quantities taskqty
            // and fqty.
            string mesordercode = obj["mesordercode"].ToString();
            string partcode = obj["partcode"].ToString();
            string stepseq = obj["stepseq"].ToString();
            string stepcode = obj["stepcode"].ToString();
            string wxcode = obj["wxcode"].ToString();
            string outuser = obj["outuser"].ToString();
            string taskqty = obj["taskqty"].ToString();
            string fqty = obj["fqty"].ToString();
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.SavaMesOrderStepOut(mesordercode, partcode, stepseq, stepcode, wxcode, outuser, taskqty, fqty, createuser);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：委外转入
        /// 创建日期    ：2018.1.31
        /// </summary>
        /// <param name="obj">Housemodel</param>
        /// <returns></returns>
        [Route("SavaMesOrderStepIn")]
        [HttpPost]
        public HttpResponseMessage SavaMesOrderStepIn([FromBody]JObject obj)
        {
            string mesordercode = obj["mesordercode"].ToString();
            string partcode = obj["partcode"].ToString();
            string stepseq = obj["stepseq"].ToString();
            string stepcode = obj["stepcode"].ToString();
            string wxcode = obj["wxcode"].ToString();
            string inuser = obj["inuser"].ToString();
            string taskqty = obj["taskqty"].ToString();
            // The body key read here is "sqty", but it is stored in oqty and passed in the BLL's
            // oqty position.
            string oqty = obj["sqty"].ToString();
            string ngqty = obj["ngqty"].ToString();
            string badcode = obj["badcode"].ToString();
            string remarks = obj["remarks"].ToString();
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // Quantities are forwarded in the order taskqty, oqty, ngqty, followed by the bad code
            // and remarks, with the cookie user last.
            mes = ProductionManagementBLL.SavaMesOrderStepIn(mesordercode, partcode, stepseq, stepcode, wxcode, inuser, taskqty, oqty, ngqty, badcode, remarks, createuser);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：编辑不合格品保存
        /// 创建日期    ：2018.2.4
        /// </summary>
        /// <param name="obj">Housemodel</param>
        /// <returns></returns>
        [Route("EditOrderNgStepSeave")]
        [HttpPost]
        public HttpResponseMessage EditOrderNgStepSeave(string username,ReportDefectHandle json)
        {
            // username binds from the query string, and the complex ReportDefectHandle binds from
            // the body. The BLL receives them in reverse order. No cookie is read in this action.
            mes = ProductionManagementBLL.EditOrderNgStepSeave(json, username);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：查询质检/巡检
        /// 创建日期    ：2018.1.26
        /// <param name="orderstepqrcode">订单号</param>
        /// </summary>
        [Route("MesOrderStepCheckSearch")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepCheckSearch(string orderstepqrcode)
        {
            // Returns the inspection data for one step code.
            mes = ProductionManagementBLL.MesOrderStepCheckSearch(orderstepqrcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：标准下拉选择
        /// 创建日期    ：2018.1.27
        /// </summary>
        [Route("MesOrderStepCheckSelect")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepCheckSelect()
        {
            // Has no parameters and returns the list of standards for the dropdown.
            mes = ProductionManagementBLL.MesOrderStepCheckSelect();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：项目检测
        /// 创建日期    ：2018.1.28
        /// <param name="checkstandcode">检验标准</param>
        /// </summary>
        [Route("MesOrderStepCheckItemList")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepCheckItemList(string checkstandcode)
        {
            // Returns the check items for the selected standard code.
            mes = ProductionManagementBLL.MesOrderStepCheckItemList(checkstandcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：保存质检
        /// 创建日期    ：2018.1.28
        /// </summary>
        /// <param name="obj">Housemodel</param>
        /// <returns></returns>
        [Route("SaveMesOrderStepCheckItem")]
        [HttpPost]
        public HttpResponseMessage SaveMesOrderStepCheckItem([FromBody]JObject obj)
        {
            // The note on checkstanedcode applies to this whole block: the header fields are read
            // as strings, and the spelling "checkstanedcode" is the key the client must send.
            string mesordercode = obj["mesordercode"].ToString();
            string partcode = obj["partcode"].ToString();
            string stepcode = obj["stepcode"].ToString();
            string checkstanedcode = obj["checkstanedcode"].ToString();
            string checkusercode = obj["checkusercode"].ToString();
            string checktypecode = obj["checktypecode"].ToString();
            string checkresult = obj["checkresult"].ToString();
            string checkdescr = obj["checkdescr"].ToString();
            string checkqty = obj["checkqty"].ToString();
            // ToString gives JSON text whether "data" was sent as an embedded array or as a string
            // holding JSON. DeserializeObject then parses that text into the list of check lines.
            string data = obj["data"].ToString();
            List<StepCheck> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<StepCheck>>(data);
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The cookie user sits between checkqty and the list, so the detail lines are the last
            // argument.
            mes = ProductionManagementBLL.SaveMesOrderStepCheckItem(mesordercode, partcode, stepcode, checkstanedcode, checkusercode, checktypecode, checkresult, checkdescr, checkqty, createuser, list);
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 功能描述    ：质量判定页面数据查询
        /// 创建日期    ：2018.1.30
        /// <param name="partnumber">物料编码</param>
        /// <param name="partname">物料名称</param>
        /// <param name="partspec">物料规格</param>
        /// <param name="reportuser">报工人</param>
        /// <param name="reportdate">报工日期</param>
        /// <param name="verify">判定</param>
        /// <param name="wo_code">生产订单号</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        /// </summary>
        [Route("MesOrderStepVerifySearch")]
        [HttpGet]
        public HttpResponseMessage MesOrderStepVerifySearch(string verify = null, string wo_code = null, string partnumber = null, string partname = null, string partspec = null, string reportuser = null,
            string reportdate = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            #region 拆分字符串
            // The report date is another "start~end" range. Both bounds default to empty when the
            // filter is omitted.
            string reportdate1 = "";
            string reportdate2 = "";
            // When a value is sent, it must contain '~'; otherwise reading index 1 throws. For
            // example, "2018-01-01~2018-01-31" splits into the two bounds passed below.
            if (reportdate != "" && reportdate != null)
            {
                reportdate1 = reportdate.Split('~')[0].ToString();
                reportdate2 = reportdate.Split('~')[1].ToString();
            }
            #endregion

            // Paging window as in the other searches. For example, page 4 with rows 25 gives rows
            // 76 to 100.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;
            // Here pages and pagess follow the two date bounds, not the text filters, matching
            // this BLL method's own parameter order.
            mes = ProductionManagementBLL.MesOrderStepVerifySearch(verify, wo_code, partnumber, partname, partspec, reportuser, reportdate1, reportdate2, pages, pagess, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        ///  功能描述    ：不合格品处理保存
        /// 创建日期    ：2018.1.31
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("MesOrderStepUpdateSeave")]
        [HttpPost]
        public HttpResponseMessage MesOrderStepUpdateSeave(List<UpdateProductReport> json)
        {
            // The list of report rows binds from the JSON body. The cookie user is passed ahead of
            // it.
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.MesOrderStepUpdateSeave(createuser, json);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：合格品处理保存
        /// 创建日期    ：2018.1.31
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("MesOrderStepVerifySeave")]
        [HttpPost]
        public HttpResponseMessage MesOrderStepVerifySeave(List<UpdateProductReport> json)
        {
            // The cookie value is held in a variable named remarks and passed first, in the same
            // position that createuser takes in the neighbouring save actions.
            string remarks = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.MesOrderStepVerifySeave(remarks, json);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：取消判定保存
        /// 创建日期    ：2018.1.31
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("MesOrderStepNoVerifySeave")]
        [HttpPost]
        public HttpResponseMessage MesOrderStepNoVerifySeave(List<UpdateProductReport> json)
        {
            // Same pattern as the verify save: the cookie value, named remarks, goes first,
            // followed by the row list from the body.
            string remarks = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.MesOrderStepNoVerifySeave(remarks, json);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：报删
        /// 创建日期    ：2018.1.31
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("MesOrderStepDeleteSeave")]
        [HttpPost]
        public HttpResponseMessage MesOrderStepDeleteSeave(List<UpdateProductReport> json)
        {
            // Rows to delete come from the body, and the cookie user is passed first.
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.MesOrderStepDeleteSeave(createuser, json);
            return TJson.toJson(mes);
        }

        #endregion ==============MES生产订单

        #region==============MES----批量关闭============
        /// <summary>
        /// 功能描述    ：查询
        /// 创建日期    ：2018.02.01
        /// <param name="mesorderstus">状态</param>
        /// <param name="mesordercode">订单号</param>
        /// <param name="sourceorder">关联编号</param>
        /// <param name="ordertype">订单类型</param>
        /// <param name="partcode">物料代码</param>
        /// <param name="partname">物料名称</param>
        /// <param name="partspec">物料规格</param>
        /// <param name="creatuser">创建人</param>
        /// <param name="createdate">创建日期</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        /// <returns></returns>
        [Route("MesOrderBitchClosedSearch")]
        [HttpGet]
        public HttpResponseMessage MesOrderBitchClosedSearch(string mesorderstus = null, string mesordercode = null, string sourceorder = null, string ordertype = null, string partcode = null, string partname = null, string partspec = null,
            string creatuser = null, string createdate = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same filters, paging conversion and argument order as MesOrderSearch, sent to the
            // batch-close query.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;
            mes = ProductionManagementBLL.MesOrderBitchClosedSearch(mesorderstus, mesordercode, sourceorder, ordertype, partcode, partname, partspec, pages, creatuser, createdate, pagess, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：关闭
        /// 创建日期    ：2018.02.01
        /// <param name="dt">表</param>
        /// <returns></returns>
        [Route("MesOrderBitchClosedSeave")]
        [HttpPost]
        public HttpResponseMessage MesOrderBitchClosedSeave(DataTable dt)
        {
            // Web API's JSON formatter fills the DataTable from the body, expecting an array of
            // row objects. The cookie user is passed with the table so the BLL can close every row
            // in one call.
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.MesOrderBitchClosedSeave(createuser, dt);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 功能描述    ：反关闭
        /// 创建日期    ：2018.7.26
        /// <param name="dt">表</param>
        /// <returns></returns>
        [Route("MesOrderBitchAntiClosedSeave")]
        [HttpPost]
        public HttpResponseMessage MesOrderBitchAntiClosedSeave(DataTable dt)
        {
            // Mirrors the batch close, reopening the orders listed in the table for the cookie
            // user.
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductionManagementBLL.MesOrderBitchAntiClosedSeave(createuser, dt);
            return TJson.toJson(mes);
        }
        #endregion

        #region ============= 产能规划 ============
        /// <summary>
        /// 功能描述    ：产能规划页面查询
        /// 创建日期    ：2018.01.25
        /// <param name="workshop">车间</param>
        /// <param name="devicetype">设备类型</param>
        /// <param name="stustype">数量不足部分筛选  =2不足</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        /// <returns></returns>
        [Route("CapacityPlanningSearch")]
        [HttpGet]
        public HttpResponseMessage CapacityPlanningSearch(int page, int rows, string prop, string order, string workshop = null, string devicetype = null, string stustype = null)
        {
            // page, rows, prop and order have no defaults here, unlike the other searches. For
            // example, page 2 with rows 50 gives rows 51 to 100.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;

            mes = ProductionManagementBLL.CapacityPlanningSearch(workshop, devicetype, stustype, pages, pagess, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：产能规划创建--提交
        /// 创建日期    ：2018.07.25
        /// <param name="wkshopcode">车间编码</param>
        /// <param name="captplanid">产能计划ID</param>
        /// <param name="capunitcode">产能单元</param>
        /// <param name="capsetupcode">设备类型编码</param>
        /// <param name="captplantype">计划产能模式</param>
        /// <returns></returns>
        [Route("CapacityPlanSubmit")]
        [HttpPost]
        public HttpResponseMessage CapacityPlanSubmit(string wkshopcode, string capunitcode, string captplanid = null, string capsetupcode = null, string captplantype = null)
        {
            // The operation is chosen from captplanid: null or empty gives "Add", and any other
            // value, for example "12", gives "Update" for that plan.
            string OperType = "";

            if (captplanid == "" || captplanid == null)
            {
                OperType = "Add";
            }
            else
            {
                OperType = "Update";
            }
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();

            // OperType goes first, ahead of the plan id and codes, and the cookie user is passed
            // last.
            mes = ProductionManagementBLL.CapacityPlanSubmit(OperType, captplanid, wkshopcode, capunitcode, capsetupcode, captplantype, createuser);

            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：产能规划日历查询
        /// 创建日期    ：2018.07.25
        /// <param name="captplanid">产能计划ID</param>
        /// <returns></returns>
        [Route("CapacityPlanningCalendar")]
        [HttpGet]
        public HttpResponseMessage CapacityPlanningCalendar(string captplanid)
        {
            // Returns the calendar data for one plan id.
            mes = ProductionManagementBLL.CapacityPlanningCalendar(captplanid);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：产能规划日历onclick查询
        /// 创建日期    ：2018.07.25
        /// <param name="captplanid">捕获计划ID</param>
        /// <param name="datetime">捕获日期</param>
        /// <returns></returns>
        [Route("CapacityPlanningOnclickSelect")]
        [HttpGet]
        public HttpResponseMessage CapacityPlanningOnclickSelect(string captplanid, String datetime)
        {
            // Both values bind from the query string. datetime is forwarded as text, unparsed.
            mes = ProductionManagementBLL.CapacityPlanningOnclickSelect(captplanid, datetime);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：班次计划确定
        /// 创建日期    ：2018.07.26
        /// <returns></returns>
        [Route("CapacityPlanningGivePlanSubmit")]
        [HttpPost]
        public HttpResponseMessage CapacityPlanningGivePlanSubmit()
        {
            // HttpRequest's indexer searches the query string, form fields, cookies and server
            // variables, and returns null when nothing matches. Calling ToString on that null
            // throws, so all six keys must be sent.
            string wkshopcode = System.Web.HttpContext.Current.Request["wkshopcode"].ToString();
            string capunitcode = System.Web.HttpContext.Current.Request["capunitcode"].ToString();
            string captplanid = System.Web.HttpContext.Current.Request["captplanid"].ToString();
            string capsetupcode = System.Web.HttpContext.Current.Request["capsetupcode"].ToString();
            string captplantype = System.Web.HttpContext.Current.Request["captplantype"].ToString();
            string worklist = System.Web.HttpContext.Current.Request["worklist"].ToString();
            // JavaScriptSerializer turns the worklist JSON text into the shift plan list. Its
            // default MaxJsonLength limit applies, and longer text throws.
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<CapaPlan> plan = serializer.Deserialize<List<CapaPlan>>(worklist);

            string OperType = "";

            // A missing captplanid has already thrown at the read above, so in practice the "Add"
            // branch is taken when the client sends the key with an empty value.
            if (captplanid == "" || captplanid == null)
            {
                OperType = "Add";
            }
            else
            {
                OperType = "Update";
            }
            string createuser = HttpContext.Current.Request.Cookies["admin"].Value.ToString();


            // The plan list and OperType come after the codes, and the cookie user is last. This
            // order differs from the CapacityPlanSubmit call.
            mes = ProductionManagementBLL.CapacityPlanningGivePlanSubmit(captplanid, wkshopcode, capunitcode, capsetupcode, captplantype, plan, OperType, createuser);

            return TJson.toJson(mes);
        }

        #endregion =============生产规划==============

        #region =============生产排程查询===============
        /// <summary>
        /// 功能描述    ：生产排程页面查询
        /// 创建日期    ：2018.01.26
        #region 参数
        /// <param name="workshop">车间</param>
        /// <param name="wocode">工单号</param>
        /// <param name="partcode">物料</param>
        /// <param name="partname">物料名称</param>
        /// <param name="page">当前页</param>
        /// <param name="rows">每页显示的记录数</param>
        /// <param name="prop">排序的列</param>
        /// <param name="order">排序的方式</param>
        #endregion
        /// <returns></returns>
        [Route("AdvancedSchedulingSearch")]
        [HttpGet]
        public HttpResponseMessage AdvancedSchedulingSearch(int page, int rows, string prop, string order, string workshop = null, string wocode = null, string partcode = null, string partname = null)
        {
            // page, rows, prop and order are required. For example, page 1 with rows 30 gives rows
            // 1 to 30.
            int pages = (page - 1) * rows + 1;
            int pagess = page * rows;


            mes = ProductionManagementBLL.AdvancedSchedulingSearch(workshop, wocode, partcode, partname, pages, pagess, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 功能描述    ：生产排程-点击设备
        /// 创建日期    ：2018.08.1
        #region 参数
        /// <param name="wocode">工单号</param>
        /// <param name="wkshpcode">车间编码</param>
        /// <param name="partcode">物料编码</param>
        #endregion
        /// <returns></returns>
        [Route("OnclickAdvancedSchedulingDevice")]
        [HttpGet]
        public HttpResponseMessage OnclickAdvancedSchedulingDevice(string wocode, string wkshpcode, string partcode,string botproccode, string startdate, string enddate)
        {
            List<AdvancedSchedulingDevice> list = new List<AdvancedSchedulingDevice>();
            List<AdvancedSchedAlready> list2 = new List<AdvancedSchedAlready>();
            
            #region 设备 及 班组
            // The BLL returns the device and team list and also updates mes through ref, so the
            // status placed under "rus" below comes from this call.
            list = ProductionManagementBLL.OnclickAdvancedSchedulingDevice(wocode, wkshpcode, partcode, startdate, enddate, ref mes);
            #endregion
            #region 已排程
            // botproccode is used only in this query of already scheduled work, not in the device
            // lookup above.
            System.Data.DataTable dt = ProductionManagementBLL.AlreadyScheduling(wocode, wkshpcode, partcode,botproccode, startdate, enddate);
            #endregion
            // This action returns a dictionary with the keys "rus" (status), "rows" (devices and
            // teams) and "Cont" (scheduled DataTable), not a bare ToMessage. The client reads
            // these exact key names.
            Dictionary<object, object> map = new Dictionary<object, object>();
            map.Add("rus", mes);
            map.Add("rows", list);
            map.Add("Cont", dt);
            return TJson.toJson(map);
        }

        /// <summary>
        ///  功能描述    : 已排程提交
        /// 创建日期    ：2018.08.03
        /// <returns></returns>
        [Route("SubmitAlreadyScheduling")]
        [HttpPost]
        public HttpResponseMessage SubmitAlreadyScheduling()
        {
            // Values are read through the request indexer, so a missing cookie or key throws. The
            // key is spelled "botprocecode" here, which differs from the parameter name in the
            // device lookup.
            string  createuser= System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string wocode = System.Web.HttpContext.Current.Request["wocode"].ToString();
            string botprocecode = System.Web.HttpContext.Current.Request["botprocecode"].ToString();
            // The "json" field carries JSON text for the schedule lines. JavaScriptSerializer
            // parses it into the list passed to the BLL with the order and process code.
            string list = System.Web.HttpContext.Current.Request["json"].ToString();
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<AlreadyScheduling> listDetail = serializer.Deserialize<List<AlreadyScheduling>>(list);

            mes = ProductionManagementBLL.SubmitAlreadyScheduling(createuser, wocode, botprocecode, listDetail);

            return TJson.toJson(mes);
        }
        #endregion =============生产排程页面查询===============
    }
}
