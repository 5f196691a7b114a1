using System.Collections.Generic;
using System.Web;
using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Thin pass-through to AppDeviceManageDAL: every method forwards its arguments unchanged and
    /// returns the DAL result. Null or empty codes are not checked at this layer, so any handling
    /// of them is up to the DAL.
    /// </summary>
    public class AppDeviceManageBLL
    {
        #region APP设备点检
        /// <summary>
        /// 扫描二维码查询数据
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        public static ToMessage CheckScanDeviceQrCodeData(string eqpcode)
        {
            return AppDeviceManageDAL.CheckScanDeviceQrCodeData(eqpcode);
        }
        /// <summary>
        /// 索取项目查询
        /// </summary>
        /// <param name="eqpcode">设备编码</param>
        /// <returns></returns>
        public static ToMessage SelectScanDeviceQrCodeItem(string eqpcode)
        {
            return AppDeviceManageDAL.SelectScanDeviceQrCodeItem(eqpcode);
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage AppDeviceCheckSave(string username, AppDevicecCheck json)
        {
            // The caller's username is passed along with the body, so the check record is
            // attributed to whoever the controller resolved.
            return AppDeviceManageDAL.AppDeviceCheckSave(username, json);
        }
        #endregion

        #region APP设备保养
        /// <summary>
        /// 扫描二维码查询数据
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        public static ToMessage RepairScanDeviceQrCodeData(string eqpcode)
        {
            return AppDeviceManageDAL.RepairScanDeviceQrCodeData(eqpcode);
        }

        /// <summary>
        /// 保养标准查询
        /// </summary>
        /// <param name="eqpcode">设备编码</param>
        /// <returns></returns>
        public static ToMessage RepairSelectScanDeviceQrCodeItem(string eqpcode)
        {
            return AppDeviceManageDAL.RepairSelectScanDeviceQrCodeItem(eqpcode);
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="username"></param>
        /// <param name="maintcyc"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage AppDeviceRepairSave(string username, string maintcyc, AppDevicecCheck json)
        {
            // maintcyc travels beside the same AppDevicecCheck body used by inspection saves. The
            // cycle is the only extra input that separates a maintenance save from a check save
            // here.
            return AppDeviceManageDAL.AppDeviceRepairSave(username, maintcyc, json);
        }
        #endregion


        #region APP设备维修

        /// <summary>
        /// 扫描二维码查询数据(维修申请)
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        public static ToMessage MaintainScanDeviceApplyQrCodeData(string eqpcode)
        {
            return AppDeviceManageDAL.MaintainScanDeviceApplyQrCodeData(eqpcode);
        }
        /// <summary>
        /// 保存数据（维修申请）
        /// </summary>
        /// <param name="username"></param>
        /// <param name="eqpcode"></param>
        /// <param name="wkshpcode"></param>
        /// <param name="faultsourcecode"></param>
        /// <param name="faultdescr"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public static ToMessage MaintainScanDeviceApplySave(string username, string eqpcode, string wkshpcode, string faultsourcecode, string faultdescr, HttpFileCollection files)
        {
            // The uploaded files are handed over as the live HttpFileCollection, so this call must
            // run while the request that carried them is still being handled.
            return AppDeviceManageDAL.MaintainScanDeviceApplySave(username, eqpcode, wkshpcode, faultsourcecode, faultdescr, files);
        }
        /// <summary>
        /// 扫描二维码查询数据(维修维护)
        /// </summary>
        /// <returns></returns>
        public static ToMessage RepairScanDeviceQrCodeDataList()
        {
            // Takes no equipment code, so the list it returns is not narrowed by any scanned
            // device at this layer.
            return AppDeviceManageDAL.RepairScanDeviceQrCodeDataList();
        }
        /// <summary>
        /// 保存数据（维护）
        /// </summary>
        /// <param name="docu_code"></param>
        /// <param name="username"></param>
        /// <param name="eqpcode"></param>
        /// <param name="wkshpcode"></param>
        /// <param name="faultdescr"></param>
        /// <param name="is_stoprepair"></param>
        /// <param name="repaircontent"></param>
        /// <param name="replaceparts"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public static ToMessage RepairScanDeviceSave(string docu_code, string username, string eqpcode, string wkshpcode, string faultdescr, string is_stoprepair, string repaircontent, string replaceparts, HttpFileCollection files)
        {
            // is_stoprepair is passed as a string, and its accepted values are whatever the DAL
            // compares it against. The files follow the same request-lifetime rule as the repair
            // application save.
            return AppDeviceManageDAL.RepairScanDeviceSave(docu_code,username, eqpcode, wkshpcode, faultdescr, is_stoprepair, repaircontent, replaceparts, files);
        }
        /// <summary>
        /// 扫描二维码查询数据(维修验证)
        /// </summary>
        /// <returns></returns>
        public static ToMessage RepairVerificationScanDeviceData()
        {
            return AppDeviceManageDAL.RepairVerificationScanDeviceData();
        }

        /// <summary>
        /// 扫描二维码查询数据(维修验证)抬头
        /// </summary>
        /// <param name="repair_code"></param>
        /// <param name="eqpcode"></param>
        /// <param name="wkshpcode"></param>
        /// <returns></returns>
        public static ToMessage RepairVerificationScanDeviceDataSub(string repair_code, string eqpcode, string wkshpcode)
        {
            return AppDeviceManageDAL.RepairVerificationScanDeviceDataSub(repair_code, eqpcode, wkshpcode);
        }

        /// <summary>
        /// 保存确认
        /// </summary>
        /// <param name="username"></param>
        /// <param name="repairwo"></param>
        /// <param name="eqpcode"></param>
        /// <param name="wkshpcode"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static ToMessage RepairVerificationScanDeviceSave(string username,string repairwo,string eqpcode,string wkshpcode,string result)
        {
            // result is forwarded as given. This layer does not restrict it to a fixed set of
            // values.
            return AppDeviceManageDAL.RepairVerificationScanDeviceSave(username, repairwo, eqpcode, wkshpcode, result);
        }
        #endregion

        #region 安灯模块
        /// <summary>
        /// 扫描二维码查询数据
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        public static ToMessage AppDeviceAnDengCallScanSearch(string eqpcode)
        {
            return AppDeviceManageDAL.AppDeviceAnDengCallScanSearch(eqpcode);
        }
        /// <summary>
        /// 呼叫标准查询
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <param name="wkshpcode"></param>
        /// <returns></returns>
        public static ToMessage AppDeviceAnDengCallItemSearch(string eqpcode, string wkshpcode)
        {
            return AppDeviceManageDAL.AppDeviceAnDengCallItemSearch(eqpcode, wkshpcode);
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="username"></param>
        /// <param name="eqpcode"></param>
        /// <param name="wkshpcode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage AppDeviceAnDengCallSave(string username, string eqpcode, string wkshpcode, List<AnDnDate> json)
        {
            // The andon call items arrive as a list. An empty or null list is forwarded unchanged.
            return AppDeviceManageDAL.AppDeviceAnDengCallSave(username, eqpcode, wkshpcode, json);
        }

        /// <summary>
        /// 扫描二维码查询数据(灯响应)
        /// </summary>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        public static ToMessage AppDeviceAnDengLampResponseScanSearch(string eqpcode)
        {
            return AppDeviceManageDAL.AppDeviceAnDengLampResponseScanSearch(eqpcode);
        }
        /// <summary>
        /// 响应时间保存
        /// </summary>
        /// <param name="username"></param>
        /// <param name="eqpcode"></param>
        /// <param name="wkshpcode"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage AppDeviceAnDengLampResponseSave(string username, string eqpcode, string wkshpcode, List<ObjectData> json)
        {
            // Response records use the generic ObjectData shape rather than a type of their own.
            return AppDeviceManageDAL.AppDeviceAnDengLampResponseSave(username, eqpcode, wkshpcode, json);
        }

        #endregion
    }
}
