/*
 * Exposes the quality-management endpoints under api/QualityManagement: defect codes, in-process
 * check standards and their check items, and check-result lookup and export. Each action collects
 * query parameters, a JSON body or a bound RoutEdit model, and adds a paging row range or the
 * admin cookie value where it needs one. It then calls the matching static QualityManagementBLL
 * method, keeps the returned ToMessage in the mes field and returns it through TJson.toJson.
 * Because ChannelActionFilter sits on the class, it applies to every action in this controller.
 */
using Newtonsoft.Json.Linq;
using VueWebApi.DLL.BLL;
using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;
using NPOI.XSSF.UserModel;

using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// 质量管理-接口
    /// </summary>
    [ControllerGroup("质量管理", "在线接口")]
    [RoutePrefix("api/QualityManagement")]
    [ChannelActionFilter]
    public class QualityManagementController : ApiController
    {
        /// <summary>
        /// Receives the ToMessage of the current action. Each action overwrites it before it is
        /// serialized.
        /// </summary>
        ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();

        /// <summary>
        /// 不良代码查询
        /// </summary>
        /// <param name="defectcode">不良代码</param>
        /// <param name="defectname">不良名称</param>
        /// <param name="defectdescr">不良描述</param>
        /// <returns></returns>
        [Route("DedectSearch")]
        [HttpGet]
        public HttpResponseMessage DedectSearch(string defectcode = null, string defectname = null, string defectdescr = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same paging rule as elsewhere: page 2 with rows 15 gives rows 16 to 30.
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            mes = QualityManagementBLL.DedectSearch(defectcode, defectname, defectdescr, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 新增/修改不良
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Route("AddUpdateDedect")]
        [HttpPost
        ]
        public HttpResponseMessage AddUpdateDedect([FromBody] JObject obj)
        {

            // No id is read here. The body must supply defectcode, defectname, defectdescr and the
            // case-sensitive key OperType.
            string defectcode = obj["defectcode"].ToString();
            string defectname = obj["defectname"].ToString();
            string defectdescr = obj["defectdescr"].ToString();
            string opertype = obj["OperType"].ToString();
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            // The operator from the admin cookie is passed last, after the operation type. This
            // differs from the product-model saves.
            mes = QualityManagementBLL.AddUpdateDedect(defectcode, defectname, defectdescr, opertype, admin);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除不良
        /// </summary>
        /// <param name="defectcode"></param>
        /// <returns></returns>
        [Route("DeleteDedect")]
        [HttpPost]
        public HttpResponseMessage DeleteDedect(string defectcode)
        {

            // defectcode comes from the query string even though the method is POST.
            mes = QualityManagementBLL.DeleteDedect(defectcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 制程检验标准查询
        /// </summary>
        /// <param name="stanedcode">检验标准编码</param>
        /// <param name="stanedname">检验标准名称</param>
        /// <param name="staneddescr">检验标准描述</param>
        /// <returns></returns>
        [Route("StepCheckStanedSearch")]
        [HttpGet]
        public HttpResponseMessage StepCheckStanedSearch(string stanedcode = null, string stanedname = null, string staneddescr = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            // Standard search takes code, name and description filters plus the row range and
            // sort.
            mes = QualityManagementBLL.StepCheckStanedSearch(stanedcode, stanedname, staneddescr, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 编辑制程检验标准
        /// </summary>
        /// <param name="defectcode">不良代码</param>
        /// <returns></returns>
        [Route("EditStepCheckStanedSearch")]
        [HttpPost]
        public HttpResponseMessage EditStepCheckStanedSearch(string defectcode)
        {
            // Although this is a POST, the single defectcode value is bound from the URL and
            // passed on as given.
            mes = QualityManagementBLL.EditStepCheckStanedSearch(defectcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 编辑制程检验标准-检验项查询
        /// </summary>
        [Route("StepCheckItemSelect")]
        [HttpGet]
        public HttpResponseMessage StepCheckItemSelect()
        {
            // Lists check items for the standard editor. No filters or paging are involved.
            mes = QualityManagementBLL.StepCheckItemSelect();
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除制程检验标准
        /// </summary>
        /// <param name="stanedcode"></param>
        /// <returns></returns>
        [Route("DeleteStepCheckStaned")]
        [HttpPost]
        public HttpResponseMessage DeleteStepCheckStaned(string stanedcode)
        {

            // Deletes a standard by stanedcode taken from the query string.
            mes = QualityManagementBLL.DeleteStepCheckStaned(stanedcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 保存制程检验标准
        /// </summary>
        /// <param name="opertype"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        [Route("AddUpdateStepCheckStaned")]
        [HttpPost
        ]
        public HttpResponseMessage AddUpdateStepCheckStaned(string opertype, RoutEdit json)
        {
            // The standard is sent in the body using the RoutEdit model, with opertype in the
            // query string. The operator goes to the BLL last.
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = QualityManagementBLL.AddUpdateStepCheckStaned(opertype, json,admin);
            return TJson.toJson(mes);
        }

        ///------------------------检验项维护-----------------------///
        /// <summary>
        /// 检验项维护查询
        /// </summary>
        /// <param name="itemcode">检验项编码</param>
        /// <param name="itemname">检验项名称</param>
        /// <param name="itemdescr">检验项描述</param>
        /// <returns></returns>
        [Route("StepCheckItemSearch")]
        [HttpGet]
        public HttpResponseMessage StepCheckItemSearch(string itemcode = null, string itemname = null, string itemdescr = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            // Check-item search takes code, name and description filters with the shared row
            // range.
            mes = QualityManagementBLL.StepCheckItemSearch(itemcode, itemname, itemdescr, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 保存检验项维护
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Route("AddUpdateStepCheckItem")]
        [HttpPost
        ]
        public HttpResponseMessage AddUpdateStepCheckItem([FromBody] JObject obj)
        {
            // The body keys are named checkitemcode, checkitemname and checkitemdescr, which
            // differ from the itemcode-style names used by the search. OperType is also required.
            string checkitemcode = obj["checkitemcode"].ToString();
            string checkitemname = obj["checkitemname"].ToString();
            string checkitemdescr = obj["checkitemdescr"].ToString();
            string opertype = obj["OperType"].ToString();
            string admin = HttpContext.Current.Request.Cookies["admin"].Value.ToString();
            mes = QualityManagementBLL.AddUpdateStepCheckItem(checkitemcode, checkitemname, checkitemdescr, opertype,admin);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除检验项维护
        /// </summary>
        /// <param name="checkitemcode"></param>
        /// <returns></returns>
        [Route("DeleteStepCheckItem")]
        [HttpPost]
        public HttpResponseMessage DeleteStepCheckItem(string checkitemcode)
        {

            // Deletes a check item by checkitemcode taken from the query string.
            mes = QualityManagementBLL.DeleteStepCheckItem(checkitemcode);
            return TJson.toJson(mes);
        }



        ///------------------------检验结果查询-----------------------///
        /// <summary>
        /// 检验结果查询
        /// </summary>
        /// <param name="wocode">工单代码</param>
        /// <param name="partcode">产品编码</param>
        /// <param name="partname">产品名称</param>
        /// <param name="partapec">产品规格</param>
        /// <param name="stepname">工序名称</param>
        /// <param name="standname">工序检验标准</param>
        /// <param name="checktype">检验类型</param>
        /// <param name="checkresult">检验结果</param>
        /// <returns></returns>
        [Route("StepCheckTableSearch")]
        [HttpGet]
        public HttpResponseMessage StepCheckTableSearch(string wocode = null, string partcode = null, string partname = null, string partapec = null,
            string stepname = null, string standname = null, string checktype = null, string checkresult = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // The row range is computed the same way as elsewhere, and eight text filters go to
            // the BLL before it.
            int pageSizeStart = rows * (page - 1) + 1;//起始
            int pageSizeEnd = rows * page;
            mes = QualityManagementBLL.StepCheckTableSearch(wocode, partcode, partname, partapec, stepname,
                standname, checktype, checkresult, pageSizeStart, pageSizeEnd, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 查看子界面
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Route("StepCheckTableSubSearch")]
        [HttpGet]
        public HttpResponseMessage StepCheckTableSubSearch(string id)
        {
            // Loads the detail rows of a single check result by its id.
            mes = QualityManagementBLL.StepCheckTableSubSearch(id);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 检验结果导出表格
        /// </summary>
        /// <param name="wocode">工单代码</param>
        /// <param name="partcode">产品编码</param>
        /// <param name="partname">产品名称</param>
        /// <param name="partapec">产品规格</param>
        /// <param name="stepname">工序名称</param>
        /// <param name="standname">工序检验标准</param>
        /// <param name="checktype">检验类型</param>
        /// <param name="checkresult">检验结果</param>
        /// <returns></returns>
        [Route("StepCheckTableOutExcel")]
        [HttpGet]
        public HttpResponseMessage StepCheckTableOutExcel(string wocode = null, string partcode = null, string partname = null, string partapec = null,
            string stepname = null, string standname = null, string checktype = null, string checkresult = null, string prop = null, string order = null)
        {

            // This call takes the same filters as StepCheckTableSearch but no page or rows, so no
            // row range is built. The reply is the usual JSON wrapping of the BLL result.
            mes = QualityManagementBLL.StepCheckTableOutExcel(wocode, partcode, partname, partapec, stepname,
                standname, checktype, checkresult, prop, order);
            return TJson.toJson(mes);
        }
       
    }
}
