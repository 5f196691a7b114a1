using System.Collections.Generic;
using System.Web;
using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Pass-through layer over DeviceManagerDAL. Arguments, including paging and sort values, reach
    /// the DAL unchanged.
    /// </summary>
    public class DeviceManagerBLL
    {
        #region 设备类型配置
        /// <summary>
        /// 设备类型
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceTypeSearch(int startNum, int endNum, string prop, string order)
        {
            return DeviceManagerDAL.DeviceTypeSearch(startNum, endNum, prop, order);
        }
        /// <summary>
        /// 设备类型的增加和修改
        /// </summary>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceType(List<ObjectDataCont> json, string username)
        {
            // Device types are saved in batch from ObjectDataCont entries, together with the
            // operator name.
            return DeviceManagerDAL.AddUpdateDeviceType(json, username);
        }
        /// <summary>
        /// 删除设备类型
        /// </summary>
        /// <param name="devicetypecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceType(string devicetypecode)
        {
            return DeviceManagerDAL.DeleteDeviceType(devicetypecode);
        }
        /// <summary>
        /// 设备类型型下拉框
        /// </summary>
        /// <returns></returns>
        public static ToMessage DeviceTypeSelect()
        {
            return DeviceManagerDAL.DeviceTypeSelect();
        }


        /// <summary>
        /// 设备组
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceGroupSearch(int startNum, int endNum, string prop, string order)
        {
            return DeviceManagerDAL.DeviceGroupSearch(startNum, endNum, prop, order);
        }
        /// <summary>
        /// 设备组的增加和修改
        /// </summary>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceGroup(List<ObjectDataCont> json, string username)
        {
            return DeviceManagerDAL.AddUpdateDeviceGroup(json, username);
        }
        /// <summary>
        /// 删除设备组
        /// </summary>
        /// <param name="devicegroupcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceGroup(string devicegroupcode)
        {
            return DeviceManagerDAL.DeleteDeviceGroup(devicegroupcode);
        }
        /// <summary>
        /// 通过设备类型查询设备组
        /// </summary>
        /// <returns></returns>
        public static ToMessage DeviceTypeSelectGroup(string eqptypecode)
        {
            // Lists the device groups that belong to the given device type code.
            return DeviceManagerDAL.DeviceTypeSelectGroup(eqptypecode);
        }


        /// <summary>
        /// 车间下拉框查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage WorkShopSelect()
        {
            return DeviceManagerDAL.WorkShopSelect();
        }

        /// <summary>
        /// 通过所属车间查询产线
        /// </summary>
        /// <param name="workshopcode"></param>
        /// <returns></returns>
        public static ToMessage WorkShopSelectLine(string workshopcode)
        {

            // Lists the production lines that belong to the given workshop code.
            return DeviceManagerDAL.WorkShopSelectLine(workshopcode);
        }
        #endregion

        #region 设备台账配置


        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="deviceCode"></param>
        /// <param name="deviceName"></param>
        /// <param name="status"></param>
        /// <param name="workShop"></param>
        /// <param name="deviceType"></param>
        /// <param name="deviceGroup"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceMangerSearch(string deviceCode, string deviceName, string status, string workShop, string deviceType, string deviceGroup, int startNum, int endNum, string prop, string order)
        {

            return DeviceManagerDAL.DeviceMangerSearch(deviceCode, deviceName, status, workShop, deviceType, deviceGroup, startNum, endNum, prop, order);
        }
        /// <summary>
        /// 添加和修改
        /// </summary>
        /// <param name="deviceid"></param>
        /// <param name="devicecode"></param>
        /// <param name="devicename"></param>
        /// <param name="devicetype"></param>
        /// <param name="devicegroup"></param>
        /// <param name="importdate"></param>
        /// <param name="workshop"></param>
        /// <param name="linecode"></param>
        /// <param name="status"></param>
        /// <param name="ratio"></param>
        /// <param name="usercode"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceManger(string deviceid, string devicecode, string devicename, string devicetype, string devicegroup, string importdate, string workshop, string linecode, string status, string ratio, string usercode, string operType)
        {

            // importdate and ratio stay strings here, so any parsing of them happens only further
            // down.
            return DeviceManagerDAL.AddUpdateDeviceManger(deviceid, devicecode, devicename, devicetype, devicegroup, importdate, workshop, linecode, status, ratio, usercode, operType);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="devicecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceManger(string devicecode)
        {

            return DeviceManagerDAL.DeleteDeviceManger(devicecode);
        }
        #endregion

        #region 点检项目配置


        /// <summary>
        /// 查询点检项目
        /// </summary>
        /// <param name="checkitemcode"></param>
        /// <param name="checkitemname"></param>
        /// <param name="checkdescr"></param>
        /// <param name="isqrcode"></param>
        /// <param name="cycle"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckItemSearch(string checkitemcode, string checkitemname, string checkdescr, string isqrcode, string cycle, int startNum, int endNum, string prop, string order)
        {

            return DeviceManagerDAL.DeviceCheckItemSearch(checkitemcode, checkitemname, checkdescr, isqrcode, cycle, startNum, endNum, prop, order);
        }
        /// <summary>
        /// 添加和修改
        /// </summary>
        /// <param name="checkitemid"></param>
        /// <param name="checkitemcode"></param>
        /// <param name="checkitemname"></param>
        /// <param name="checkitemdescr"></param>
        /// <param name="cycle"></param>
        /// <param name="isqrcode"></param>
        /// <param name="usercode"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceCheckItem(string checkitemid, string checkitemcode, string checkitemname, string checkitemdescr, string cycle, string isqrcode, string usercode, string operType)
        {

            // cycle and isqrcode are raw strings with no range or flag check at this layer.
            return DeviceManagerDAL.AddUpdateDeviceCheckItem(checkitemid, checkitemcode, checkitemname, checkitemdescr, cycle, isqrcode, usercode, operType);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="checkitemcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceCheckItem(string checkitemcode)
        {

            return DeviceManagerDAL.DeleteDeviceCheckItem(checkitemcode);
        }


        /// <summary>
        /// 查询保养项目
        /// </summary>
        /// <param name="maiitemcode"></param>
        /// <param name="maiitemname"></param>
        /// <param name="maidescr"></param>
        /// <param name="isqrcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceMaiItemSearch(string maiitemcode, string maiitemname, string maidescr, string isqrcode, int startNum, int endNum, string prop, string order)
        {

            return DeviceManagerDAL.DeviceMaiItemSearch(maiitemcode, maiitemname, maidescr, isqrcode, startNum, endNum, prop, order);
        }
        /// <summary>
        /// 保养项目添加和修改
        /// </summary>
        /// <param name="maiitemid"></param>
        /// <param name="maiitemcode"></param>
        /// <param name="maiitemname"></param>
        /// <param name="maiitemdescr"></param>
        /// <param name="isqrcode"></param>
        /// <param name="usercode"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceMaiItem(string maiitemid, string maiitemcode, string maiitemname, string maiitemdescr, string isqrcode, string usercode, string operType)
        {

            // Unlike the check item save, this takes no cycle argument.
            return DeviceManagerDAL.AddUpdateDeviceMaiItem(maiitemid, maiitemcode, maiitemname, maiitemdescr, isqrcode, usercode, operType);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="maiitemcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceMaiItem(string maiitemcode)
        {

            return DeviceManagerDAL.DeleteDeviceMaiItem(maiitemcode);
        }
        #endregion

        #region 设备点检标准配置
        #region 点检相关


        /// <summary>
        /// 查询点检标准
        /// </summary>
        /// <param name="checkstandcode"></param>
        /// <param name="checkstandname"></param>
        /// <param name="checkcontr"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckStandArdSearch(string checkstandcode, string checkstandname, string checkcontr, int startNum, int endNum, string prop, string order)
        {

            return DeviceManagerDAL.DeviceCheckStandArdSearch(checkstandcode, checkstandname, checkcontr, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 查询点检项目
        /// </summary>
        /// <returns></returns>
        public static ToMessage DeviceCheckItemSelect()
        {

            return DeviceManagerDAL.DeviceCheckItemSelect();
        }


        /// <summary>
        /// 查询点检标准量
        /// </summary>
        /// <param name="checkstand_code"></param>
        /// <returns></returns>
        public static ToMessage ViewDeviceCheckStanedSearch(string checkstand_code)
        {

            return DeviceManagerDAL.ViewDeviceCheckStanedSearch(checkstand_code);
        }
        /// <summary>
        /// 新增和修改
        /// </summary>
        /// <param name="opertype"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceCheckStandArd(string opertype, RoutEdit json, string username)
        {

            // The check standard and its items are sent together as one RoutEdit body, and
            // opertype chooses insert or update.
            return DeviceManagerDAL.AddUpdateDeviceCheckStandArd(opertype, json, username);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="checkstand_code"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceCheckStaned(string checkstand_code)
        {

            return DeviceManagerDAL.DeleteDeviceCheckStaned(checkstand_code);
        }

        /// <summary>
        /// 查询已关联的设备
        /// </summary>
        /// <param name="checkstand_code"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckStanedAssociationEqp(string checkstand_code)
        {

            return DeviceManagerDAL.DeviceCheckStanedAssociationEqp(checkstand_code);
        }
        /// <summary>
        /// 设备点检标准关联点检设备
        /// </summary>
        /// <param name="checkstand_code"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveDeviceCheckStanedAssociationEqp(string checkstand_code, string username, List<ObjectData> json)
        {

            // Links the listed equipment to a check standard. An empty list is forwarded
            // unchanged.
            return DeviceManagerDAL.SaveDeviceCheckStanedAssociationEqp(checkstand_code, username, json);
        }
        #endregion
        #endregion
        #region 设备保养标准配置
        #region 保养相关


        /// <summary>
        /// 查询保养标准
        /// </summary>
        /// <param name="repairstandcode"></param>
        /// <param name="repairstandname"></param>
        /// <param name="repairstanddescr"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairStandArdSearch(string repairstandcode, string repairstandname, string repairstanddescr, int startNum, int endNum, string prop, string order)
        {

            return DeviceManagerDAL.DeviceRepairStandArdSearch(repairstandcode, repairstandname, repairstanddescr, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 查询保养项目
        /// </summary>
        /// <returns></returns>
        public static ToMessage DeviceRepairItemSelect()
        {

            return DeviceManagerDAL.DeviceRepairItemSelect();
        }


        /// <summary>
        /// 查询保养标准量
        /// </summary>
        /// <param name="repairstand_code"></param>
        /// <returns></returns>
        public static ToMessage ViewDeviceRepairStanedSearch(string repairstand_code)
        {

            return DeviceManagerDAL.ViewDeviceRepairStanedSearch(repairstand_code);
        }
        /// <summary>
        /// 新增和修改
        /// </summary>
        /// <param name="opertype"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDeviceRepairStandArd(string opertype, EqpRepair json, string username)
        {

            // Mirrors the check standard save, but with an EqpRepair body.
            return DeviceManagerDAL.AddUpdateDeviceRepairStandArd(opertype, json, username);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="repairstand_code"></param>
        /// <returns></returns>
        public static ToMessage DeleteDeviceRepairStaned(string repairstand_code)
        {

            return DeviceManagerDAL.DeleteDeviceRepairStaned(repairstand_code);
        }

        /// <summary>
        /// 查询已关联的设备
        /// </summary>
        /// <param name="repairstand_code"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairStanedAssociationEqp(string repairstand_code)
        {

            return DeviceManagerDAL.DeviceRepairStanedAssociationEqp(repairstand_code);
        }
        /// <summary>
        /// 设备保养标准关联保养设备
        /// </summary>
        /// <param name="repairstand_code"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveDeviceRepairStanedAssociationEqp(string repairstand_code, string username, List<ObjectData> json)
        {

            // Links the listed equipment to a maintenance standard, in the same way as the check
            // standard link.
            return DeviceManagerDAL.SaveDeviceRepairStanedAssociationEqp(repairstand_code, username, json);
        }
        #endregion
        #endregion



        #region 设备点检统计
        /// <summary>
        /// 查询设备点检统计
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="stanedname"></param>
        /// <param name="checkuser"></param>
        /// <param name="checkopendate"></param>
        /// <param name="checkclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckTakeSearch(string wkshopcode, string eqpcode, string eqpname, string stanedname, string checkuser, string checkopendate, string checkclosedate, int startNum, int endNum, string prop, string order)
        {
            // Date bounds are passed as strings, so their format must match whatever the DAL
            // expects.
            return DeviceManagerDAL.DeviceCheckTakeSearch(wkshopcode, eqpcode, eqpname, stanedname, checkuser, checkopendate, checkclosedate, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 点检统计通过点检单查询点检子单
        /// </summary>
        /// <param name="djwo"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckSubTakeSearch(string djwo)
        {
            return DeviceManagerDAL.DeviceCheckSubTakeSearch(djwo);
        }


        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="stanedname"></param>
        /// <param name="checkuser"></param>
        /// <param name="checkopendate"></param>
        /// <param name="checkclosedate"></param>
        /// <returns></returns>
        public static ToMessage DeviceCheckTakeOutExcel(string wkshopcode, string eqpcode, string eqpname, string stanedname, string checkuser, string checkopendate, string checkclosedate)
        {
            // Uses the same filters as the paged query but without paging, so the export covers
            // every matching row.
            return DeviceManagerDAL.DeviceCheckTakeOutExcel(wkshopcode, eqpcode, eqpname, stanedname, checkuser, checkopendate, checkclosedate);
        }
        #endregion
        #region 设备维修统计
        /// <summary>
        /// 查询设备维修统计
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="stanedname"></param>
        /// <param name="repairuser"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="repairresult"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairTakeSearch(string wkshopcode, string eqpcode, string eqpname, string stanedname, string repairuser, string repairopendate, string repairclosedate, string repairresult, int startNum, int endNum, string prop, string order)
        {
            // The extra repairresult argument is the filter that repair statistics add on top of
            // those used for check statistics above.
            return DeviceManagerDAL.DeviceRepairTakeSearch(wkshopcode, eqpcode, eqpname, stanedname, repairuser, repairopendate, repairclosedate, repairresult, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 点检统计通过维修单查询点检子单
        /// </summary>
        /// <param name="bywo"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairSubTakeSearch(string bywo)
        {
            return DeviceManagerDAL.DeviceRepairSubTakeSearch(bywo);
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="stanedname"></param>
        /// <param name="repairuser"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="repairresult"></param>
        /// <returns></returns>
        public static ToMessage DeviceRepairTakeOutExcel(string wkshopcode, string eqpcode, string eqpname, string stanedname, string repairuser, string repairopendate, string repairclosedate, string repairresult)
        {
            // Uses the same filters as the repair statistics query, without paging.
            return DeviceManagerDAL.DeviceRepairTakeOutExcel(wkshopcode, eqpcode, eqpname, stanedname, repairuser, repairopendate, repairclosedate, repairresult);
        }
        #endregion

        #region 设备维修修理
        /// <summary>
        /// 查询设备维修统计
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="reportuser"></param>
        /// <param name="repairuser"></param>
        /// <param name="vrifcatuser"></param>
        /// <param name="reportopendate"></param>
        /// <param name="reportclosedate"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="vrifcatopendate"></param>
        /// <param name="vrifcatclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DeviceUpdateSearch(string wkshopcode, string eqpcode, string eqpname, string reportuser, string repairuser, string vrifcatuser, string reportopendate, string reportclosedate, string repairopendate, string repairclosedate, string vrifcatopendate, string vrifcatclosedate, int startNum, int endNum, string prop, string order)
        {
            // Each of the three stages (report, repair and verification) has its own user filter
            // and its own date range, all forwarded positionally.
            return DeviceManagerDAL.DeviceUpdateSearch(wkshopcode, eqpcode, eqpname, reportuser, repairuser, vrifcatuser, reportopendate, reportclosedate, repairopendate, repairclosedate, vrifcatopendate, vrifcatclosedate, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 查询设备维修明细
        /// </summary>
        /// <param name="repair_code"></param>
        /// <returns></returns>
        public static ToMessage DeviceUpdateSubSearch(string repair_code)
        {
            return DeviceManagerDAL.DeviceUpdateSubSearch(repair_code);
        }


        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="wkshopcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="eqpname"></param>
        /// <param name="reportuser"></param>
        /// <param name="repairuser"></param>
        /// <param name="vrifcatuser"></param>
        /// <param name="reportopendate"></param>
        /// <param name="reportclosedate"></param>
        /// <param name="repairopendate"></param>
        /// <param name="repairclosedate"></param>
        /// <param name="vrifcatopendate"></param>
        /// <param name="vrifcatclosedate"></param>
        /// <returns></returns>
        public static ToMessage DeviceUpdateOutExcel(string wkshopcode, string eqpcode, string eqpname, string reportuser, string repairuser, string vrifcatuser, string reportopendate, string reportclosedate, string repairopendate, string repairclosedate, string vrifcatopendate, string vrifcatclosedate)
        {
            // Same twelve filters as the repair search, without paging.
            return DeviceManagerDAL.DeviceUpdateOutExcel(wkshopcode, eqpcode, eqpname, reportuser, repairuser, vrifcatuser, reportopendate, reportclosedate, repairopendate, repairclosedate, vrifcatopendate, vrifcatclosedate);
        }

        #endregion
    }
}
