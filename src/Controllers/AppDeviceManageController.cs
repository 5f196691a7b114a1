/*
 * Serves the mobile app's equipment endpoints under one route prefix: QR-code lookups for
 * inspection, maintenance and repair; saves for inspection, maintenance, repair requests, repairs
 * and repair verification; and andon call and lamp-response lookups and saves. Each action hands
 * its inputs straight to a static AppDeviceManageBLL method, stores the returned ToMessage in the
 * mes field and returns mes.toJson(), so the BLL decides the whole response. Plain string
 * parameters bind from the query string and complex or list parameters from the request body. The
 * multipart save actions instead read their fields and files from the current HttpContext request.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using VueWebApi.Models;
using VueWebApi.Options;
using Newtonsoft.Json;
using static VueWebApi.Options.CExcep;
using static VueWebApi.Tools.ToMessage;
using VueWebApi.Tools;
using VueWebApi.DLL.BLL;
using System.Data.SqlClient;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// Every Route attribute below is relative to this prefix, so the first action is reached at
    /// api/AppDeviceManage/CheckScanDeviceQrCodeData.
    /// </summary>
    [RoutePrefix("api/AppDeviceManage")]
    [ControllerGroup("App设备管理", "在线接口")]
    public class AppDeviceManageController : ApiController
    {
        /// <summary>
        /// Holds only the current action's result: every action overwrites it before calling
        /// toJson, so this initial instance is never returned, and because Web API creates a
        /// controller per request no value carries over between calls.
        /// </summary>
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();
        /// <summary>
        /// 基础数据 - App二维码扫描读取设备基础信息
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        [Route("CheckScanDeviceQrCodeData")]
        [HttpGet]
        public HttpResponseMessage CheckScanDeviceQrCodeData(string eqpcode)
        {
            // eqpcode comes from the query string; if the app omits it, null is passed to the BLL
            // unchanged.
            mes = AppDeviceManageBLL.CheckScanDeviceQrCodeData(eqpcode);
            return mes.toJson();
        }

        /// <summary>
        /// 基础数据 - App二维码扫描读取设备基础信息(检查项目)
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        [Route("SelectScanDeviceQrCodeItem")]
        [HttpGet]
        public HttpResponseMessage SelectScanDeviceQrCodeItem(string eqpcode)
        {
            // Takes the same scanned eqpcode as the lookup above; that call and this one are
            // separate requests, and no state links them here.
            mes = AppDeviceManageBLL.SelectScanDeviceQrCodeItem(eqpcode);
            return mes.toJson();
        }

        /// <summary>
        /// 基础数据 - App设备点检保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("AppDeviceCheckSave")]
        [HttpPost]
        public HttpResponseMessage AppDeviceCheckSave(string username, AppDevicecCheck json)
        {
            // username binds from the query string, while json, being a complex type, is
            // deserialised from the request body and arrives as null if the body is missing or
            // unreadable.
            mes = AppDeviceManageBLL.AppDeviceCheckSave(username,json);
            return mes.toJson();
        }

        /// <summary>
        /// 基础数据 - App二维码扫描读取设备基础信息(保养)
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        [Route("RepairScanDeviceQrCodeData")]
        [HttpGet]
        public HttpResponseMessage RepairScanDeviceQrCodeData(string eqpcode)
        {
            // Maintenance-side counterpart of the inspection lookup; it takes the same single
            // query-string eqpcode.
            mes = AppDeviceManageBLL.RepairScanDeviceQrCodeData(eqpcode);
            return mes.toJson();
        }
        /// <summary>
        /// 基础数据 - App二维码扫描读取设备基础信息(保养装态)
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        [Route("RepairSelectScanDeviceQrCodeItem")]
        [HttpGet]
        public HttpResponseMessage RepairSelectScanDeviceQrCodeItem(string eqpcode)
        {
            // Same eqpcode binding as the other scan lookups; the BLL shapes the maintenance
            // status result.
            mes = AppDeviceManageBLL.RepairSelectScanDeviceQrCodeItem(eqpcode);
            return mes.toJson();
        }

        /// <summary>
        /// 基础数据 - App设备保养保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("AppDeviceRepairSave")]
        [HttpPost]
        public HttpResponseMessage AppDeviceRepairSave(string username,string maintcyc, AppDevicecCheck json)
        {
            // maintcyc binds from the query string like username, and the body uses the same
            // AppDevicecCheck type as the inspection save, so both saves share one payload shape.
            mes = AppDeviceManageBLL.AppDeviceRepairSave(username,maintcyc,json);
            return mes.toJson();
        }
        
        /// <summary>
        ///  设备点检 - App二维码扫描读取设备基础信息(维修申请)
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        [Route("MaintainScanDeviceApplyQrCodeData")]
        [HttpGet]
        public HttpResponseMessage MaintainScanDeviceApplyQrCodeData(string eqpcode)
        {
            // Looks up the scanned equipment before a repair request is filled in; the save below
            // posts eqpcode back as a form field.
            mes = AppDeviceManageBLL.MaintainScanDeviceApplyQrCodeData(eqpcode);
            return mes.toJson();
        }

        /// <summary>
        /// 设备点检 - App维修申请保存
        /// </summary>
        /// <returns></returns>
        [Route("MaintainScanDeviceApplySave")]
        [HttpPost]
        public HttpResponseMessage MaintainScanDeviceApplySave()
        {
            // A multipart form cannot bind to action parameters, so each field is read by name
            // through the request indexer, which searches query string, form, cookies and server
            // variables in turn; every field is required, because ToString is called on whatever
            // the indexer returns.
            string username = HttpContext.Current.Request["username"].ToString();
            string eqpcode = HttpContext.Current.Request["eqpcode"].ToString();
            string wkshpcode = HttpContext.Current.Request["wkshpcode"].ToString();
            string faultsourcecode = HttpContext.Current.Request["faultsourcecode"].ToString();
            string faultdescr = HttpContext.Current.Request["faultdescr"].ToString();
            // The collection is empty when no files are attached and goes to the BLL as is,
            // alongside the five text fields.
            HttpFileCollection files = HttpContext.Current.Request.Files;
            mes = AppDeviceManageBLL.MaintainScanDeviceApplySave(username, eqpcode, wkshpcode, faultsourcecode, faultdescr, files);
            return mes.toJson();
        }

        /// <summary>
        /// 设备维修 - 获取当前用户所报修的设备数据
        /// </summary>
        /// <returns></returns>
        [Route("RepairScanDeviceQrCodeDataList")]
        [HttpGet]
        public HttpResponseMessage RepairScanDeviceQrCodeDataList()
        {
            // Takes no parameters, so which records come back is decided entirely inside the BLL.
            mes = AppDeviceManageBLL.RepairScanDeviceQrCodeDataList();
            return mes.toJson();
        }


        /// <summary>
        /// 设备维修 - 维修保存
        /// </summary>
        /// <returns></returns>
        [Route("RepairScanDeviceSave")]
        [HttpPost]
        public HttpResponseMessage RepairScanDeviceSave()
        {
            // Same form-reading pattern as the repair request save, here with eight required
            // fields read in the order they are passed on.
            string docu_code = HttpContext.Current.Request["docu_code"].ToString();            
            string username = HttpContext.Current.Request["username"].ToString();
            string eqpcode = HttpContext.Current.Request["eqpcode"].ToString();
            string wkshpcode = HttpContext.Current.Request["wkshpcode"].ToString();
            string faultdescr = HttpContext.Current.Request["faultdescr"].ToString();
            // is_stoprepair stays a raw string; any conversion to a flag is left to the BLL.
            string is_stoprepair = HttpContext.Current.Request["is_stoprepair"].ToString();      
            string repaircontent = HttpContext.Current.Request["repaircontent"].ToString();            
            string replaceparts = HttpContext.Current.Request["replaceparts"].ToString();
            // Attachments are optional; an empty collection is passed through like the one in the
            // repair request save.
            HttpFileCollection files = HttpContext.Current.Request.Files;
            mes = AppDeviceManageBLL.RepairScanDeviceSave(docu_code,username, eqpcode, wkshpcode, faultdescr, is_stoprepair, repaircontent, replaceparts, files);
            return mes.toJson();
        }

        /// <summary>
        /// 设备维修 - 验证页面获取维修类型
        /// </summary>
        /// <returns></returns>
        [Route("RepairVerificationScanDeviceData")]
        [HttpGet]
        public HttpResponseMessage RepairVerificationScanDeviceData()
        {
            // Parameterless lookup that supplies the verification page's repair types, and so the
            // values later sent as result are presumably chosen from it.
            mes = AppDeviceManageBLL.RepairVerificationScanDeviceData();
            return mes.toJson();
        }

        /// <summary>
        /// 设备维修 - 验证页面获取维修信息
        /// </summary>
        /// <returns></returns>
        [Route("RepairVerificationScanDeviceDataSub")]
        [HttpGet]
        public HttpResponseMessage RepairVerificationScanDeviceDataSub(string repair_code, string eqpcode, string wkshpcode)
        {
            // All three values bind from the query string and are passed in the order repair_code,
            // eqpcode, wkshpcode.
            mes = AppDeviceManageBLL.RepairVerificationScanDeviceDataSub(repair_code,eqpcode,wkshpcode);
            return mes.toJson();
        }

        /// <summary>
        /// 设备维修 - 验证状态保存
        /// </summary>
        /// <returns></returns>
        [Route("RepairVerificationScanDeviceSave")]
        [HttpPost]
        public HttpResponseMessage RepairVerificationScanDeviceSave()
        {            
            // Five required form fields; none is parsed here, so result is handed to the BLL as
            // the exact string the app sent.
            string username = HttpContext.Current.Request["username"].ToString();
            string repairwo = HttpContext.Current.Request["repairwo"].ToString();
            string eqpcode = HttpContext.Current.Request["eqpcode"].ToString();
            string wkshpcode = HttpContext.Current.Request["wkshpcode"].ToString();
            string result = HttpContext.Current.Request["result"].ToString();
            // Argument order differs from the read order only in name: repairwo goes second, right
            // after username.
            mes = AppDeviceManageBLL.RepairVerificationScanDeviceSave(username, repairwo, eqpcode, wkshpcode, result);
            return mes.toJson();
        }

        /// <summary>
        /// 设备巡检 - 获取安灯扫描信息
        /// </summary>
        /// <returns></returns>
        [Route("AppDeviceAnDengCallScanSearch")]
        [HttpPost]
        public HttpResponseMessage AppDeviceAnDengCallScanSearch(string eqpcode)
        {
            // Although the action is POST, eqpcode is a simple type and so binds from the query
            // string, not from the body.
            mes = AppDeviceManageBLL.AppDeviceAnDengCallScanSearch(eqpcode);
            return mes.toJson();
        }

        /// <summary>
        /// 设备巡检 - 获取安灯子界面信息
        /// </summary>
        /// <returns></returns>
        [Route("AppDeviceAnDengCallItemSearch")]
        [HttpPost]
        public HttpResponseMessage AppDeviceAnDengCallItemSearch(string eqpcode, string wkshpcode)
        {
            // Both values bind from the query string; wkshpcode narrows the andon items alongside
            // eqpcode.
            mes = AppDeviceManageBLL.AppDeviceAnDengCallItemSearch(eqpcode, wkshpcode);
            return mes.toJson();
        }

        /// <summary>
        /// 基础数据 - App设备安灯呼叫保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("AppDeviceAnDengCallSave")]
        [HttpPost]
        public HttpResponseMessage AppDeviceAnDengCallSave(string username, string eqpcode, string wkshpcode, List<AnDnDate> json)
        {
            // The three strings bind from the query string and json from the body as a list; an
            // empty list reaches the BLL empty, and an unreadable body gives null.
            mes = AppDeviceManageBLL.AppDeviceAnDengCallSave(username, eqpcode, wkshpcode, json);
            return mes.toJson();
        }

        /// <summary>
        /// 设备巡检 - 获取安灯子界面信息
        /// </summary>
        /// <returns></returns>
        [Route("AppDeviceAnDengLampResponseScanSearch")]
        [HttpPost]
        public HttpResponseMessage AppDeviceAnDengLampResponseScanSearch(string eqpcode)
        {
            // POST with query-string binding, like the other andon searches; only eqpcode is sent.
            mes = AppDeviceManageBLL.AppDeviceAnDengLampResponseScanSearch(eqpcode);
            return mes.toJson();
        }

        /// <summary>
        /// 基础数据 - App灯响应类型保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("AppDeviceAnDengLampResponseSave")]
        [HttpPost]
        public HttpResponseMessage AppDeviceAnDengLampResponseSave(string username, string eqpcode, string wkshpcode, List<ObjectData> json)
        {
            // Same binding as the andon call save, but the body is a list of ObjectData rather
            // than AnDnDate.
            mes = AppDeviceManageBLL.AppDeviceAnDengLampResponseSave(username, eqpcode, wkshpcode, json);
            return mes.toJson();
        }
    }
}
