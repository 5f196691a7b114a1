/*
 * Triggers ERP-to-MES base data synchronisation through POST endpoints under api/ErpSyncMes,
 * covering units, item classes, items, warehouse locations, partners and production orders. Each
 * action takes no body, calls the matching static ErpSyncMesBLL method and returns the resulting
 * ToMessage as JSON. Some actions also pass along the operator number read from the "admin"
 * cookie.
 */
using System.Net.Http;
using System.Web.Http;
using VueWebApi.DLL;
using VueWebApi.DLL.BLL;
using VueWebApi.Models;
using VueWebApi.Tools;
namespace VueWebApi.Controllers
{
    [ControllerGroup("ERP基础数据同步", "在线接口")]
    [RoutePrefix("api/ErpSyncMes")]
    [ChannelActionFilter]
    public class ErpSyncMesController : ApiController
    {
        /// <summary>
        /// Holds the result of the current action's BLL call, and that result is what gets
        /// returned.
        /// </summary>
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();
        #region 计量单位接口同步
        /// <summary>
        /// 计量单位接口同步
        /// </summary>
        [Route("SeaveSearchUnit")]
        [HttpPost]
        public HttpResponseMessage SeaveSearchUnit()
        {

            // Requires the "admin" cookie; its value is recorded as the operator running the sync.
            string userNo = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ErpSyncMesBLL.SeaveSearchUnit(userNo);
            return TJson.toJson(mes);
        }
        #endregion

        #region 料号类型
        /// <summary>
        /// 料号类型接口同步
        /// </summary>
        [Route("SeaveSearchInventoryClass")]
        [HttpPost]
        public HttpResponseMessage SeaveSearchInventoryClass()
        {
            
            // Unlike the unit sync, this call passes no operator number and does not read the
            // cookie.
            mes = ErpSyncMesBLL.SeaveSearchInventoryClass();
            return TJson.toJson(mes);
        }
        #endregion

        #region 料品资料
        /// <summary>
        /// 料品资料接口同步
        /// </summary>
        [Route("SeaveSearchInventory")]
        [HttpPost]
        public HttpResponseMessage SeaveSearchInventory()
        {

            // The cookie value becomes the operator for the item sync.
            string userNo = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = ErpSyncMesBLL.SeaveSearchInventory(userNo);
            return TJson.toJson(mes);
        }
        #endregion

        #region 仓库库位
        /// <summary>
        /// 仓库库位接口同步
        /// </summary>
        [Route("SeaveSearchWhareHouseLocation")]
        [HttpPost]
        public HttpResponseMessage SeaveSearchWhareHouseLocation()
        {
            string userNo = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The warehouse and location sync receives the operator number the same way.
            mes = ErpSyncMesBLL.SeaveSearchWhareHouseLocation(userNo);
            return TJson.toJson(mes);
        }
        #endregion

        #region 业务伙伴
        /// <summary>
        /// 业务伙伴接口同步
        /// </summary>
        [Route("SeaveSearchPartner")]
        [HttpPost]
        public HttpResponseMessage SeaveSearchPartner()
        {
            string userNo = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The partner sync receives the operator number read from the cookie.
            mes = ErpSyncMesBLL.SeaveSearchPartner(userNo);
            return TJson.toJson(mes);
        }
        #endregion

        #region 工单
        /// <summary>
        /// 生产工单接口同步
        /// </summary>
        [Route("SeaveSearchErpOrder")]
        [HttpPost]
        public HttpResponseMessage SeaveSearchErpOrder()
        {
            // The production order sync takes no arguments at all.
            mes = ErpSyncMesBLL.SeaveSearchErpOrder();
            return TJson.toJson(mes);
        }
        #endregion
    }
}
