/*
 * Every method here calls the ErpSyncMesDAL method of the same name and returns its ToMessage
 * unchanged, with no checks or logic added, so any behaviour of a sync lives in the data layer.
 */
using System.Web;
using VueWebApi.DLL.DAL;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    public class ErpSyncMesBLL
    {
        /// <summary>
        /// 保存计价单位基础数据
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage SeaveSearchUnit(string username)
        {
            return ErpSyncMesDAL.SeaveSearchUnit(username);
        }

        /// <summary>
        /// 保存存货分类
        /// </summary>
        /// <returns></returns>
        public static ToMessage SeaveSearchInventoryClass()
        {
            // The inventory class save takes no username, unlike the unit, inventory, location and
            // partner saves, so no caller name reaches the data layer for this sync.
            return ErpSyncMesDAL.SeaveSearchInventoryClass();
        }

        /// <summary>
        /// 保存存货信息
        /// </summary>
        /// <returns></returns>
        public static ToMessage SeaveSearchInventory(string username)
        {
            return ErpSyncMesDAL.SeaveSearchInventory(username);
        }

        /// <summary>
        /// 保存库位基础数据
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage SeaveSearchWhareHouseLocation(string username)
        {
            return ErpSyncMesDAL.SeaveSearchWhareHouseLocation(username);
        }
        /// <summary>
        /// 保存往来单位基础数据
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage SeaveSearchPartner(string username)
        {
            return ErpSyncMesDAL.SeaveSearchPartner(username);
        }
        /// <summary>
        /// 保存生产订单
        /// </summary>
        /// <returns></returns>
        public static ToMessage SeaveSearchErpOrder()
        {
            // Like the inventory class save, the order save passes no username on.
            return ErpSyncMesDAL.SeaveSearchErpOrder();
        }
    }
}
