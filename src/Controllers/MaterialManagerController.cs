/*
 * Exposes create, update, search and delete endpoints for warehouses and storage locations. Each
 * action forwards to MaterialManagerBLL and serializes the ToMessage it returns, and the
 * ChannelActionFilter on the class applies to every action. Search actions turn page and rows into
 * an inclusive row range. Add/update actions read their fields from a JSON body and take
 * createuser from the admin cookie, and deletes are keyed by code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.ModelBinding;
using VueWebApi.DLL.BLL;
using VueWebApi.Tools;

namespace VueWebApi.Controllers
{
    [RoutePrefix("api/MaterialManager")]
    [ControllerGroup("物料管理", "在线接口")]
    [ChannelActionFilter]
    public class MaterialManagerController : ApiController
    {
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();

        #region 仓库接口方法

        [Route("WareHouseDefSearch")]
        [HttpGet]
        public HttpResponseMessage WareHouseDefSearch(string warehousecode = null, string warehousename = null, string description = null, string createuser = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Turns a 1-based page into an inclusive row range: page 3 with rows 20 gives rows 41
            // to 60. With the defaults page 0 and rows 0, the bounds are 1 and 0.
            int pageStart = rows * (page - 1) + 1;
            int pageEnd = rows * page;
            mes = MaterialManagerBLL.WareHouseDefSearch(warehousecode, warehousename, description, createuser, pageStart, pageEnd, prop, order);
            return TJson.toJson(mes);
        }

        [Route("AddUpdateWareHouseDef")]
        [HttpPost]
        public HttpResponseMessage AddUpdateWareHouseDef([FromBody] JObject obj)
        {
            // Every listed key must be present in the body, since ToString on a missing JObject
            // property throws. OperType goes to MaterialManagerBLL unchanged.
            string id = obj["id"].ToString();
            string warehousecode = obj["warehousecode"].ToString();
            string warehousename = obj["warehousename"].ToString();
            string description = obj["description"].ToString();
            // The creating user is read from the admin cookie, not from the body, and a missing
            // cookie throws here.
            string createuser = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string OperType = obj["OperType"].ToString();
            mes = MaterialManagerBLL.AddUpdateWareHouseDef(id, warehousecode, warehousename, description, createuser, OperType);
            return TJson.toJson(mes);
        }

        [Route("DeleteWareHouseDef")]
        [HttpPost]
        public HttpResponseMessage DeleteWareHouseDef(string warehousecode)
        {
            // Deletion is keyed by warehousecode alone.
            mes = MaterialManagerBLL.DeleteWareHouseDef(warehousecode);
            return TJson.toJson(mes);
        }
        #endregion

        #region 库位接口方法

        [Route("WareHouseSelect")]
        [HttpGet]
        public HttpResponseMessage WareHouseSelect()
        {
            // Within this controller only this action catches its own exceptions and turns them
            // into a 300 reply.
            try
            {
                mes = MaterialManagerBLL.WareHouseSelect();
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.Message = ex.Message;
            }
            return TJson.toJson(mes);
        }

        [Route("StorageDefSearch")]
        [HttpGet]
        public HttpResponseMessage StorageDefSearch(string storagecode = null, string storagename = null, string description = null, string createuser = null, string stockcode = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same page-to-range conversion as WareHouseDefSearch, with stockcode forwarded
            // alongside the other filters.
            int pageStart = rows * (page - 1) + 1;
            int pageEnd = rows * page;
            mes = MaterialManagerBLL.StorageDefSearch(storagecode, storagename, description, createuser, stockcode, pageStart, pageEnd, prop, order);
            return TJson.toJson(mes);
        }

        [Route("AddUpdateStorageDef")]
        [HttpPost]
        public HttpResponseMessage AddUpdateStorageDef([FromBody] JObject obj)
        {
            // Same body rules as AddUpdateWareHouseDef, with stockcode as an additional required
            // key.
            string id = obj["id"].ToString();
            string storagecode = obj["storagecode"].ToString();
            string storagename = obj["storagename"].ToString();
            string description = obj["description"].ToString();
            string stockcode = obj["stockcode"].ToString();
            string createuser = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            string OperType = obj["OperType"].ToString();
            mes = MaterialManagerBLL.AddUpdateStorageDef(id, storagecode, storagename, description, stockcode, createuser, OperType);
            return TJson.toJson(mes);
        }

        [Route("DeleteStorageDef")]
        [HttpPost]
        public HttpResponseMessage DeleteStorageDef(string storagecode)
        {
            mes = MaterialManagerBLL.DeleteStorageDef(storagecode);
            return TJson.toJson(mes);
        }
        #endregion
    }
}
