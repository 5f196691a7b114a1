using System.Collections.Generic;
using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Every method forwards its arguments to ProductModelDAL in the same order and returns its
    /// ToMessage unchanged. Nothing is validated, converted or caught here. Most parameters are
    /// strings, so a reorder between this layer and the DAL still compiles; keep each call in step
    /// with the DAL signature.
    /// </summary>
    public class ProductModelBLL
    {
        /// <summary>
        /// 库存类型查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage StockTypeSelect()
        {
            return ProductModelDAL.StockTypeSelect();
        }

        /// <summary>
        /// 物料类型查询
        /// </summary>
        /// <param name="materialtypecode"></param>
        /// <param name="materialtypename"></param>
        /// <param name="stocktypecode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage MaterialTypeSearch(string materialtypecode, string materialtypename, string stocktypecode, int startNum, int endNum, string prop, string order)
        {
            // startNum and endNum are row bounds passed as given. This layer checks neither
            // startNum <= endNum nor the prop and order values.
            return ProductModelDAL.MaterialTypeSearch(materialtypecode, materialtypename, stocktypecode, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 添加修改物料类型
        /// </summary>
        /// <param name="materialtypeid"></param>
        /// <param name="materialtypecode"></param>
        /// <param name="materialtypename"></param>
        /// <param name="stocktypecode"></param>
        /// <param name="username"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateMaterialType(string materialtypeid, string materialtypecode, string materialtypename, string stocktypecode, string username,string operType)
        {
            // One entry point serves both add and update. operType is not inspected here, and
            // materialtypeid is forwarded even when it is unused by the caller.
            return ProductModelDAL.AddUpdateMaterialType(materialtypeid, materialtypecode, materialtypename, stocktypecode, username,operType);
        }

        /// <summary>
        /// 删除物料类型
        /// </summary>
        /// <param name="materialtypecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteMaterialType(string materialtypecode)
        {
            // Deletes by materialtypecode alone; no reference check is made before forwarding.
            return ProductModelDAL.DeleteMaterialType(materialtypecode);
        }

        /// <summary>
        /// 单位查询
        /// </summary>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage UomSearch(int startNum, int endNum, string prop, string order)
        {
            return ProductModelDAL.UomSearch(startNum, endNum, prop, order);
        }

        /// <summary>
        /// 添加修改单位
        /// </summary>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage UomAdd(string username, List<Uom> json)
        {
            // The list is passed to the DAL as the same reference; null or empty lists are not
            // filtered here.
            return ProductModelDAL.UomAdd(username, json);
        }

        /// <summary>
        /// 删除单位
        /// </summary>
        /// <param name="uomcode"></param>
        /// <returns></returns>
        public static ToMessage UomDelete(string uomcode)
        {
            return ProductModelDAL.UomDelete(uomcode);
        }

        /// <summary>
        /// 库存类型查询物料类型下拉列表
        /// </summary>
        /// <param name="stocktypecode"></param>
        /// <returns></returns>
        public static ToMessage StockTypeSelectMaterialType(string stocktypecode)
        {
            // stocktypecode narrows the dropdown; null or "" is forwarded unchanged.
            return ProductModelDAL.StockTypeSelectMaterialType(stocktypecode);
        }

        /// <summary>
        /// 单位查询下拉列表
        /// </summary>
        /// <returns></returns>
        public static ToMessage UomSelect()
        {
            return ProductModelDAL.UomSelect();
        }

        /// <summary>
        /// 库存档案查询
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partspec"></param>
        /// <param name="stocktypecode"></param>
        /// <param name="materialtypecode"></param>
        /// <param name="storehousecode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage InventoryFileSelect(string partcode, string partname, string partspec, string stocktypecode, string materialtypecode, string storehousecode, int startNum, int endNum, string prop, string order)
        {
            // Six string filters come before the bounds. Empty or null filters go through as
            // given, and how they are treated is decided below this layer.
            return ProductModelDAL.InventoryFileSelect(partcode, partname, partspec, stocktypecode, materialtypecode, storehousecode, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 添加修改库存档案
        /// </summary>
        /// <param name="materialid"></param>
        /// <param name="materialcode"></param>
        /// <param name="materialname"></param>
        /// <param name="materialspec"></param>
        /// <param name="uomcode"></param>
        /// <param name="warehousecode"></param>
        /// <param name="stocktypecode"></param>
        /// <param name="materialtypecode"></param>
        /// <param name="minstockqty"></param>
        /// <param name="maxstockqty"></param>
        /// <param name="username"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateInventoryFile(string materialid, string materialcode, string materialname, string materialspec, string uomcode, string warehousecode, string stocktypecode, string materialtypecode, string minstockqty, string maxstockqty, string username, string operType)
        {
            // minstockqty and maxstockqty stay strings, with no parsing and no min-versus-max
            // comparison here. With ten string parameters in a row, swapping warehousecode and
            // stocktypecode would compile silently.
            return ProductModelDAL.AddUpdateInventoryFile(materialid, materialcode, materialname, materialspec, uomcode, warehousecode, stocktypecode, materialtypecode, minstockqty, maxstockqty, username, operType);
        }

        /// <summary>
        /// 删除库存档案
        /// </summary>
        /// <param name="materialcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteInventoryFile(string materialcode)
        {
            return ProductModelDAL.DeleteInventoryFile(materialcode);
        }

        /// <summary>
        /// 产品关联工艺路线查询
        /// </summary>
        /// <param name="partcode"></param>
        /// <returns></returns>
        public static ToMessage InventoryFileAssociationRoute(string partcode)
        {
            // partcode is the only key for the route lookup and is not trimmed or checked here.
            return ProductModelDAL.InventoryFileAssociationRoute(partcode);
        }

        /// <summary>
        /// 保存关联工艺路线
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="defaultroute_code"></param>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveInventoryFile(string partcode, string defaultroute_code, string username, List<ObjectData> json)
        {
            // defaultroute_code and the json list go together in one call. The list is not checked
            // here for containing the default route.
            return ProductModelDAL.SaveInventoryFile(partcode, defaultroute_code, username, json);
        }

        /// <summary>
        /// BOM母件查询
        /// </summary>
        /// <param name="parentpartcode"></param>
        /// <param name="parentpartname"></param>
        /// <param name="parentpartspec"></param>
        /// <param name="parttype"></param>
        /// <param name="status"></param>
        /// <param name="version"></param>
        /// <param name="createusername"></param>
        /// <param name="createopendate"></param>
        /// <param name="createclosedate"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage BoIventorySelect(string parentpartcode, string parentpartname, string parentpartspec, string parttype, string status, string version, string createusername, string createopendate, string createclosedate, int startNum, int endNum, string prop, string order)
        {
            // createopendate and createclosedate arrive as two separate strings, unlike the single
            // "start~end" value split in the report controller.
            return ProductModelDAL.BoIventorySelect(parentpartcode, parentpartname, parentpartspec, parttype, status, version, createusername, createopendate, createclosedate, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 产品BOM清单物料版本查询
        /// </summary>
        /// <param name="parentpartcode"></param>
        /// <returns></returns>
        public static ToMessage MaterielDetailedVsion(string parentpartcode)
        {
            return ProductModelDAL.MaterielDetailedVsion(parentpartcode);
        }

        /// <summary>
        /// 添加修改BOM母件档案
        /// </summary>
        /// <param name="bomid"></param>
        /// <param name="parentpartcode"></param>
        /// <param name="parentpartname"></param>
        /// <param name="parentpartspec"></param>
        /// <param name="status"></param>
        /// <param name="uomcode"></param>
        /// <param name="quantity"></param>
        /// <param name="startdate"></param>
        /// <param name="version"></param>
        /// <param name="username"></param>
        /// <param name="opertype"></param>
        /// <param name="objs"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateBoIventory(string bomid, string parentpartcode, string parentpartname, string parentpartspec, string status, string uomcode, string quantity, string startdate, string version, string username, string opertype, List<BomSub> objs)
        {
            // quantity and startdate stay text. The BomSub rows in objs are forwarded in the same
            // call as the parent fields.
            return ProductModelDAL.AddUpdateBoIventory(bomid, parentpartcode, parentpartname, parentpartspec, status, uomcode, quantity, startdate, version, username, opertype, objs);
        }

        /// <summary>
        /// 产品BOM清单查查
        /// </summary>
        /// <param name="bomid"></param>
        /// <returns></returns>
        public static ToMessage BoIventorySelectView(string bomid)
        {
            // bomid is a string key; no format check is done.
            return ProductModelDAL.BoIventorySelectView(bomid);
        }

        /// <summary>
        /// 删除BOM母件档案
        /// </summary>
        /// <param name="bomid"></param>
        /// <returns></returns>
        public static ToMessage DeleteBoIventory(string bomid)
        {
            // Deletes by bomid, without touching objs or versions here.
            return ProductModelDAL.DeleteBoIventory(bomid);
        }

        /// <summary>
        /// 工序查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage StepSelect()
        {
            return ProductModelDAL.StepSelect();
        }

        /// <summary>
        /// 工艺路线查询
        /// </summary>
        /// <param name="routecode"></param>
        /// <param name="routename"></param>
        /// <param name="description"></param>
        /// <param name="createuser"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage RouteSearch(string routecode, string routename, string description, string createuser, int startNum, int endNum, string prop, string order)
        {
            return ProductModelDAL.RouteSearch(routecode, routename, description, createuser, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 获取工艺路线详情
        /// </summary>
        /// <param name="routecode"></param>
        /// <returns></returns>
        public static ToMessage ViewRoute(string routecode)
        {
            // routecode is the single lookup key for the detail view.
            return ProductModelDAL.ViewRoute(routecode);
        }

        /// <summary>
        /// 添加修改工艺路线
        /// </summary>
        /// <param name="id"></param>
        /// <param name="opertype"></param>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateRoute(string id, string opertype, string username, RoutEdit json)
        {
            // The RoutEdit object is passed as is; id and opertype are not compared with its
            // contents.
            return ProductModelDAL.AddUpdateRoute(id, opertype, username, json);
        }

        /// <summary>
        /// 删除工艺路线
        /// </summary>
        /// <param name="routecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteRoute(string routecode)
        {
            // Deletes by routecode only.
            return ProductModelDAL.DeleteRoute(routecode);
        }

        /// <summary>
        /// 工序档案查询
        /// </summary>
        /// <param name="stepcode"></param>
        /// <param name="stepname"></param>
        /// <param name="enable"></param>
        /// <param name="steptypecode"></param>
        /// <param name="createuser"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage StepSearch(string stepcode, string stepname, string enable, string steptypecode, string createuser, int startNum, int endNum, string prop, string order)
        {
            // enable is a string filter here, not a bool, and sits between stepname and
            // steptypecode.
            return ProductModelDAL.StepSearch(stepcode, stepname, enable, steptypecode, createuser, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 添加修改工序档案
        /// </summary>
        /// <param name="stepid"></param>
        /// <param name="stepcode"></param>
        /// <param name="stepname"></param>
        /// <param name="steptypecode"></param>
        /// <param name="enable"></param>
        /// <param name="description"></param>
        /// <param name="username"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateStep(string stepid, string stepcode, string stepname, string steptypecode, string enable, string description, string username, string operType)
        {
            // In this call, steptypecode comes before enable, which differs from StepSearch where
            // enable precedes steptypecode.
            return ProductModelDAL.AddUpdateStep(stepid, stepcode, stepname, steptypecode, enable, description,username,operType);
        }

        /// <summary>
        /// 删除工序档案
        ///  </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteStep(string stepcode)
        {
            // Deletes by stepcode only.
            return ProductModelDAL.DeleteStep(stepcode);
        }

        /// <summary>
        /// 工序档案关联设备查询
        /// </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        public static ToMessage StepAssociationEqp(string stepcode)
        {
            return ProductModelDAL.StepAssociationEqp(stepcode);
        }

        /// <summary>
        /// 工序关联设备保存
        /// </summary>
        /// <param name="stepcode"></param>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveStepAssociationEqp(string stepcode, string username, List<ObjectData> json)
        {
            // Same shape as SaveInventoryFile: key code, user, then the list, forwarded unchanged.
            return ProductModelDAL.SaveStepAssociationEqp(stepcode, username, json);
        }

        /// <summary>
        /// 工序档案关联不良查询
        /// </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        public static ToMessage StepAssociationDefect(string stepcode)
        {
            return ProductModelDAL.StepAssociationDefect(stepcode);
        }

        /// <summary>
        /// 工序关不良保存
        /// </summary>
        /// <param name="stepcode"></param>
        /// <param name="username"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ToMessage SaveStepAssociationDefect(string stepcode, string username, List<ObjectData> json)
        {
            // Mirrors SaveStepAssociationEqp with the same argument order.
            return ProductModelDAL.SaveStepAssociationDefect(stepcode, username, json);
        }


        /// <summary>
        /// 工序节拍产品下拉查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage PartSelect()
        {
            return ProductModelDAL.PartSelect();
        }

        /// <summary>
        /// 工序节拍产品选择查询
        /// </summary>
        /// <param name="partcode"></param>
        /// <returns></returns>
        public static ToMessage PartSelectRpute(string partcode)
        {
            // partcode selects the routes offered for that product.
            return ProductModelDAL.PartSelectRpute(partcode);
        }

        /// <summary>
        /// 工序节拍产工艺路线选择查询
        /// </summary>
        /// <param name="routecode"></param>
        /// <returns></returns>
        public static ToMessage RouteSelectStep(string routecode)
        {
            // routecode selects the steps offered for that route.
            return ProductModelDAL.RouteSelectStep(routecode);
        }

        /// <summary>
        /// 工序节拍设备下拉查询
        /// </summary>
        /// <param name="stepcode"></param>
        /// <returns></returns>
        public static ToMessage StepSelectEqp(string stepcode)
        {
            return ProductModelDAL.StepSelectEqp(stepcode);
        }

        /// <summary>
        /// 工序节拍查询
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="routecode"></param>
        /// <param name="stepcode"></param>
        /// <param name="steptype"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage StepSelectEqpList(string partcode, string routecode, string stepcode,string steptype, int startNum, int endNum, string prop, string order)
        {
            // steptype follows stepcode; both are strings, so keep the order.
            return ProductModelDAL.StepSelectEqpList(partcode, routecode, stepcode, steptype, startNum, endNum, prop, order);
        }


        /// <summary>
        /// 工序产品节拍查询
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="routecode"></param>
        /// <param name="stepcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage BeatRateSearch(string partcode, string routecode, string stepcode, string eqpcode, int startNum, int endNum, string prop, string order)
        {
            // partcode, routecode, stepcode and eqpcode form the filter in the same order as
            // SaveBeatRate and DeleteBeatRate.
            return ProductModelDAL.BeatRateSearch(partcode, routecode, stepcode, eqpcode, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 保存工序产品节拍
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="routecode"></param>
        /// <param name="stepcode"></param>
        /// <param name="eqpcode"></param>
        /// <param name="wkshopcode"></param>
        /// <param name="eqp_value"></param>
        /// <param name="stand_value"></param>
        /// <param name="cavity_qty"></param>
        /// <param name="unprice"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage SaveBeatRate(string partcode, string routecode, string stepcode, string eqpcode, string wkshopcode,string eqp_value,string stand_value,string cavity_qty, string unprice, string username)
        {
            // eqp_value, stand_value, cavity_qty and unprice are forwarded as text, with no
            // numeric conversion here. The first four codes identify the row.
            return ProductModelDAL.SaveBeatRate(partcode, routecode, stepcode, eqpcode, wkshopcode, eqp_value, stand_value, cavity_qty, unprice, username);
        }

        /// <summary>
        /// 删除工序产品节拍
        /// </summary>
        /// <param name="partcode"></param>
        /// <param name="routecode"></param>
        /// <param name="stepcode"></param>
        /// <param name="eqpcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteBeatRate(string partcode, string routecode, string stepcode, string eqpcode)
        {
            // Uses the same four-part key and order as SaveBeatRate.
            return ProductModelDAL.DeleteBeatRate(partcode, routecode, stepcode, eqpcode);
        }
    }
}
