/*
 * Exports a DataTable as an .xls file in the site's DownLoad folder, creating the folder if
 * needed. It returns a URL made of the FileIP setting, /DownLoad/ and the file name, which ends in
 * a millisecond timestamp.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;

namespace VueWebApi.Tools
{
    /// <summary>
    /// 导出Excel:表写入网站DownLoad目录,返回文件下载地址
    /// </summary>
    public class DownLoad
    {
        public static string DataTableToExcel(DataTable dt, string fileName)
        {
            string name = fileName + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xls";
            string folder = HttpContext.Current.Server.MapPath("~/DownLoad/");
            Directory.CreateDirectory(folder);
            NPOIHelper.ExportEasy(dt, Path.Combine(folder, name));
            return ConfigurationManager.AppSettings["FileIP"] + "/DownLoad/" + name;
        }
    }
}
