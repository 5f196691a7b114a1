using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Each method forwards to QualityManagementDAL unchanged, with no checks or exception handling
    /// at this layer.
    /// </summary>
    public class QualityManagementBLL
    {
        /// <summary>
        /// 不良查询
        /// </summary>
        /// <param name="defectcode"></param>
        /// <param name="defectname"></param>
        /// <param name="defectdescr"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage DedectSearch(string defectcode, string defectname, string defectdescr, int startNum, int endNum, string prop, string order)
        {
            // Row bounds and sort values pass through without range or value checks.
            return QualityManagementDAL.DedectSearch(defectcode, defectname, defectdescr, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 添加修改不良
        /// </summary>
        /// <param name="defectcode"></param>
        /// <param name="defectname"></param>
        /// <param name="defectdescr"></param>
        /// <param name="opertype"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateDedect(string defectcode, string defectname, string defectdescr, string opertype,string username)
        {
            // defectcode is the key for both add and update, and opertype is not inspected here.
            return QualityManagementDAL.AddUpdateDedect(defectcode, defectname, defectdescr, opertype, username);
        }

        /// <summary>
        /// 删除不良
        /// </summary>
        /// <param name="defectcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteDedect(string defectcode)
        {
            // Deletes by defectcode only.
            return QualityManagementDAL.DeleteDedect(defectcode);
        }

        /// <summary>
        /// 检验模板查询
        /// </summary>
        /// <param name="stanedcode"></param>
        /// <param name="stanedname"></param>
        /// <param name="staneddescr"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage StepCheckStanedSearch(string stanedcode, string stanedname, string staneddescr, int startNum, int endNum, string prop, string order)
        {
            // Paging arguments come last, after the three text filters, as in DedectSearch.
            return QualityManagementDAL.StepCheckStanedSearch(stanedcode, stanedname, staneddescr, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 检验模板详情
        /// </summary>
        /// <param name="defectcode"></param>
        /// <returns></returns>
        public static ToMessage EditStepCheckStanedSearch(string defectcode)
        {
            return QualityManagementDAL.EditStepCheckStanedSearch(defectcode);
        }

        /// <summary>
        /// 检验项目下拉列表
        /// </summary>
        /// <returns></returns>
        public static ToMessage StepCheckItemSelect()
        {
            return QualityManagementDAL.StepCheckItemSelect();
        }

        /// <summary>
        /// 删除检验模板
        /// </summary>
        /// <param name="stanedcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteStepCheckStaned(string stanedcode)
        {
            return QualityManagementDAL.DeleteStepCheckStaned(stanedcode);
        }

        /// <summary>
        /// 添加修改检验模板
        /// </summary>
        /// <param name="opertype"></param>
        /// <param name="json"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateStepCheckStaned(string opertype, RoutEdit json,string username)
        {
            // Reuses the RoutEdit type. Note that opertype comes first and username last, unlike
            // AddUpdateRoute where username precedes json.
            return QualityManagementDAL.AddUpdateStepCheckStaned(opertype, json, username);
        }

        /// <summary>
        /// 检验项目查询
        /// </summary>
        /// <param name="itemcode"></param>
        /// <param name="itemname"></param>
        /// <param name="itemdescr"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage StepCheckItemSearch(string itemcode, string itemname, string itemdescr, int startNum, int endNum, string prop, string order)
        {
            return QualityManagementDAL.StepCheckItemSearch(itemcode, itemname, itemdescr, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 添加修改检验项目
        /// </summary>
        /// <param name="checkitemcode"></param>
        /// <param name="checkitemname"></param>
        /// <param name="checkitemdescr"></param>
        /// <param name="opertype"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static ToMessage AddUpdateStepCheckItem(string checkitemcode, string checkitemname, string checkitemdescr, string opertype,string username)
        {
            // opertype comes before username, matching AddUpdateDedect.
            return QualityManagementDAL.AddUpdateStepCheckItem(checkitemcode, checkitemname, checkitemdescr,opertype, username);
        }

        /// <summary>
        /// 删除检验项目
        /// </summary>
        /// <param name="checkitemcode"></param>
        /// <returns></returns>
        public static ToMessage DeleteStepCheckItem(string checkitemcode)
        {
            return QualityManagementDAL.DeleteStepCheckItem(checkitemcode);
        }

        /// <summary>
        /// 检验工单查询
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partapec"></param>
        /// <param name="stepname"></param>
        /// <param name="standname"></param>
        /// <param name="checktype"></param>
        /// <param name="checkresult"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage StepCheckTableSearch(string wocode, string partcode, string partname, string partapec, string stepname, string standname, string checktype, string checkresult, int startNum, int endNum, string prop, string order)
        {
            // Eight string filters precede the bounds; partapec is forwarded under that name.
            return QualityManagementDAL.StepCheckTableSearch(wocode, partcode, partname, partapec, stepname, standname, checktype, checkresult, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 检验工单子表查询
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ToMessage StepCheckTableSubSearch(string id)
        {
            // The detail rows are fetched by the parent id as a string.
            return QualityManagementDAL.StepCheckTableSubSearch(id);
        }

        /// <summary>
        /// 检验工单导出Excel
        /// </summary>
        /// <param name="wocode"></param>
        /// <param name="partcode"></param>
        /// <param name="partname"></param>
        /// <param name="partapec"></param>
        /// <param name="stepname"></param>
        /// <param name="standname"></param>
        /// <param name="checktype"></param>
        /// <param name="checkresult"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage StepCheckTableOutExcel(string wocode, string partcode, string partname, string partapec, string stepname, string standname, string checktype, string checkresult, string prop, string order)
        {
            // The export takes prop and order but no startNum or endNum, so no row bounds are
            // applied at this layer.
            return QualityManagementDAL.StepCheckTableOutExcel(wocode, partcode, partname, partapec, stepname, standname, checktype, checkresult, prop, order);
        }
    }
}
