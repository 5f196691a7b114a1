/*
 * Exposes the manufacturing-model endpoints under api/ProductModel: stock types, material types,
 * units, inventory files with their routes, BOMs, routes, steps with their equipment and defect
 * links, and per-step work-hour rates. Every action takes the same path: it reads query
 * parameters, a JSON body or a bound model, and adds derived values such as a paging row range or
 * the operator taken from the admin cookie. It then calls the matching static ProductModelBLL
 * method, keeps the returned ToMessage in the mes field and passes it to TJson.toJson to build the
 * HTTP reply. The actions never call one another, so none of them relies on another having run
 * first.
 */
using Newtonsoft.Json.Linq;
using VueWebApi.DLL.BLL;
using VueWebApi.Models;
using VueWebApi.Tools;
using System;
using System.Collections.Generic;

using System.Net.Http;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// 制造模型-接口
    /// </summary>
    [ControllerGroup("制造模型", "在线接口")]
    [RoutePrefix("api/ProductModel")]
    public class ProductModelController : ApiController
    {
        /// <summary>
        /// Holds the reply of the action being served. Each action overwrites it with the ToMessage
        /// that ProductModelBLL returns. When a wrapped call throws, that assignment never happens,
        /// so the catch blocks write into the instance created here.
        /// </summary>
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();
        /// <summary>
        /// 获取库存类型
        /// </summary>
        /// <returns></returns>
        [Route("StockTypeSelect")]
        [HttpGet]
        public HttpResponseMessage StockTypeSelect()
        {
            // If StockTypeSelect throws, the client still gets a normal JSON reply whose code is
            // "300" and whose Message is the exception text. Only this action and the dropdown
            // actions further down wrap their BLL call this way.
            try
            {
                mes = ProductModelBLL.StockTypeSelect();
            }
            catch (Exception comm)
            {
                mes.code = "300";
                mes.Message = comm.Message;
            }
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 物料类型查询
        /// </summary>
        /// <param name="materialtypecode">物料类别编码</param>
        /// <param name="materialtypename">物料类型名称</param>
        /// <param name="stocktypecode">所属库存类型编码</param>
        /// <returns></returns>
        [Route("MaterialTypeSearch")]
        [HttpGet]
        public HttpResponseMessage MaterialTypeSearch(string materialtypecode = null, string materialtypename = null, string stocktypecode = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Turns the 1-based page number and page size into an inclusive row range. For
            // example, page 3 with rows 20 gives start 20*2+1 = 41 and end 60. With both left at
            // their default of 0, the range is 1 to 0, and ProductModelBLL decides how to treat
            // that.
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            mes = ProductModelBLL.MaterialTypeSearch(materialtypecode, materialtypename, stocktypecode, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 新增修改物料类型
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Route("AddUpdateMaterialType")]
        [HttpPost
        ]
        public HttpResponseMessage AddUpdateMaterialType([FromBody] JObject obj)
        {

            // JObject lookups are case-sensitive and return null for an absent key, so ToString on
            // them throws. The body must therefore contain id, materialtypecode, materialtypename,
            // stocktypecode and OperType spelled exactly this way.
            string id = obj["id"].ToString();
            string materialtypecode = obj["materialtypecode"].ToString();
            string materialtypename = obj["materialtypename"].ToString();
            string stocktypecode = obj["stocktypecode"].ToString();
            // The operator comes from the admin cookie rather than the body, so every saving
            // action needs that cookie on the request.
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // OperType is passed through as text without being checked here; ProductModelBLL gets
            // it next to id and the operator.
            string opertype = obj["OperType"].ToString();
            mes = ProductModelBLL.AddUpdateMaterialType(id, materialtypecode, materialtypename, stocktypecode, admin, opertype);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除物料类型
        /// </summary>
        /// <param name="materialtypecode"></param>
        /// <returns></returns>
        [Route("DeleteMaterialType")]
        [HttpPost]
        public HttpResponseMessage DeleteMaterialType(string materialtypecode)
        {

            // A simple string parameter is bound from the query string by Web API, so
            // materialtypecode must be in the URL even though this is a POST.
            mes = ProductModelBLL.DeleteMaterialType(materialtypecode);
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 查询单位
        /// </summary>
        [Route("UomSearch")]
        [HttpGet]
        public HttpResponseMessage UomSearch(int page = 0, int rows = 0, string prop = null, string order = null)
        {
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            // Unit search has no text filters; only the row range and the sort column and
            // direction reach the BLL.
            mes = ProductModelBLL.UomSearch(pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 新增单位
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("UomAdd")]
        [HttpPost
        ]
        public HttpResponseMessage UomAdd(List<Uom> json)
        {
            // The Uom list is a complex type, so it is bound from the request body, and one call
            // can add several units. The operator goes to the BLL ahead of the list.
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductModelBLL.UomAdd(admin, json);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除单位
        /// </summary>
        /// <param name="uomcode"></param>
        /// <returns></returns>
        [Route("UomDelete")]
        [HttpPost]
        public HttpResponseMessage UomDelete(string uomcode)
        {

            mes = ProductModelBLL.UomDelete(uomcode);
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 物料类别下拉框
        /// </summary>
        /// <returns></returns>
        [Route("StockTypeSelectMaterialType")]
        [HttpGet]
        public HttpResponseMessage StockTypeSelectMaterialType(string stocktypecode)
        {
            try
            {
                // stocktypecode narrows the material-type dropdown. Failures are turned into a
                // code "300" reply in the same way as StockTypeSelect.
                mes = ProductModelBLL.StockTypeSelectMaterialType(stocktypecode);
            }
            catch (Exception comm)
            {
                mes.code = "300";
                mes.Message = comm.Message;
            }
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 单位下拉框
        /// </summary>
        /// <returns></returns>
        [Route("UomSelect")]
        [HttpGet]
        public HttpResponseMessage UomSelect()
        {
            mes = ProductModelBLL.UomSelect();
            return TJson.toJson(mes);
        }



        /// <summary>
        /// 库存文件查询
        /// </summary>
        /// <param name="partcode">物料编码</param>
        /// <param name="partname">物料名称</param>
        /// <param name="partspec">物料规格</param>
        /// <param name="stocktypecode">所属库存类型编码</param>
        /// <param name="materialtypecode">物料类型编码</param>
        /// <returns></returns>
        [Route("InventoryFileSelect")]
        [HttpGet]
        public HttpResponseMessage InventoryFileSelect(string partcode = null, string partname = null, string partspec = null, string stocktypecode = null, string materialtypecode = null, string storehousecode = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            // Besides the filters documented above, storehousecode is also accepted and passed on
            // to the BLL in the sixth position, ahead of the row range.
            mes = ProductModelBLL.InventoryFileSelect(partcode, partname, partspec, stocktypecode, materialtypecode, storehousecode, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 新增修改库存文件
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Route("AddUpdateInventoryFile")]
        [HttpPost
        ]
        public HttpResponseMessage AddUpdateInventoryFile([FromBody] JObject obj)
        {

            // All twelve values arrive as text. minstockqty and maxstockqty are not parsed or
            // compared here, so any numeric check is left to ProductModelBLL. Every listed key,
            // including OperType, must be present in the body.
            string id = obj["id"].ToString();
            string materialcode = obj["materialcode"].ToString();
            string materialname = obj["materialname"].ToString();
            string materialspec = obj["materialspec"].ToString();
            string uomcode = obj["uomcode"].ToString();
            string warehousecode = obj["warehousecode"].ToString();
            string stocktypecode = obj["stocktypecode"].ToString();
            string materialtypecode = obj["materialtypecode"].ToString();
            string minstockqty = obj["minstockqty"].ToString();
            string maxstockqty = obj["maxstockqty"].ToString();
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string opertype = obj["OperType"].ToString();

            // The argument order here follows the BLL signature: item fields first, then the
            // operator, then the operation type.
            mes = ProductModelBLL.AddUpdateInventoryFile(id, materialcode, materialname, materialspec, uomcode, warehousecode, stocktypecode, materialtypecode, minstockqty, maxstockqty, admin, opertype);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除库存文件
        /// </summary>
        /// <param name="materialcode"></param>
        /// <returns></returns>
        [Route("DeleteInventoryFile")]
        [HttpPost
        ]
        public HttpResponseMessage DeleteInventoryFile(string materialcode)
        {
            mes = ProductModelBLL.DeleteInventoryFile(materialcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 关联路线获取可选列表数据和绑定的数据
        /// </summary>
        /// <param name="partcode"></param>
        /// <returns></returns>
        [Route("InventoryFileAssociationRoute")]
        [HttpGet
        ]
        public HttpResponseMessage InventoryFileAssociationRoute(string partcode)
        {
            // Returns, for a single part code, both the routes that can be chosen and the routes
            // already bound to it, in one reply.
            mes = ProductModelBLL.InventoryFileAssociationRoute(partcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 保存物料关联的路线
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("SaveInventoryFile")]
        [HttpPost
        ]
        public HttpResponseMessage SaveInventoryFile(string partcode, List<ObjectData> json, string defaultroute_code = null)
        {
            // partcode and the optional defaultroute_code come from the query string, and the
            // ObjectData list comes from the body. Leaving defaultroute_code out passes null to
            // the BLL.
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The BLL takes defaultroute_code second and the list last, which is not the order of
            // this action's parameters.
            mes = ProductModelBLL.SaveInventoryFile(partcode, defaultroute_code, admin, json);
            return TJson.toJson(mes);
        }



        /// <summary>
        /// BOM库存文件查询
        /// </summary>
        /// <param name="parentpartcode">父类物料编码</param>
        /// <param name="parentpartname">父类物料名称</param>
        ///  <param name="version">版本</param>
        ///  <param name="status">状态</param>
        /// <returns></returns>
        [Route("BoIventorySelect")]
        [HttpGet]
        public HttpResponseMessage BoIventorySelect(string parentpartcode = null, string parentpartname = null, string parentpartspec = null, string parttype = null, string status = null, string version = null, string createusername = null, string createdate = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Both bounds stay empty strings when no creation date filter is given, so the BLL
            // always receives non-null values for them.
            string startdate = "";
            string enddate = "";
            // A non-empty createdate must hold two parts joined by '~'. Without a '~', Split
            // returns one element, and reading index 1 throws.
            if (createdate != "" && createdate != null)
            {
                // For example, "A~B" gives startdate "A" and enddate "B". Text after a second '~'
                // is ignored.
                startdate = createdate.Split('~')[0].ToString();
                enddate = createdate.Split('~')[1].ToString();
            }
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            // The single createdate parameter reaches the BLL as the two bounds built above,
            // placed between createusername and the row range.
            mes = ProductModelBLL.BoIventorySelect(parentpartcode, parentpartname, parentpartspec, parttype, status, version, createusername, startdate, enddate, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// BOM库存文件查看
        /// </summary>
        /// <returns></returns>
        [Route("BoIventorySelectView")]
        [HttpGet]
        public HttpResponseMessage BoIventorySelectView(string bomid)
        {
            // Looks up one BOM by its bomid for viewing. The id is passed through without being
            // checked here.
            mes = ProductModelBLL.BoIventorySelectView(bomid);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 物料明细物料版本
        /// </summary>
        /// <returns></returns>
        [Route("MaterielDetailedVsion")]
        [HttpGet]
        public HttpResponseMessage MaterielDetailedVsion(string parentpartcode)
        {
            // Asks the BLL for the version data of one parent part code, which is used in the
            // material detail.
            mes = ProductModelBLL.MaterielDetailedVsion(parentpartcode);
            return TJson.toJson(mes);
        }


        /// <summary>
        /// 新增修改bom库存文件
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Route("AddUpdateBoIventory")]
        [HttpPost
        ]
        public HttpResponseMessage AddUpdateBoIventory([FromBody] JObject obj)
        {
            // Unlike the other body-based saves, this one reads bomid instead of id. It also
            // expects the operation type under the lowercase key opertype, because JObject keys
            // are case-sensitive.
            string bomid = obj["bomid"].ToString();
            string parentpartcode = obj["parentpartcode"].ToString();
            string parentpartname = obj["parentpartname"].ToString();
            string parentpartspec = obj["parentpartspec"].ToString();
            string status = obj["status"].ToString();
            string uomcode = obj["uomcode"].ToString();
            // quantity and startdate stay as text here; any parsing happens in ProductModelBLL.
            string quantity = obj["quantity"].ToString();
            string startdate = obj["startdate"].ToString();
            string version = obj["version"].ToString();
            // worklist is turned back into JSON text so that it can be deserialized into BomSub
            // rows. This works whether it was sent as an array or as a string that contains one.
            string worklist = obj["worklist"].ToString();
            string opertype = obj["opertype"].ToString();
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // If the worklist is not valid JSON for a BomSub list, JsonConvert throws before the
            // BLL is called.
            List<BomSub> lstsub = JsonConvert.DeserializeObject<List<BomSub>>(worklist);
            mes = ProductModelBLL.AddUpdateBoIventory(bomid, parentpartcode, parentpartname, parentpartspec, status, uomcode, quantity, startdate, version, admin, opertype, lstsub);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除bom物料
        /// </summary>
        /// <param name="bomid"></param>
        /// <returns></returns>
        [Route("DeleteBoIventory")]
        [HttpPost
        ]
        public HttpResponseMessage DeleteBoIventory(string bomid)
        {

            // bomid is bound from the query string, like every other delete key here.
            mes = ProductModelBLL.DeleteBoIventory(bomid);
            return TJson.toJson(mes);
        }




        /// <summary>
        /// 工序下拉框
        /// </summary>
        /// <returns></returns>
        [Route("StepSelect")]
        [HttpGet]
        public HttpResponseMessage StepSelect()
        {
            // Lists steps for dropdowns. No filters or paging are involved.
            mes = ProductModelBLL.StepSelect();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 查询路线
        /// </summary>
        /// <returns></returns>
        [Route("RouteSearch")]
        [HttpGet]
        public HttpResponseMessage RouteSearch(string routecode = null, string routename = null, string description = null, string createuser = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            // Route search filters by code, name, description and creator, plus the shared row
            // range and sort.
            mes = ProductModelBLL.RouteSearch(routecode, routename, description, createuser, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 查看路线
        /// </summary>
        /// <returns></returns>
        [Route("ViewRoute")]
        [HttpGet]
        public HttpResponseMessage ViewRoute(string routecode)
        {
            // Fetches a single route by routecode for display.
            mes = ProductModelBLL.ViewRoute(routecode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 添加更新Route
        /// </summary>
        /// <returns></returns>
        [Route("AddUpdateRoute")]
        [HttpPost
        ]
        public HttpResponseMessage AddUpdateRoute(string opertype, RoutEdit json, string id = null)
        {
            // opertype and the optional id come from the query string, and the RoutEdit model
            // comes from the body. The BLL receives id first, then opertype, the operator and the
            // model.
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductModelBLL.AddUpdateRoute(id, opertype, admin, json);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除route
        /// </summary>
        /// <param name="routecode"></param>
        /// <returns></returns>
        [Route("DeleteRoute")]
        [HttpPost]
        public HttpResponseMessage DeleteRoute(string routecode)
        {

            // Deletes a route by routecode taken from the query string.
            mes = ProductModelBLL.DeleteRoute(routecode);
            return TJson.toJson(mes);
        }



        /// <summary>
        /// 工序查询
        /// </summary>
        /// <returns></returns>
        [Route("StepSearch")]
        [HttpGet]
        public HttpResponseMessage StepSearch(string stepcode = null, string stepname = null, string enable = null, string steptypecode = null, string createuser = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            // enable and steptypecode are text filters, passed through together with the code,
            // name, creator and row range.
            mes = ProductModelBLL.StepSearch(stepcode, stepname, enable, steptypecode, createuser, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 添加/修改工序
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Route("AddUpdateStep")]
        [HttpPost
        ]
        public HttpResponseMessage AddUpdateStep([FromBody] JObject obj)
        {
            // The body needs id, stepcode, stepname, steptypecode, enable, description and
            // OperType. enable is read as text with no conversion here.
            string id = obj["id"].ToString();
            string stepcode = obj["stepcode"].ToString();
            string stepname = obj["stepname"].ToString();
            string steptypecode = obj["steptypecode"].ToString();
            string enable = obj["enable"].ToString();
            string description = obj["description"].ToString();
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string opertype = obj["OperType"].ToString();
            // The BLL gets the step fields first, then the operator, then the operation type.
            mes = ProductModelBLL.AddUpdateStep(id, stepcode, stepname, steptypecode, enable, description, admin, opertype);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除工序
        /// </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        [Route("DeleteStep")]
        [HttpPost]
        public HttpResponseMessage DeleteStep(string stepcode)
        {

            mes = ProductModelBLL.DeleteStep(stepcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 获取工序关联设备可选列表数据和绑定的数据
        /// </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        [Route("StepAssociationEqp")]
        [HttpGet
        ]
        public HttpResponseMessage StepAssociationEqp(string stepcode)
        {
            // Returns both the equipment that can be linked to the step and the equipment already
            // linked to it.
            mes = ProductModelBLL.StepAssociationEqp(stepcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 保存工序关联设备
        /// </summary>
        /// <param name="stepcode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("SaveStepAssociationEqp")]
        [HttpPost
        ]
        public HttpResponseMessage SaveStepAssociationEqp(string stepcode, List<ObjectData> json)
        {
            // stepcode comes from the query string and the ObjectData list comes from the body.
            // The operator is placed between them in the BLL call.
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductModelBLL.SaveStepAssociationEqp(stepcode, admin, json);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 获取工序关联不良可选列表数据和绑定的数据
        /// </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        [Route("StepAssociationDefect")]
        [HttpGet
        ]
        public HttpResponseMessage StepAssociationDefect(string stepcode)
        {
            // Returns both the defects that can be linked to the step and the defects already
            // linked to it.
            mes = ProductModelBLL.StepAssociationDefect(stepcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 保存工序关联不良
        /// </summary>
        /// <param name="stepcode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("SaveStepAssociationDefect")]
        [HttpPost
        ]
        public HttpResponseMessage SaveStepAssociationDefect(string stepcode, List<ObjectData> json)
        {
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // Same binding as SaveStepAssociationEqp: stepcode from the URL, the list from the
            // body, the operator from the cookie.
            mes = ProductModelBLL.SaveStepAssociationDefect(stepcode, admin, json);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 物料下拉框
        /// </summary>
        /// <returns></returns>
        [Route("PartSelect")]
        [HttpGet]
        public HttpResponseMessage PartSelect()
        {
            try
            {
                // The part dropdown is wrapped like the other dropdowns, so a failure comes back
                // as a code "300" reply.
                mes = ProductModelBLL.PartSelect();
            }
            catch (Exception comm)
            {
                mes.code = "300";
                mes.Message = comm.Message;
            }
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 绑定路线
        /// </summary>
        /// <param name="partcode"></param>
        /// <returns></returns>
        [Route("PartSelectRpute")]
        [HttpGet]
        public HttpResponseMessage PartSelectRpute(string partcode)
        {
            try
            {
                // Lists the routes bound to the given part code. Errors become a code "300" reply.
                mes = ProductModelBLL.PartSelectRpute(partcode);
            }
            catch (Exception comm)
            {
                mes.code = "300";
                mes.Message = comm.Message;
            }
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 绑定工序
        /// </summary>
        /// <param name="routecode"></param>
        /// <returns></returns>
        [Route("RouteSelectStep")]
        [HttpGet]
        public HttpResponseMessage RouteSelectStep(string routecode)
        {
            try
            {
                // Lists the steps bound to the given route code. Errors become a code "300" reply.
                mes = ProductModelBLL.RouteSelectStep(routecode);
            }
            catch (Exception comm)
            {
                mes.code = "300";
                mes.Message = comm.Message;
            }
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 查询工序关联的设备用于工时设置下拉
        /// </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        [Route("StepSelectEqp")]
        [HttpGet
        ]
        public HttpResponseMessage StepSelectEqp(string stepcode)
        {
            // Returns the equipment linked to a step, in dropdown form, for the work-hour
            // settings.
            mes = ProductModelBLL.StepSelectEqp(stepcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 查询工序关联的设备列表用于工时设置
        /// </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        [Route("StepSelectEqpList")]
        [HttpGet
        ]
        public HttpResponseMessage StepSelectEqpList(string partcode,string routecode,string stepcode,string steptype, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // partcode, routecode, stepcode and steptype have no defaults, so Web API action
            // selection expects all four in the query string. Only page, rows, prop and order are
            // optional.
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            mes = ProductModelBLL.StepSelectEqpList(partcode, routecode, stepcode, steptype,pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 查询工时
        /// </summary>
        /// <returns></returns>
        [Route("BeatRateSearch")]
        [HttpGet]
        public HttpResponseMessage BeatRateSearch(string partcode = null, string routecode = null, string stepcode = null, string eqpcode = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            // Work-hour search filters by part, route, step and equipment code, all optional, with
            // the shared row range.
            mes = ProductModelBLL.BeatRateSearch(partcode, routecode, stepcode, eqpcode, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 保存工时
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Route("SaveBeatRate")]
        [HttpPost
        ]
        public HttpResponseMessage SaveBeatRate([FromBody] JObject obj)
        {
            // The body must contain all nine keys. It has no id or operation type, so the BLL gets
            // only the part, route, step and equipment codes plus the values.
            string partcode = obj["partcode"].ToString();
            string routecode = obj["routecode"].ToString();
            string stepcode = obj["stepcode"].ToString();
            string eqpcode = obj["eqpcode"].ToString();
            string wkshopcode = obj["wkshopcode"].ToString();
            // eqp_value, stand_value, cavity_qty and unprice are kept as text and passed on
            // without conversion.
            string eqp_value = obj["eqp_value"].ToString();
            string stand_value = obj["stand_value"].ToString();
            string cavity_qty = obj["cavity_qty"].ToString();
            string unprice = obj["unprice"].ToString();
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ProductModelBLL.SaveBeatRate(partcode, routecode, stepcode, eqpcode, wkshopcode, eqp_value, stand_value, cavity_qty, unprice, admin);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除工时
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="routecode"></param>
        /// <param name="stepcode"></param>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        [Route("DeleteBeatRate")]
        [HttpPost]
        public HttpResponseMessage DeleteBeatRate(string partcode, string routecode, string stepcode, string eqpcode)
        {

            // A work-hour entry is identified by four codes together, and all four are bound from
            // the query string.
            mes = ProductModelBLL.DeleteBeatRate(partcode, routecode, stepcode, eqpcode);
            return TJson.toJson(mes);
        }
    }
}
