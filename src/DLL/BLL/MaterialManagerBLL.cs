using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Facade for warehouse and bin definitions; all validation and duplicate checks are left to
    /// MaterialManagerDAL.
    /// </summary>
    public class MaterialManagerBLL
    {
        #region 仓库定义

        /// <summary>
        /// 仓库定义查询
        /// </summary>
        /// <param name="warehousecode"></param>
        /// <param name="warehousename"></param>
        /// <param name="description"></param>
        /// <param name="createuser"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage WareHouseDefSearch(string warehousecode, string warehousename, string description, string createuser, int startNum, int endNum, string prop, string order)
        {
            // startNum and endNum bound the page window, while prop and order name the sort column
            // and direction; all are forwarded as given.
            return MaterialManagerDAL.WareHouseDefSearch(warehousecode, warehousename, description, createuser, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 新建仓库定义
        /// </summary>
        /// <param name="warehouseid"></param>
        /// <param name="warehousecode"></param>
        /// <param name="warehousename"></param>
        /// <param name="description"></param>
        /// <param name="username"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateWareHouseDef(string warehouseid, string warehousecode, string warehousename, string description, string username, string operType)
        {
            // A single entry point handles both create and update, and operType tells the data
            // layer which one to run, so warehouseid matters only when updating.
            return MaterialManagerDAL.AddUpdateWareHouseDef(warehouseid, warehousecode, warehousename, description, username, operType);
        }

        /// <summary>
        /// 删除当前仓库定义
        /// </summary>
        /// <param name="warehousecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteWareHouseDef(string warehousecode)
        {
            // Deletion is keyed by warehousecode, not by id, so the code has to identify a single
            // warehouse.
            return MaterialManagerDAL.DeleteWareHouseDef(warehousecode);
        }

        /// <summary>
        /// 新建仓位定义下拉查询仓库
        /// </summary>
        /// <returns></returns>
        public static ToMessage WareHouseSelect()
        {
            // Fills the warehouse drop-down on the bin form, so it has to list the codes that
            // AddUpdateStorageDef accepts as stockcode.
            return MaterialManagerDAL.WareHouseSelect();
        }
        #endregion

        #region 仓位定义

        /// <summary>
        /// 仓位定义查询
        /// </summary>
        /// <param name="storagecode"></param>
        /// <param name="storagename"></param>
        /// <param name="description"></param>
        /// <param name="createuser"></param>
        /// <param name="stockcode"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage StorageDefSearch(string storagecode, string storagename, string description, string createuser, string stockcode, int startNum, int endNum, string prop, string order)
        {
            // stockcode limits the results to bins in one warehouse; the paging and sort arguments
            // work as they do in WareHouseDefSearch.
            return MaterialManagerDAL.StorageDefSearch(storagecode, storagename, description, createuser, stockcode, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 保存仓位定义
        /// </summary>
        /// <param name="storageid"></param>
        /// <param name="storagecode"></param>
        /// <param name="storagename"></param>
        /// <param name="description"></param>
        /// <param name="stockcode"></param>
        /// <param name="username"></param>
        /// <param name="operType"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateStorageDef(string storageid, string storagecode, string storagename, string description, string stockcode, string username, string operType)
        {
            // Insert or update is chosen by operType, as for warehouses; stockcode links the bin
            // to its parent warehouse.
            return MaterialManagerDAL.AddUpdateStorageDef(storageid, storagecode, storagename, description, stockcode, username, operType);
        }

        /// <summary>
        /// 删除当前仓位信息
        /// </summary>
        /// <param name="storagecode"></param>
        /// <returns></returns>
        public static ToMessage DeleteStorageDef(string storagecode)
        {
            // Deletion is keyed by storagecode alone.
            return MaterialManagerDAL.DeleteStorageDef(storagecode);
        }
        #endregion
    }
}
