/*
 * Serves dashboard screen data by forwarding each call unchanged to the matching static method of
 * KanBanManagerentDAL and returning its ToMessage result. The class has no fields or state, so its
 * methods can be called in any order and independently of one another. Querying, filtering and
 * error reporting all happen in the DAL, and no input is checked here.
 */
using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    public class KanBanManagerentBLL
    {
        #region 工厂看板 全部内容查询

        /// <summary>
        /// 班组查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage ShopSearch()
        {
            // Takes no parameters, so the result depends only on what the DAL reads.
            return KanBanManagerentDAL.ShopSearch();
        }

        /// <summary>
        /// 左上查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage LineSearchTopLeftData(string shopcode)
        {
            // shopcode is passed as given, so a null or empty value reaches the DAL unchanged and
            // the DAL decides how to handle it.
            return KanBanManagerentDAL.LineSearchTopLeftData(shopcode);
        }

        /// <summary>
        /// 左下查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage LineSearchBottomLeftData(string shopcode)
        {
            // Works the same way as the top-left query; the DAL alone decides which rows belong to
            // the bottom-left panel.
            return KanBanManagerentDAL.LineSearchBottomLeftData(shopcode);
        }

        /// <summary>
        /// 右上查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage LineSearchTopRightData(string shopcode)
        {
            return KanBanManagerentDAL.LineSearchTopRightData(shopcode);
        }

        /// <summary>
        /// 右下查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage LineSearchBottomRightData(string shopcode)
        {
            // All four corner queries take the same shopcode argument. Passing one code to each
            // keeps every panel of a screen on the same shop.
            return KanBanManagerentDAL.LineSearchBottomRightData(shopcode);
        }

        #endregion

        #region 采购大屏数据查询

        /// <summary>
        /// 采购左上角数据查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage PurchaseLeftTop()
        {
            // The purchase queries take no arguments, so each call returns whatever the DAL
            // currently reads, with no per-shop filtering.
            return KanBanManagerentDAL.PurchaseLeftTop();
        }


        /// <summary>
        /// 采购左下角数据查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage PurchaseLeftBottom()
        {
            return KanBanManagerentDAL.PurchaseLeftBottom();
        }


        /// <summary>
        /// 采购右侧数据查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage PurchaseRight()
        {
            return KanBanManagerentDAL.PurchaseRight();
        }

        #endregion

        #region 工厂报工数据
        /// <summary>
        /// 仓库大屏左上数据查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage WareHouseTopLeftData()
        {
            // Like the purchase queries, the warehouse panel queries take no shop code.
            return KanBanManagerentDAL.WareHouseTopLeftData();
        }

        /// <summary>
        /// 仓库大屏左下数据查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage WareHouseTopBottomData()
        { 
            return KanBanManagerentDAL.WareHouseTopBottomData(); 
        }

        /// <summary>
        /// 仓库大屏右上数据查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage WareHouseRightTopData()
        {
            return KanBanManagerentDAL.WareHouseRightTopData();
        }

        /// <summary>
        /// 仓库大屏右下数据查询
        /// </summary>
        /// <returns></returns>
        public static ToMessage WareHouseRightBottomData()
        {
            return KanBanManagerentDAL.WareHouseRightBottomData();
        }

        /// <summary>
        /// 工厂报工数据
        /// </summary>
        /// <returns></returns>
        public static ToMessage WkspReportNotice(string shopcode)
        {
            // Unlike the other methods in this region, this one takes a shopcode, which is
            // forwarded unchanged to the DAL.
            return KanBanManagerentDAL.WkspReportNotice(shopcode);
        }
        #endregion
    }
}
