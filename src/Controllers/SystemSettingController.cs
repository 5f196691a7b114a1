/*
 * Exposes the system settings Web API under api/SystemSetting: encoding rules, system
 * announcements and SOP documents. Most actions turn their query or body values into arguments for
 * a SystemSettingBLL method and return the resulting ToMessage through TJson.toJson. List actions
 * convert page and row counts into an inclusive start and end row index. The SOP upload saves a
 * PDF or MP4 under /File/DeviceFile/ before recording it, and deletion proceeds only when any
 * given path resolves inside that folder. The logged-in user is read from the admin cookie
 * wherever a creator or modifier is stored.
 */
using System;
using System.Web.Http;
using System.Data;
using VueWebApi.DLL.BLL;
using Newtonsoft.Json.Linq;
using VueWebApi.Tools;
using System.Web.Http.Description;
using System.Net.Http;
using System.IO;
using VueWebApi.AuthorizeAttribute;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;
using Dapper;
using Newtonsoft.Json;
using System.Globalization;

namespace VueWebApi.Controllers
{
    /// <summary>
    /// The channel filter is declared on the class, so it runs for every action in this controller.
    /// </summary>
    [RoutePrefix("api/SystemSetting")]
    [ControllerGroup("系统设置", "在线接口")]
    [ChannelActionFilter]
    public class SystemSettingController : ApiController
    {
        /// <summary>
        /// Result object for the current action; error branches set code and Message on it, while
        /// successful BLL calls replace it with their own result.
        /// </summary>
        private ToMessage mes = new ToMessage();
        RedisHelper redis = new RedisHelper();
        /// <summary>
        /// Base address that SystemSopView puts in front of a stored file path.
        /// </summary>
        private string FileIP = ConfigurationManager.AppSettings["FileIP"];

        #region 编码规则设置

        /// <summary>
        /// 编码规则获取列表Grid
        /// </summary>
        /// <returns></returns>
        [Route("EncodingRules")]
        [HttpGet]
        public HttpResponseMessage EncodingRules(string rightname = null, string prefix = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Page and rows give an inclusive row range: page 2 with 10 rows yields start 11 and
            // end 20; with both defaults of 0 the range is 1 to 0.
            int startindex = rows * (page - 1) + 1;
            int endindex = rows * page;
            mes = SystemSettingBLL.EncodingRules(rightname, prefix, startindex, endindex, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 保存编码规则
        /// </summary>
        /// <returns></returns>
        [Route("SaveEncodingRules")]
        [HttpPost]
        public HttpResponseMessage SaveEncodingRules([FromBody]JObject obj)
        {
            // All five keys must be present in the body, because a missing key gives null from the
            // indexer before ToString is called.
            var rightcode = obj["rightcode"].ToString();
            var rightname = obj["rightname"].ToString();
            var prefix = obj["prefix"].ToString();
            var filingdate = obj["filingdate"].ToString();
            var incbit = obj["incbit"].ToString();
            // The modifier is the value of the admin cookie, so the request must carry that
            // cookie.
            string modifyuser = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();//修改人
            mes = SystemSettingBLL.SaveEncodingRules(rightcode, rightname, prefix, filingdate, incbit, modifyuser);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// 获取新编码
        /// </summary>
        /// <returns></returns>
        [Route("NewEncodingRules")]
        [HttpGet]
        public HttpResponseMessage NewEncodingRules(string rightcode = null)
        {
            mes = SystemSettingBLL.NewEncodingRules(rightcode);
            return TJson.toJson(mes);
        }
        #endregion

        #region 系统公告
        [Route("SystemAnnouncementSearch")]
        [HttpGet]
        /// <summary>
        /// 搜  索
        /// </summary>
        /// <param name="ancetitle">标题</param>
        /// <returns></returns>
        public HttpResponseMessage SystemAnnouncementSearch(string wkspcode = null, string ancetitle = null, string ancecont = null, string cancel = null, string level = null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            // Same inclusive paging as EncodingRules; the five filters are forwarded as given,
            // null when omitted.
            int startindex = rows * (page - 1) + 1;
            int endindex = rows * page;
            mes = SystemSettingBLL.SystemAnnouncementSearch(wkspcode, ancetitle, ancecont,cancel,level, startindex, endindex, prop, order);
            return TJson.toJson(mes);
        }

        /// <summary>  
        /// 新增 更新
        /// </summary>  
        /// <returns></returns> 
        [Route("SystemAnnouncementAddUpdate")]
        [HttpPost]
        public HttpResponseMessage SystemAnnouncementAddUpdate(DataTable dt,string ancetitle, string ancecont, string level, string cancel, string opertype,string id = null)
        {
            // The creator comes from the admin cookie; id and opertype are forwarded unchanged
            // together with the posted table.
            string creator = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();//登录人
            mes = SystemSettingBLL.SystemAnnouncementAddUpdate(id, dt, ancetitle, ancecont, cancel, level, creator, opertype);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>  
        [Route("SystemAnnouncementDelete")]
        [HttpPost]
        public HttpResponseMessage SystemAnnouncementDelete(string id)
        {
            mes = SystemSettingBLL.SystemAnnouncementDelete(id);
            return TJson.toJson(mes);
        }
        #endregion
        #region SOP管理
        /// <summary>
        /// Paging as in EncodingRules; search and check are forwarded as filters.
        /// </summary>
        [Route("SystemSopSearch")]
        [HttpGet]
        public HttpResponseMessage SystemSopSearch(string search = null,string check=null, int page = 0, int rows = 0, string prop = null, string order = null)
        {
            int startindex = rows * (page - 1) + 1;
            int endindex = rows * page;
            mes = SystemSettingBLL.SystemSopSearch(search,check, startindex, endindex, prop, order);
            return TJson.toJson(mes);
        }
        [Route("SystemSopDeviceSearch")]
        [HttpGet]
        public HttpResponseMessage SystemSopDeviceSearch()
        {
            mes = SystemSettingBLL.SystemSopDeviceSearch();
            return TJson.toJson(mes);
        }
        [Route("SystemSopMaxVersion")]
        [HttpGet]
        public HttpResponseMessage SystemSopMaxVersion(string devicetypecode, string filetypecode,string partcode)
        {
            mes = SystemSettingBLL.SystemSopMaxVersion(devicetypecode, filetypecode, partcode);
            return TJson.toJson(mes);
        }
        /// <summary>
        /// Expects a multipart form with one file and the fields devicetypecode, partcode,
        /// filetypecode, fileversion and defilename; checks run in the order empty file, extension,
        /// size, name collision, and only when all pass is the file written and the record saved.
        /// </summary>
        [Route("SystemSopSava")]
        [HttpPost]
        public HttpResponseMessage SystemSopSava()
        {
            string path = "";
            // Only the first file of the form is used.
            HttpPostedFile file = System.Web.HttpContext.Current.Request.Files[0];//上传的文件
           
            // Each of these fields must be sent, since ToString is called on its value.
            var devicetypecode = System.Web.HttpContext.Current.Request["devicetypecode"].ToString();
            var partcode = System.Web.HttpContext.Current.Request["partcode"].ToString();
            var filetypecode = System.Web.HttpContext.Current.Request["filetypecode"].ToString();
            var fileversion = System.Web.HttpContext.Current.Request["fileversion"].ToString();
            var defilename = System.Web.HttpContext.Current.Request["defilename"].ToString();
            string user = System.Web.HttpContext.Current.Request.Cookies["admin"].Value.ToString();//登录人

            if (file == null || file.ContentLength <= 0)
            {
                mes.code = "300";
                mes.Message = "文件不能为空！";
            }
            else//上传文件验证
            {
                // The 14-digit timestamp to the second prefixes the client file name, so two
                // uploads of a.pdf in different seconds get distinct names, while two in the same
                // second collide and are caught by the exists check below.
                string filename = DateTime.Now.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo)+Path.GetFileName(file.FileName);//防止重名
                int filesize = file.ContentLength;//获取上传文件的大小单位为字节byte

                // Taken from the prefixed name, which still ends in the original extension.
                string fileEx = Path.GetExtension(filename);//获取上传文件的扩展名                                                            
                int LimitSize = 40960000; //40M=可以上传的文件大小
                string djy = ".pdf";
                string kym = ".mp4";
                // The comparison ignores case, so .PDF and .Mp4 are accepted too.
                if (!string.Equals(fileEx, djy, StringComparison.OrdinalIgnoreCase) && !string.Equals(fileEx, kym, StringComparison.OrdinalIgnoreCase))//验证文件类型放方法前
                {
                    mes.code = "300";
                    mes.Message = "文件类型不对，只能导入pdf格式的文件和mp4格式文件！";
                }
                else//验证文件大小
                {
                    // The test is strict, so a file of exactly 40960000 bytes is refused.
                    if (!(filesize < LimitSize))
                    {
                        mes.code = "300";
                        mes.Message = "上传文件超过40M，不能上传!";
                    }
                    else //限制允许上传40M以下文件
                    {
                        // MapPath turns the site-relative folder into a physical directory, which
                        // is created on the first upload.
                        string filepath = System.Web.HttpContext.Current.Server.MapPath("/File/DeviceFile/");//判断是否有Files文件夹，如果没有则创建  
                        //判断文件夹是否存在  
                        if (!Directory.Exists(filepath))
                        {
                            Directory.CreateDirectory(filepath);
                        }
                        path = Path.Combine(filepath, filename);//将文件的路径和名称组合  
                        //判断文件是否已存在服务器上  
                        if (File.Exists(path))
                        {
                            mes.code = "300";
                            mes.Message = "已存在同名文件!";
                        }
                        else
                        {                        
                            file.SaveAs(path);                          
                            //得到上传文件后的url    
                            string FilePath = HttpContext.Current.Server.MapPath("/File/DeviceFile/"+filename);
                            // The stored path is site-relative, the form that IsInDeviceFileFolder
                            // later checks and that SystemSopView joins to FileIP.
                            string FileShowPath = "/File/DeviceFile/" + @filename;
                            // mes is replaced by the BLL result, so the returned code and message
                            // come from the save.
                            mes = SystemSettingBLL.SystemSopSava(devicetypecode, filetypecode, partcode, fileversion, filename, defilename, user,FileShowPath);//保存文件
                        }
                    }   
                }
                           
            }
            return TJson.toJson(mes);
        }
        /// <summary>
        /// A null or empty filepath skips the folder check and goes to the BLL as is.
        /// </summary>
        [Route("SystemSopDelete")]
        [HttpPost]
        public HttpResponseMessage SystemSopDelete(string id,string filepath)
        {
            if (!string.IsNullOrEmpty(filepath) && !IsInDeviceFileFolder(filepath))
            {
                mes.code = "300";
                mes.Message = "文件路径不正确!";
                return TJson.toJson(mes);
            }
            mes = SystemSettingBLL.SystemSopDelete(id, filepath);
            return TJson.toJson(mes);
        }

        /// <summary>
        /// Resolves both the upload folder and the given site-relative path to absolute physical
        /// paths and compares them by prefix; for example /File/DeviceFile/../web.config resolves
        /// outside the folder and gives false.
        /// </summary>
        private static bool IsInDeviceFileFolder(string filepath)
        {
            try
            {
                string baseDir = Path.GetFullPath(HttpContext.Current.Server.MapPath("/File/DeviceFile/"));
                // The trailing separator keeps a sibling folder such as DeviceFileOld from
                // matching the prefix.
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(HttpContext.Current.Server.MapPath(filepath));
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any error from MapPath or GetFullPath, such as a path outside the application or
                // with invalid characters, counts as outside the folder.
                return false;
            }
        }
        [Route("SystemSopView")]
        [HttpPost]
        public HttpResponseMessage SystemSopView(string id, string filepath)
        {
            // Success is reported unconditionally; the returned URL is FileIP followed by the
            // stored path, passed through Url.Content.
            mes.code = "200";
            mes.data = base.Url.Content(FileIP+filepath);
            return TJson.toJson(mes);
        }
        #endregion
    }
}
