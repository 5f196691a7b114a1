/*
 * Serves the device-management screens over HTTP: device types and groups, workshop and line
 * lookups, device master data, check and maintenance items, check and repair standards with their
 * device links, check and repair ledgers, and repair progress. Each action turns request data into
 * arguments for a static DeviceManagerBLL method, stores the returned ToMessage in the mes field
 * and hands it to TJson.toJson. Paged searches convert page and rows into an inclusive 1-based row
 * range. Write actions take the operator number from the "admin" cookie. Date filters arrive as
 * "start~end" strings and are split into separate bounds.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using VueWebApi.DLL;
using VueWebApi.DLL.BLL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// Each action's Route is appended to this prefix, so the first search below answers at
    /// api/DeviceManager/DeviceTypeSearch.
    /// </summary>
    [ControllerGroup("设备管理", "在线接口")]
    [RoutePrefix("api/DeviceManager")]
    [ChannelActionFilter]
    public class DeviceManagerController : ApiController
    {
        /// <summary>
        /// Every action overwrites this with the BLL result before returning it; the two catch
        /// blocks instead write code "300" and the exception text into whatever instance it holds
        /// at that moment, which is this initial one if the BLL call threw before assigning.
        /// </summary>
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();

        #region 设备类型
        /// <summary>
        /// 设备类型查询
        /// </summary>
        [Route("DeviceTypeSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceTypeSearch(int page = 0, int rows = 0, string prop = null, string order = null)
        {
            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;
            // index and target bound the rows of the requested page, both inclusive: page 2 with
            // rows 10 gives 11 to 20. With the defaults page 0 and rows 0 the range is 1 to 0.
            // prop and order pass through untouched as the sort column and direction.
            mes = DeviceManagerBLL.DeviceTypeSearch(index, target, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备类型新增、修改
        /// </summary>
        [Route("AddUpdateDeviceType")]
        [HttpPost]
        public HttpResponseMessage AddUpdateDeviceType(List<ObjectDataCont> json)
        {
            // The request must carry the "admin" cookie; its value is recorded as the operator for
            // the change.
            string userNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The whole list from the body goes to the BLL in one call together with the operator
            // number.
            mes = DeviceManagerBLL.AddUpdateDeviceType(json, userNo);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备类型删除
        /// </summary>
        [Route("DeleteDeviceType")]
        [HttpPost]
        public HttpResponseMessage DeleteDeviceType(string devicetypecode)
        {
            mes = DeviceManagerBLL.DeleteDeviceType(devicetypecode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 查询设备类型
        /// </summary>
        [Route("DeviceTypeSelect")]
        [HttpGet]
        public HttpResponseMessage DeviceTypeSelect()
        {
            // Only the lookup is guarded, so a failure reaches the client as a normal JSON reply
            // with code "300" and the exception message, not as an unhandled error.
            try
            {
                mes = DeviceManagerBLL.DeviceTypeSelect();
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.Message = ex.Message;
            }
            return TJson.toJson(mes);

        }
        #endregion

        #region 设备群组
        /// <summary>
        /// 设备群组查询
        /// </summary>
        [Route("DeviceGroupSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceGroupSearch(int page = 0, int rows = 0, string prop = null, string order = null)
        {
            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;
            // Uses the same page-to-row-range conversion as the device type search, e.g. page 3
            // with rows 20 gives rows 41 to 60.
            mes = DeviceManagerBLL.DeviceGroupSearch(index, target, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备群组新增、修改
        /// </summary>
        [Route("AddUpdateDeviceGroup")]
        [HttpPost]
        public HttpResponseMessage AddUpdateDeviceGroup(List<ObjectDataCont> json)
        {
            // The "admin" cookie is required here as well, and its value is the operator passed to
            // the BLL.
            string userNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = DeviceManagerBLL.AddUpdateDeviceGroup(json, userNo);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备群组删除
        /// </summary>
        [Route("DeleteDeviceGroup")]
        [HttpPost]
        public HttpResponseMessage DeleteDeviceGroup(string devicegroupcode)
        {
            // Deletion is keyed only by the group code taken from the query string.
            mes = DeviceManagerBLL.DeleteDeviceGroup(devicegroupcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 设备群组查询
        /// </summary>
        [Route("DeviceTypeSelectGroup")]
        [HttpGet]
        public HttpResponseMessage DeviceTypeSelectGroup(string eqptypecode)
        {
            try
            {
                // Returns the groups for the given device type code, with the same code "300"
                // fallback as DeviceTypeSelect when the BLL throws.
                mes = DeviceManagerBLL.DeviceTypeSelectGroup(eqptypecode);
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.Message = ex.Message;
            }
            return TJson.toJson(mes);
        }
        #endregion

        #region 车间线别查询
        /// <summary>
        /// 车间查询
        /// </summary>
        [Route("WorkShopSelect")]
        [HttpGet]
        public HttpResponseMessage WorkShopSelect()
        {
            // Unpaged list of workshops, typically feeding the workshop filter used by the
            // searches further down.
            mes = DeviceManagerBLL.WorkShopSelect();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 车间线别查询
        /// </summary>
        [Route("WorkShopSelectLine")]
        [HttpGet]
        public HttpResponseMessage WorkShopSelectLine(string workshopcode)
        {
            // Lines are looked up for the single workshop code given.
            mes = DeviceManagerBLL.WorkShopSelectLine(workshopcode);
            return TJson.toJson(mes);
        }
        #endregion

        #region 设备主数据
        /// <summary>
        /// 设备主数据查询
        /// </summary>
        [Route("DeviceMangerSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceMangerSearch(string DeviceCode = null, string DeviceName = null, string Status = null, string WorkShop = null, string DeviceType = null, string DeviceGroup = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;

            // Filters that are left out arrive as null and are passed that way; the six filters
            // come first, followed by the row range and sort settings.
            mes = DeviceManagerBLL.DeviceMangerSearch(DeviceCode, DeviceName, Status, WorkShop, DeviceType, DeviceGroup, index, target, prop, order);

            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备主数据新增、修改
        /// </summary>
        [Route("AddUpdateDeviceManger")]
        [HttpPost]
        public HttpResponseMessage AddUpdateDeviceManger([FromBody]JObject obj)
        {
            // Each key read below must be present in the body, because the indexer yields null for
            // an absent key and ToString is then called on it. A JSON null value becomes an empty
            // string, and all values are passed as text, including importdate and ratio.
            string id = obj["id"].ToString();
            string Devicecode = obj["devicecode"].ToString();
            string DeviceName = obj["devicename"].ToString();
            string DeviceTypecode = obj["devicetypecode"].ToString();
            string DeviceGroupcode = obj["devicegroupcode"].ToString();
            string Importdate = obj["importdate"].ToString();
            string Workshopcode = obj["workshopcode"].ToString();
            string Linecode = obj["linecode"].ToString();
            string Status = obj["status"].ToString();
            string Ratio = obj["ratio"].ToString();
            // The operator number comes from the cookie and not from the body, and it is passed
            // between Ratio and OperType to match the BLL parameter order.
            string userNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string OperType = obj["OperType"].ToString();
            mes = DeviceManagerBLL.AddUpdateDeviceManger(id, Devicecode, DeviceName, DeviceTypecode, DeviceGroupcode, Importdate, Workshopcode, Linecode, Status, Ratio, userNo, OperType);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备主数据删除
        /// </summary>
        [Route("DeleteDeviceManger")]
        [HttpPost]
        public HttpResponseMessage DeleteDeviceManger(string devicecode)
        {
            // The device is identified only by devicecode from the query string.
            mes = DeviceManagerBLL.DeleteDeviceManger(devicecode);
            return TJson.toJson(mes);
        }

        #endregion

        #region 设备检查项
        /// <summary>
        /// 设备检查项查询
        /// </summary>
        [Route("DeviceCheckItemSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceCheckItemSearch(int page, int rows, string prop, string order, string checkitemcode = null, string checkitemname=null, string checkdescr = null, string isqrcode = null, string cycle = null)
        {
            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;
            // page, rows, prop and order have no default values here, unlike the earlier searches,
            // so the query string has to supply them. The text filters go to the BLL first and the
            // row range after them.
            mes = DeviceManagerBLL.DeviceCheckItemSearch(checkitemcode, checkitemname, checkdescr, isqrcode, cycle, index, target, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查项新增、修改
        /// </summary>
        [Route("AddUpdateDeviceCheckItem")]
        [HttpPost]
        public HttpResponseMessage AddUpdateDeviceCheckItem([FromBody]JObject obj)
        {
            // The body must contain all of these keys; missing ones fail in the same way as in
            // AddUpdateDeviceManger.
            string id = obj["id"].ToString();
            string checkitemcode = obj["checkitemcode"].ToString();
            string checkitemname = obj["checkitemname"].ToString();
            string Checkitemdescr = obj["checkitemdescr"].ToString();
            string cycle = obj["cycle"].ToString();
            string isqrcode = obj["isqrcode"].ToString();
            string UserNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string OperType = obj["OperType"].ToString();
            // UserNo is placed just before OperType, mirroring the device master-data save.
            mes = DeviceManagerBLL.AddUpdateDeviceCheckItem(id, checkitemcode, checkitemname, Checkitemdescr, cycle, isqrcode,UserNo, OperType);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查项删除
        /// </summary>
        [Route("DeleteDeviceCheckItem")]
        [HttpPost]
        public HttpResponseMessage DeleteDeviceCheckItem(string checkitemcode)
        {
            // The check item is identified only by its code.
            mes = DeviceManagerBLL.DeleteDeviceCheckItem(checkitemcode);
            return TJson.toJson(mes);
        }

        #endregion

        #region 设备保养项
        /// <summary>
        /// 设备保养项查询
        /// </summary>
        [Route("DeviceMaiItemSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceMaiItemSearch(int page, int rows, string prop, string order, string maiitemcode = null, string maiitemname = null, string maidescr = null, string isqrcode = null)
        {
            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;
            // Same shape as the check-item search, but without a cycle filter.
            mes = DeviceManagerBLL.DeviceMaiItemSearch(maiitemcode, maiitemname, maidescr, isqrcode, index, target, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备保养项新增、修改
        /// </summary>
        [Route("AddUpdateDeviceMaiItem")]
        [HttpPost]
        public HttpResponseMessage AddUpdateDeviceMaiItem([FromBody]JObject obj)
        {
            // Every key read here has to be present in the body; values are passed on as text.
            string id = obj["id"].ToString();
            string maiitemcode = obj["maiitemcode"].ToString();
            string maiitemname = obj["maiitemname"].ToString();
            string maiitemdescr = obj["maiitemdescr"].ToString();
            string isqrcode = obj["isqrcode"].ToString();
            string UserNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string OperType = obj["OperType"].ToString();
            // The argument order matches the BLL call: item fields, then the operator, then
            // OperType.
            mes = DeviceManagerBLL.AddUpdateDeviceMaiItem(id, maiitemcode, maiitemname, maiitemdescr, isqrcode, UserNo, OperType);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备保养项删除
        /// </summary>
        [Route("DeleteDeviceMaiItem")]
        [HttpPost]
        public HttpResponseMessage DeleteDeviceMaiItem(string maiitemcode)
        {
            // The maintenance item is identified only by its code.
            mes = DeviceManagerBLL.DeleteDeviceMaiItem(maiitemcode);
            return TJson.toJson(mes);
        }

        #endregion

        #region 点检标准
        /// <summary>
        /// 设备检查标准查询
        /// </summary>
        [Route("DeviceCheckStandArdSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceCheckStandArdSearch(int page, int rows, string prop, string order, string checkstandcode = null, string checkstandname = null, string checkcontr = null)
        {
            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;
            // The row range is calculated the same way as in the other paged searches, e.g. page 1
            // with rows 15 gives 1 to 15.
            mes = DeviceManagerBLL.DeviceCheckStandArdSearch(checkstandcode, checkstandname, checkcontr, index, target, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查项查询
        /// </summary>
        [Route("DeviceCheckItemSelect")]
        [HttpGet]
        public HttpResponseMessage DeviceCheckItemSelect()
        {

            // Unpaged list of every check item, available as choices when a standard is built.
            mes = DeviceManagerBLL.DeviceCheckItemSelect();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查项点检标准查询
        /// </summary>
        [Route("ViewDeviceCheckStanedSearch")]
        [HttpPost]
        public HttpResponseMessage ViewDeviceCheckStanedSearch(string checkstand_code)
        {
            // Although this is a POST, checkstand_code is a simple type, so Web API binds it from
            // the query string and not from the body.
            mes = DeviceManagerBLL.ViewDeviceCheckStanedSearch(checkstand_code);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查项点检标准新增、修改
        /// </summary>
        [Route("AddUpdateDeviceCheckStandArd")]
        [HttpPost]
        public HttpResponseMessage AddUpdateDeviceCheckStandArd(string opertype, RoutEdit json)
        {
            // opertype is bound from the query string and the RoutEdit object from the body,
            // because Web API reads complex types from the body by default.
            string userNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = DeviceManagerBLL.AddUpdateDeviceCheckStandArd(opertype, json, userNo);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查标准删除
        /// </summary>
        [Route("DeleteDeviceCheckStaned")]
        [HttpPost]
        public HttpResponseMessage DeleteDeviceCheckStaned(string checkstand_code)
        {
            // The standard is identified only by checkstand_code.
            mes = DeviceManagerBLL.DeleteDeviceCheckStaned(checkstand_code);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查标准查询设备关联查询
        /// </summary>
        [Route("DeviceCheckStanedAssociationEqp")]
        [HttpGet]
        public HttpResponseMessage DeviceCheckStanedAssociationEqp(string checkstand_code)
        {
            // Returns the devices associated with one check standard.
            mes = DeviceManagerBLL.DeviceCheckStanedAssociationEqp(checkstand_code);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查标准保存设备关联
        /// </summary>
        [Route("SaveDeviceCheckStanedAssociationEqp")]
        [HttpPost]
        public HttpResponseMessage SaveDeviceCheckStanedAssociationEqp(string checkstand_code, List<ObjectData> json)
        {
            string userNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The argument order here is code, operator, list, which differs from the save methods
            // that put the operator last.
            mes = DeviceManagerBLL.SaveDeviceCheckStanedAssociationEqp(checkstand_code, userNo, json);
            return TJson.toJson(mes);
        }

        #endregion

        #region 设备维修标准
        /// <summary>
        /// 设备维修标准查询
        /// </summary>
        [Route("DeviceRepairStandArdSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceRepairStandArdSearch(int page, int rows, string prop, string order, string repairstandcode = null, string repairstandname = null, string repairstanddescr = null)
        {
            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;
            // The three text filters come first, followed by the row range and sort settings.
            mes = DeviceManagerBLL.DeviceRepairStandArdSearch(repairstandcode, repairstandname, repairstanddescr, index, target, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备维修项查询
        /// </summary>
        [Route("DeviceRepairItemSelect")]
        [HttpGet]
        public HttpResponseMessage DeviceRepairItemSelect()
        {

            // Unpaged list of repair items, the counterpart of DeviceCheckItemSelect.
            mes = DeviceManagerBLL.DeviceRepairItemSelect();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备维修标准查询
        /// </summary>
        [Route("ViewDeviceRepairStanedSearch")]
        [HttpPost]
        public HttpResponseMessage ViewDeviceRepairStanedSearch(string repairstand_code)
        {
            // As with the check standard view, a POST whose code is bound from the query string.
            mes = DeviceManagerBLL.ViewDeviceRepairStanedSearch(repairstand_code);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备维修标准新增、修改
        /// </summary>
        [Route("AddUpdateDeviceRepairStandArd")]
        [HttpPost]
        public HttpResponseMessage AddUpdateDeviceRepairStandArd(string opertype, EqpRepair json)
        {
            // opertype is read from the query string and the EqpRepair object from the body.
            string userNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = DeviceManagerBLL.AddUpdateDeviceRepairStandArd(opertype, json, userNo);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备维修标准删除
        /// </summary>
        [Route("DeleteDeviceRepairStaned")]
        [HttpPost]
        public HttpResponseMessage DeleteDeviceRepairStaned(string repairstand_code)
        {
            // The repair standard is identified only by repairstand_code.
            mes = DeviceManagerBLL.DeleteDeviceRepairStaned(repairstand_code);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备维修标准查询设备关联查询
        /// </summary>
        [Route("DeviceRepairStanedAssociationEqp")]
        [HttpGet]
        public HttpResponseMessage DeviceRepairStanedAssociationEqp(string repairstand_code)
        {
            // Returns the devices linked to one repair standard.
            mes = DeviceManagerBLL.DeviceRepairStanedAssociationEqp(repairstand_code);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备维修标准保存设备关联
        /// </summary>
        [Route("SaveDeviceRepairStanedAssociationEqp")]
        [HttpPost]
        public HttpResponseMessage SaveDeviceRepairStanedAssociationEqp(string repairstand_code, List<ObjectData> json)
        {
            string userNo = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // Keeps the code, operator, list order of the matching check-standard save.
            mes = DeviceManagerBLL.SaveDeviceRepairStanedAssociationEqp(repairstand_code, userNo, json);
            return TJson.toJson(mes);
        }

        #endregion

        #region 点检台账
        /// <summary>
        /// 设备检查台账查询
        /// </summary>
        [Route("DeviceCheckTakeSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceCheckTakeSearch(int page, int rows, string prop, string order, string wkshopcode = null, string eqpcode = null, string eqpname = null, string stanedname = null, string checkuser = null, string checkdate = null)
        {
            // The bounds stay empty strings when no date filter is given. A value such as "A~B"
            // sets startdate to "A" and endate to "B", so a non-empty checkdate has to contain
            // '~'; otherwise reading element 1 of the split result fails.
            string startdate = "";
            string endate = "";
            if (checkdate != "" && checkdate != null)
            {
                startdate = checkdate.Split('~')[0].ToString();
                endate = checkdate.Split('~')[1].ToString();
            }

            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;

            // The split date bounds are passed in place of the raw checkdate, ahead of the row
            // range.
            mes = DeviceManagerBLL.DeviceCheckTakeSearch(wkshopcode, eqpcode, eqpname, stanedname, checkuser, startdate, endate, index, target, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备检查子台账查询
        /// </summary>
        [Route("DeviceCheckSubTakeSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceCheckSubTakeSearch(string djwo)
        {
            // Detail rows are fetched for the single djwo value given.
            mes = DeviceManagerBLL.DeviceCheckSubTakeSearch(djwo);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 导出excel
        /// </summary>
        [Route("DeviceCheckTakeOutExcel")]
        [HttpGet]
        public HttpResponseMessage DeviceCheckTakeOutExcel(string wkshopcode = null, string eqpcode = null, string eqpname = null, string stanedname = null, string checkuser = null, string checkdate = null)
        {
            // Uses the same "start~end" splitting as the paged ledger search, so that the export
            // and the search filter identically.
            string startdate = "";
            string endate = "";
            if (checkdate != "" && checkdate != null)
            {
                startdate = checkdate.Split('~')[0].ToString();
                endate = checkdate.Split('~')[1].ToString();
            }

            // The same filters as the search but without paging; the result still comes back as a
            // JSON ToMessage and not as a file stream.
            mes = DeviceManagerBLL.DeviceCheckTakeOutExcel(wkshopcode, eqpcode, eqpname, stanedname, checkuser, startdate, endate);
            return TJson.toJson(mes);
        }

        #endregion

        #region 维修台账
        /// <summary>
        /// 设备维修台账查询
        /// </summary>
        [Route("DeviceRepairTakeSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceRepairTakeSearch(int page, int rows, string prop, string order, string wkshopcode = null, string eqpcode = null, string eqpname = null, string stanedname = null, string repairuser = null, string repairdate = null, string repairresult= null)
        {
            // Same "start~end" handling as the check ledger, applied to repairdate.
            string startdate = "";
            string endate = "";
            if (repairdate != "" && repairdate != null)
            {
                startdate = repairdate.Split('~')[0].ToString();
                endate = repairdate.Split('~')[1].ToString();
            }

            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;

            // repairresult is placed after the date bounds, unlike its position in the query
            // parameters.
            mes = DeviceManagerBLL.DeviceRepairTakeSearch(wkshopcode, eqpcode, eqpname, stanedname, repairuser, startdate, endate, repairresult, index, target, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 设备维修子台账查询
        /// </summary>
        [Route("DeviceRepairSubTakeSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceRepairSubTakeSearch(string bywo)
        {
            // Detail rows are fetched for the single bywo value given.
            mes = DeviceManagerBLL.DeviceRepairSubTakeSearch(bywo);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 导出excel
        /// </summary>
        [Route("DeviceRepairTakeOutExcel")]
        [HttpGet]
        public HttpResponseMessage DeviceRepairTakeOutExcel(string wkshopcode = null, string eqpcode = null, string eqpname = null, string stanedname = null, string repairuser = null, string repairdate = null, string repairresult = null)
        {
            // Splits repairdate the same way as DeviceRepairTakeSearch, so that the export uses
            // the same bounds.
            string startdate = "";
            string endate = "";
            if (repairdate != "" && repairdate != null)
            {
                startdate = repairdate.Split('~')[0].ToString();
                endate = repairdate.Split('~')[1].ToString();
            }

            // Export without paging; the argument order matches the paged search up to
            // repairresult.
            mes = DeviceManagerBLL.DeviceRepairTakeOutExcel(wkshopcode, eqpcode, eqpname, stanedname, repairuser, startdate, endate, repairresult);
            return TJson.toJson(mes);
        }
        #endregion

        #region 维修进度
        ///查询维修进度
        [Route("DeviceUpdateSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceUpdateSearch(int page, int rows, string prop, string order, string wkshopcode=null, string eqpcode = null, string eqpname=null, string reportuser=null, string repairuser= null, string vrifcatuser= null, string reportdate = null, string repairdate = null, string vrifcatdate= null)
        {
            // There are three independent ranges: 1 for the report date, 2 for the repair date and
            // 3 for vrifcatdate. Each pair stays empty when its filter is absent, so any
            // combination of them can be sent.
            string startdate1 = "";
            string endate1 = "";
            string startdate2 = "";
            string endate2 = "";
            string startdate3 = "";
            string endate3 = "";
            // Each range is split only when present; "A~B" gives start "A" and end "B", so the
            // value must contain '~'.
            if (reportdate != "" && reportdate != null)
            {
                startdate1 = reportdate.Split('~')[0].ToString();
                endate1 = reportdate.Split('~')[1].ToString();
            }
            if (repairdate != "" && repairdate != null)
            {
                startdate2 = repairdate.Split('~')[0].ToString();
                endate2 = repairdate.Split('~')[1].ToString();
            }
            if (vrifcatdate != "" && vrifcatdate != null)
            {
                startdate3 = vrifcatdate.Split('~')[0].ToString();
                endate3 = vrifcatdate.Split('~')[1].ToString();
            }
            //当前页起始页excel
            int index = (page - 1) * rows + 1;
            //当前页终止页
            int target = (page) * rows;

            // The three user filters come first, then the date pairs in report, repair, vrifcat
            // order, and then the row range.
            mes = DeviceManagerBLL.DeviceUpdateSearch(wkshopcode, eqpcode, eqpname, reportuser, repairuser, vrifcatuser, startdate1, endate1, startdate2, endate2, startdate3, endate3, index, target, prop, order);
            return TJson.toJson(mes);
        }

        ///查询维修子进度
        [Route("DeviceUpdateSubSearch")]
        [HttpGet]
        public HttpResponseMessage DeviceUpdateSubSearch(string repair_code)
        {
            // Progress detail is fetched for the single repair_code given.
            mes = DeviceManagerBLL.DeviceUpdateSubSearch(repair_code);
            return TJson.toJson(mes);
        }

        ///导出excel
        [Route("DeviceUpdateOutExcel")]
        [HttpGet]
        public HttpResponseMessage DeviceUpdateOutExcel(string wkshopcode = null, string eqpcode = null, string eqpname = null, string reportuser=null, string repairuser = null, string vrifcatuser = null, string reportdate = null, string repairdate = null, string vrifcatdate = null)
        {
            // Builds the same three date pairs as DeviceUpdateSearch, so that the export matches
            // the paged view.
            string startdate1 = "";
            string endate1 = "";
            string startdate2 = "";
            string endate2 = "";
            string startdate3 = "";
            string endate3 = "";
            if (reportdate != "" && reportdate != null)
            {
                startdate1 = reportdate.Split('~')[0].ToString();
                endate1 = reportdate.Split('~')[1].ToString();
            }
            if (repairdate != "" && repairdate != null)
            {
                startdate2 = repairdate.Split('~')[0].ToString();
                endate2 = repairdate.Split('~')[1].ToString();
            }
            if (vrifcatdate != "" && vrifcatdate != null)
            {
                startdate3 = vrifcatdate.Split('~')[0].ToString();
                endate3 = vrifcatdate.Split('~')[1].ToString();
            }

            // Same arguments as the paged search minus index, target, prop and order.
            mes = DeviceManagerBLL.DeviceUpdateOutExcel(wkshopcode,   eqpcode,   eqpname,  reportuser,   repairuser,   vrifcatuser, startdate1,   endate1,   startdate2,   endate2,   startdate3,   endate3);
            return TJson.toJson(mes);
        }
        #endregion
    }
}
