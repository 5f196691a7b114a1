/*
 * Serves the data for the electronic board screens: a workshop list, four line panels and a report
 * notice filtered by shopcode, three purchase panels and four warehouse panels. Every action makes
 * a single call into KanBanManagerentBLL and serializes the ToMessage it returns with
 * TJson.toJson. The controller adds no checks of its own.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.ModelBinding;
using VueWebApi.Tools;
using VueWebApi.DLL.BLL;
using System.Web;

namespace VueWebApi.Controllers
{
    [RoutePrefix("api/KanBanManagerent")]
    [ControllerGroup("电子看板", "在线接口")]
    public class KanBanManagerentController : ApiController
    {
        /// <summary>
        /// Reply holder that each action replaces wholesale with its BLL result.
        /// </summary>
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();

        #region 接口方法

        [Route("ShopSearch")]
        [HttpGet]
        public HttpResponseMessage ShopSearch()
        {
            mes = KanBanManagerentBLL.ShopSearch();
            return TJson.toJson(mes);
        }

        /// <summary>
        /// This action and WkspReportNotice are the POST actions that take a shopcode. As a simple
        /// type without FromBody, shopcode still binds from the query string.
        /// </summary>
        [Route("LineSearchTopLeftData")]
        [HttpPost]
        public HttpResponseMessage LineSearchTopLeftData(string shopcode)
        {
            mes = KanBanManagerentBLL.LineSearchTopLeftData(shopcode);
            return TJson.toJson(mes);
        }


        /// <summary>
        /// shopcode is forwarded unchanged, and the four line panels all share this single filter.
        /// </summary>
        [Route("LineSearchBottomLeftData")]
        [HttpGet]
        public HttpResponseMessage LineSearchBottomLeftData(string shopcode)
        {
            mes = KanBanManagerentBLL.LineSearchBottomLeftData(shopcode);
            return TJson.toJson(mes);
        }


        [Route("LineSearchTopRightData")]
        [HttpGet]
        public HttpResponseMessage LineSearchTopRightData(string shopcode)
        {
            mes = KanBanManagerentBLL.LineSearchTopRightData(shopcode);
            return TJson.toJson(mes);
        }


        [Route("LineSearchBottomRightData")]
        [HttpGet]
        public HttpResponseMessage LineSearchBottomRightData(string shopcode)
        {
            mes = KanBanManagerentBLL.LineSearchBottomRightData(shopcode);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// The purchase and warehouse panels take no parameters, so what they return depends only
        /// on the business layer.
        /// </summary>
        [Route("PurchaseLeftTop")]
        [HttpGet]
        public HttpResponseMessage PurchaseLeftTop()
        {
            mes = KanBanManagerentBLL.PurchaseLeftTop();
            return TJson.toJson(mes);
        }


        [Route("PurchaseLeftBottom")]
        [HttpGet]
        public HttpResponseMessage PurchaseLeftBottom()
        {
            mes = KanBanManagerentBLL.PurchaseLeftBottom();
            return TJson.toJson(mes);
        }

        [Route("PurchaseRight")]
        [HttpGet]
        public HttpResponseMessage PurchaseRight()
        {
            mes = KanBanManagerentBLL.PurchaseRight();
            return TJson.toJson(mes);
        }


        [Route("WareHouseTopLeftData")]
        [HttpGet]
        public HttpResponseMessage WareHouseTopLeftData()
        {
            mes = KanBanManagerentBLL.WareHouseTopLeftData();
            return TJson.toJson(mes);
        }

        [Route("WareHouseTopBottomData")]
        [HttpGet]
        public HttpResponseMessage WareHouseTopBottomData()
        {
            mes = KanBanManagerentBLL.WareHouseTopBottomData();
            return TJson.toJson(mes);
        }

        [Route("WareHouseRightTopData")]
        [HttpGet]
        public HttpResponseMessage WareHouseRightTopData()
        {
            mes = KanBanManagerentBLL.WareHouseRightTopData();
            return TJson.toJson(mes);
        }

        [Route("WareHouseRightBottomData")]
        [HttpGet]
        public HttpResponseMessage WareHouseRightBottomData()
        {
            mes = KanBanManagerentBLL.WareHouseRightBottomData();
            return TJson.toJson(mes);
        }


        /// <summary>
        /// The notice takes the same shopcode filter as the line panels.
        /// </summary>
        [Route("WkspReportNotice")]
        [HttpPost]
        public HttpResponseMessage WkspReportNotice(string shopcode)
        {
            mes = KanBanManagerentBLL.WkspReportNotice(shopcode);
            return TJson.toJson(mes);
        }


        #endregion
    }
}
