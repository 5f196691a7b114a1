/*
 * Handles Excel template downloads and the import of uploaded workbooks. ExcelModelCheck reads the
 * FileCode field and the first posted file, then runs three checks in order: save the file under
 * /InExcel/FileCode/, validate its format through ExcelCheckBLL, and check its content and size.
 * It stops at the first check whose code is "300" and returns the ExcelModelCheck filled so far.
 * ExcelCheckData and ExcelImportSubmit later find the same saved file by FileCode and FileName, so
 * they depend on an earlier upload under those names. ExcelFolder and ExcelFile build every path
 * and throw when the result would leave its base folder.
 */
using Dapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.ModelBinding;
using VueWebApi.DLL.BLL;
using VueWebApi.DLL.Common;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.Controllers
{
    [RoutePrefix("api/ImportExcel")]
    [ControllerGroup("Excel导入模板验证", "在线接口")]
    public class ImportExcelController : ApiController
    {
        #region 下载模板
        /// <summary>
        /// Shared by the check helpers: each sets code and Message on this instance, and ExcelCheck
        /// and ExcelCheckCount may replace it with a business-layer result.
        /// </summary>
        ToMessage mes = new ToMessage();

        [Route("DownLoadExcel")]
        [HttpGet]
        public HttpResponseMessage DownLoadExcel(string FileCode = null) 
        {
            // ExcelData returns the template catalogue, and the filter keeps only entries whose
            // FileCode equals the argument, so a null FileCode matches only entries whose code is
            // null.
            List<ScoreReport> Report = ExcelList.ExcelData(); //下载路径
            Report = Report.Where(s => s.FileCode == FileCode).ToList();
            if (Report.Count == 0)
            {
                mes.code = "300";
                mes.Message = "文件编码不正确！";
                return TJson.toJson(mes);
            }
            // Only the first match is used. The URL is FileIP from configuration, plus /Excel/,
            // plus the name with .xls, so FileName Order gives FileIP/Excel/Order.xls.
            string FileName = Report[0].FileName + ".xls";
            string FilIP = ConfigurationManager.AppSettings["FileIP"];
            string Url = FilIP + "/Excel/" + FileName;
            mes.code = "200";
            mes.data = Url;
            return TJson.toJson(mes);
        }

        #endregion

        #region Excel导入模板
        /// <summary>
        /// Excel导入模板验证+上传
        /// </summary>
        /// <param name="FileCode">编码</param>
        /// <returns></returns>
        [Route("ExcelModelCheck")]
        [HttpPost]
        public HttpResponseMessage ExcelModelCheck()
        {
            // The request indexer returns null when FileCode is in neither the form nor the query,
            // and ToString then throws.
            var FileCode = HttpContext.Current.Request["FileCode"].ToString();

            System.Web.HttpPostedFile files = System.Web.HttpContext.Current.Request.Files[0];

            ExcelModelCheck excel = new ExcelModelCheck();

            Dictionary<object, object> dic = new Dictionary<object, object>();

            // Each step fills its own slot, so the client can tell which step failed from which of
            // json1, json2 and json3 is set with code 300.
            excel.json1 = ExcelCheckUpload(files, FileCode);

            if (excel.json1.code == "300")
            {
                excel.json1 = excel.json1;
                return TJson.toJson(excel);
            }

            excel.json2 = ExcelCheck(files, FileCode);


            if (excel.json2.code == "300")
            {
                excel.json2 = excel.json2;
                return TJson.toJson(excel);
            }

            excel.json3 = ExcelCheckCount(files, FileCode);


            if (excel.json3.code == "300")
            {
                excel.json3 = excel.json3;
                return TJson.toJson(excel);
            }

            // When all three checks pass, every slot holds its step's result.
            return TJson.toJson(excel);
        }


        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns></returns>
        [Route("ExcelCheckUpload")]
        [HttpGet]
        [HiddenApi]
        public ToMessage ExcelCheckUpload(System.Web.HttpPostedFile files, string FileCode = null)
        {
            // Any exception, including the ArgumentException from ExcelFolder or ExcelFile for a
            // bad FileCode or file name, becomes a 300 reply carrying the exception's message.
            try
            {
                //文件的全部名称
                string fileName = Path.GetFileName(files.FileName);
                //文件目录
                string tempPath = ExcelFolder(FileCode);
                //文件后缀
                string fileExtension = Path.GetExtension(fileName);

                //允许上传的文件后缀
                string strEx = ".xls,.xlsx";
                //上传文件要保存的路径
                string path = ExcelFile(tempPath, fileName);

                //格式判断只能上传如下格式，否者提示重新上传
                if (!strEx.Split(',').Contains(fileExtension.ToLower()))
                {
                    // The extension is lowercased first, so .XLSX passes. Only .xls and .xlsx are
                    // accepted, and a rejected upload also removes any earlier file at the target
                    // path.
                    mes.code = "300";
                    mes.Message = "文件类型不对,上传失败！";
                    File.Delete(path);
                    return mes;
                }
                //判断文件夹是否存在，不存在就创建
                if (!Directory.Exists(tempPath))
                {
                    //如果文件夹不存在，创建文件夹
                    Directory.CreateDirectory(tempPath);
                    //新建文件并保存
                    files.SaveAs(path);
                    mes.code = "200";
                    mes.Message = "文件上传成功！";
                }
                else if (Directory.Exists(path))
                {
                    //如果文件夹存在，判断文件是否存在，存在就删除并上传
                    File.Delete(path);
                    //新建文件并保存
                    files.SaveAs(path);
                    mes.code = "200";
                    mes.Message = "文件上传成功！";
                }
                else
                {
                    //文件不存在，直接上传
                    //新建文件并保存
                    files.SaveAs(path);
                    mes.code = "200";
                    mes.Message = "文件上传成功！";
                }
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.Message = ex.Message;
            }
            return mes;
        }

        /// <summary>
        /// excel文件格式的验证
        /// </summary>
        /// <returns></returns>
        [Route("ExcelCheckUpload")]
        [HttpGet]
        [HiddenApi]
        public ToMessage ExcelCheck(System.Web.HttpPostedFile files, string FileCode = null)
        {
            // In the ExcelModelCheck flow the upload step has already created the folder, so the
            // else branch runs and validates the saved file. If the folder is missing, mes is
            // returned unchanged from the previous step.
            try
            {
                //文件的全部名称
                string fileName = Path.GetFileName(files.FileName);
                //文件目录
                string tempPath = ExcelFolder(FileCode);
                //上传文件要保存的路径
                string path = ExcelFile(tempPath, fileName);

                //判断文件夹是否存在，不存在就创建
                if (!Directory.Exists(tempPath))
                {
                    //如果文件夹不存在，创建文件夹
                    Directory.CreateDirectory(tempPath);
                }
                else
                {
                    // ExcelCheckBLL applies the format rules for this FileCode. A 300 result
                    // deletes the saved file, so a rejected upload is not left for ExcelCheckData
                    // to find.
                    mes = ExcelCheckBLL.ExcelCheck(FileCode, path);
                    if (mes.code == "300")
                    {
                        //如果格式不对，就删除刚才保存的文件
                        File.Delete(path);
                        return mes;
                    }
                }

            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.Message = ex.Message;
                return mes;
            }
            return mes;
        }

        /// <summary>
        /// Excel导入文件的验证
        /// </summary>
        /// <param name="FileCode"></param>
        /// <returns></returns>
        [HiddenApi]
        public ToMessage ExcelCheckCount(System.Web.HttpPostedFile files, string FileCode = null)
        {
            //文件的全部名称
            string fileName = Path.GetFileName(files.FileName);
            //文件大小
            int fileSize = files.ContentLength;
            //文件后缀
            string fileExtension = Path.GetExtension(fileName);
            //最大上传10M
            int MaxSize = 10240000;

            //文件目录
            string tempPath = ExcelFolder(FileCode);
            //上传文件要保存的路径
            string path = ExcelFile(tempPath, fileName);

            // The workbook type follows the saved file's extension: HSSF for .xls and XSSF for
            // .xlsx. Any other extension leaves wk null, and the null-conditional lookups below
            // then yield null sheet and row and counts of 0.
            IWorkbook wk;
            DataTable result = new DataTable();
            using (FileStream fs = System.IO.File.OpenRead(path))
            {
                string extension = System.IO.Path.GetExtension(path).ToLower();
                switch (extension)
                {
                    case ".xls":
                        wk = new HSSFWorkbook(fs);
                        break;
                    case ".xlsx":
                        wk = new XSSFWorkbook(fs);
                        break;
                    default:
                        wk = null;
                        break;
                }
            }
            var sheet = wk?.GetSheetAt(0);
            var headerRow = sheet?.GetRow(0);
            int cellCount = headerRow?.LastCellNum ?? 0;
            int rowCount = sheet?.LastRowNum ?? 0;


            //上传文件内容必须存在
            if (!(files != null && (files.ContentLength > 0)))
            {
                mes.code = "300";
                mes.Message = "文件不能为空!";
                File.Delete(path);
                return mes;
            }

            // ExcelCheckCountSum judges the saved file's content. Any 300 result is reported as an
            // empty file, replacing the message it carried.
            mes = ImportExcel.ExcelCheckCountSum(path);

            if (mes.code == "300")
            {
                mes.code = "300";
                mes.Message = "文件不能为空！";
                File.Delete(path);
                return mes;
            }

            else if ((fileSize >= MaxSize))
            {
                // MaxSize is 10,240,000 bytes, and the test is >=, so a file of exactly that size
                // is rejected. This check runs only after the content check passes.
                mes.code = "300";
                mes.Message = "上传文件超过10M，不能上传";
                File.Delete(path);
                return mes;
            }
            mes.code = "200";
            mes.Message = "数据量验证通过";
            return mes;
        }

        /// <summary>
        /// Excel数据的验证
        /// </summary>
        /// <param name="FileCode"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        [Route("ExcelCheckData")]
        [HttpPost]
        public HttpResponseMessage ExcelCheckData(string FileCode = null, string FileName = null)
        {
            // ExcelCheckBLL returns the code, message and count through out parameters and returns
            // the found errors as a list of ExcelErro entries.
            string result = "";
            string resultcode = "";
            int resultCount = 0;
            List<ExcelErro> er = new List<ExcelErro>();
            //文件目录
            string tempPath = string.Empty, path = string.Empty;
            string Excelname = FileName;
            //文件目录
            tempPath = ExcelFolder(FileCode);
            //上传文件要保存的路径
            path = ExcelFile(tempPath, Excelname);
            er = ExcelCheckBLL.ExcelCheckData(FileCode, path, out resultcode, out result, out resultCount);
            // Any error entry deletes the uploaded file, so after a failed data check the client
            // must upload again before ExcelImportSubmit can read it.
            if (er.Count > 0)
            {
                File.Delete(path);
            }

            // A plain dictionary is used instead of ToMessage so the reply can carry the error
            // list under list next to code, Message and Count.
            Dictionary<object, object> dic2 = new Dictionary<object, object>();
            dic2.Add("code", resultcode);
            dic2.Add("Message", result);
            dic2.Add("Count", resultCount);
            dic2.Add("list", er);
            return TJson.toJson(dic2);
        }

        /// <summary>
        /// Excel数据的上传
        /// </summary>
        /// <param name="FileCode"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        [Route("ExcelImportSubmit")]
        [HttpPost]
        public HttpResponseMessage ExcelImportSubmit(string FileCode = null, string FileName = null)
        {
            // The importing user comes from the admin cookie. Without that cookie the indexer
            // returns null and reading Value throws.
            string username = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString(); //用户
            //文件目录
            string tempPath = string.Empty, path = string.Empty;
            string Excelname = FileName;
            //文件目录
            tempPath = ExcelFolder(FileCode);
            //上传文件要保存的路径
            path = ExcelFile(tempPath, Excelname);

            // The path is rebuilt from FileCode and FileName exactly as in ExcelCheckData, so the
            // import reads the file left by the earlier checks.
            mes = ExcelCheckBLL.ExcelImportSubmit(FileCode, path, username);

            return TJson.toJson(mes);
        }

        /// <summary>
        /// Maps /InExcel/FileCode/ to a full path and requires it to start with the /InExcel/ base,
        /// ignoring case. For example, a FileCode of ../Other resolves beside InExcel and throws.
        /// Both paths end with a separator, so a sibling folder such as InExcelX fails the prefix
        /// test.
        /// </summary>
        private static string ExcelFolder(string FileCode)
        {
            string basePath = WithSeparator(Path.GetFullPath(HttpContext.Current.Server.MapPath("/InExcel/")));
            string tempPath = WithSeparator(Path.GetFullPath(HttpContext.Current.Server.MapPath("/InExcel/" + FileCode + "/")));
            if (!tempPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("文件编码不正确！");
            }
            return tempPath;
        }

        /// <summary>
        /// Combines the folder with the client's file name and requires the result to lie inside
        /// that folder. A name that resolves to the folder itself (equal length) or outside it,
        /// such as ..\a.xls, throws. Path.Combine returns a rooted fileName as is, and the prefix
        /// check then rejects it.
        /// </summary>
        private static string ExcelFile(string tempPath, string fileName)
        {
            string path = Path.GetFullPath(Path.Combine(tempPath, fileName));
            if (!path.StartsWith(tempPath, StringComparison.OrdinalIgnoreCase) || path.Length == tempPath.Length)
            {
                throw new ArgumentException("文件名称不正确！");
            }
            return path;
        }

        /// <summary>
        /// Appends the platform separator only when it is missing, so C:\a and C:\a\ both become
        /// C:\a\.
        /// </summary>
        private static string WithSeparator(string dir)
        {
            return dir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir : dir + Path.DirectorySeparatorChar;
        }
        #endregion

    }
}
