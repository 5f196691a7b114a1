/*
 * Excel import calls are passed straight to ExcelCheckDAL under the same names and with the same
 * arguments. There is a check that returns a ToMessage, a detailed check that returns a list of
 * ExcelErro rows, and a submit that also takes the username.
 */
using System.Collections.Generic;
using System.Web;
using VueWebApi.DLL.DAL;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    public class ExcelCheckBLL
    {
        public static ToMessage ExcelCheck(string fileCode, string savePath)
        {

            return ExcelCheckDAL.ExcelCheck(fileCode, savePath);
        }
        /// <summary>
        /// excel数据检验
        /// </summary>
        /// <param name="fileCode"></param>
        /// <param name="savePath"></param>
        /// <param name="stuCode"></param>
        /// <param name="message"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<ExcelErro> ExcelCheckData(string fileCode, string savePath, out string stuCode, out string message, out int count)
        {

            // stuCode, message and count are set by the DAL call and go back to the caller
            // unchanged, next to the returned error list.
            return ExcelCheckDAL.ExcelCheckData(fileCode, savePath, out stuCode, out message, out count);
        }

        public static ToMessage ExcelImportSubmit(string fileCode, string savePath, string username)
        {

            return ExcelCheckDAL.ExcelImportSubmit(fileCode, savePath, username);
        }
    }
}
