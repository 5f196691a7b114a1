/*
 * Routes an uploaded Excel file to the template-specific routines in Tools.ImportExcelData, chosen
 * by a template code string. ExcelCheck checks the template code, ExcelCheckData collects row
 * errors, and ExcelImportSubmit imports the rows for a given user. All three switch on the same 23
 * codes, "1" to "24" without "5", and call the matching helper with the saved file path. Each
 * helper returns a status code through an out parameter, plus either a message or an error list as
 * its return value. These methods copy those results into the reply unchanged, so a new template
 * needs a case in all three switches.
 */
using System.Collections.Generic;
using System.Web;
using VueWebApi.Models;
using VueWebApi.Tools;
namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// Holds only static methods and no fields, so all state lives in locals and out parameters.
    /// </summary>
    public class ExcelCheckDAL
    {
        /// <summary>
        /// 导入模板编码检查
        /// </summary>
        /// <returns></returns>
        public static ToMessage ExcelCheck(string fileCode, string savePath)
        {
            // Only code and Message are assigned on this reply. count and data keep whatever value
            // ToMessage starts with.
            ToMessage mes = new ToMessage();
            string stuCode = "";
            string message = "";
            // Matching is on the exact string, so "01" or " 1" falls to the default branch rather
            // than to case "1".
            switch (fileCode)
            {
                case "1":
                    message = Tools.ImportExcelData.One(savePath, out stuCode);
                    break;
                case "2":
                    message = Tools.ImportExcelData.Two(savePath, out stuCode);
                    break;
                case "3":
                    message = Tools.ImportExcelData.Three(savePath, out stuCode);
                    break;
                case "4":
                    message = Tools.ImportExcelData.Four(savePath, out stuCode);
                    break;
                // Code "6" is served by the SixOne helpers in all three switches.
                case "6":
                    message = Tools.ImportExcelData.SixOne(savePath, out stuCode);
                    break;
                case "7":
                    message = Tools.ImportExcelData.Seven(savePath, out stuCode);
                    break;
                case "8":
                    message = Tools.ImportExcelData.Eight(savePath, out stuCode);
                    break;
                case "9":
                    message = Tools.ImportExcelData.Nine(savePath, out stuCode);
                    break;
                case "10":
                    message = Tools.ImportExcelData.Ten(savePath, out stuCode);
                    break;
                // Case order does not affect matching. "22" sitting between "10" and "11" routes
                // to TwentyTwo exactly as it would at the end of the switch.
                case "22":
                    message = Tools.ImportExcelData.TwentyTwo(savePath, out stuCode);
                    break;
                case "11":
                    message = Tools.ImportExcelData.Eleven(savePath, out stuCode);
                    break;
                case "23":
                    message = Tools.ImportExcelData.TwentyThree(savePath, out stuCode);
                    break;
                case "12":
                    message = Tools.ImportExcelData.Twelve(savePath, out stuCode);
                    break;
                case "13":
                    message = Tools.ImportExcelData.Thirteen(savePath, out stuCode);
                    break;
                case "14":
                    message = Tools.ImportExcelData.Fourteen(savePath, out stuCode);
                    break;
                case "15":
                    message = Tools.ImportExcelData.Fifteen(savePath, out stuCode);
                    break;
                case "16":
                    message = Tools.ImportExcelData.Sixteen(savePath, out stuCode);
                    break;
                case "24":
                    message = Tools.ImportExcelData.TwentyFour(savePath, out stuCode);
                    break;
                case "17":
                    message = Tools.ImportExcelData.Seventeen(savePath, out stuCode);
                    break;
                case "18":
                    message = Tools.ImportExcelData.Eighteen(savePath, out stuCode);
                    break;
                case "19":
                    message = Tools.ImportExcelData.Nineteen(savePath, out stuCode);
                    break;
                case "20":
                    message = Tools.ImportExcelData.Twenty(savePath, out stuCode);
                    break;
                case "21":
                    message = Tools.ImportExcelData.TwentyOne(savePath, out stuCode);
                    break;
                // This is the only branch in the method that sets stuCode itself. An unknown code
                // such as "5" gives "300" and the template error text without calling any helper.
                default:
                    stuCode = "300";
                    message = "模板编码错误！";
                    break;
            }
            // stuCode comes from the helper's out parameter or from the default branch. For
            // example, a "1" file uses whatever code One chose, and "5" gives "300".
            mes.code = stuCode;
            mes.Message = message;
            return mes;
        }
        /// <summary>
        /// Excel中数据检查
        /// </summary>
        /// <returns></returns>
        public static List<ExcelErro> ExcelCheckData(string fileCode, string savePath, out string stuCode, out string message, out int count)
        {
            // C# requires every out parameter to be assigned before the method returns. Setting
            // them here also fixes what an unmatched fileCode reports: "", "" and 0.
            stuCode = "";
            message = "";
            count = 0;
            // This switch has no default case, so an unknown fileCode returns this empty list, not
            // null, with an empty stuCode.
            List<ExcelErro> erroexcle = new List<ExcelErro>();
            switch (fileCode)
            {
                case "1":
                    // Each branch replaces the empty list with the helper's own list and
                    // overwrites all three out values. The values set above survive only when no
                    // case matches.
                    erroexcle = Tools.ImportExcelData.OneData(savePath, out stuCode, out message, out count);
                    break;
                case "2":
                    erroexcle = Tools.ImportExcelData.TwoData(savePath, out stuCode, out message, out count);
                    break;
                case "3":
                    erroexcle = Tools.ImportExcelData.ThreeData(savePath, out stuCode, out message, out count);
                    break;
                case "4":
                    erroexcle = Tools.ImportExcelData.FourData(savePath, out stuCode, out message, out count);
                    break;
                case "6":
                    erroexcle = Tools.ImportExcelData.SixOneData(savePath, out stuCode, out message, out count);
                    break;
                case "7":
                    erroexcle = Tools.ImportExcelData.SevenData(savePath, out stuCode, out message, out count);
                    break;
                case "8":
                    erroexcle = Tools.ImportExcelData.EightData(savePath, out stuCode, out message, out count);
                    break;
                case "9":
                    erroexcle = Tools.ImportExcelData.NineData(savePath, out stuCode, out message, out count);
                    break;
                case "10":
                    erroexcle = Tools.ImportExcelData.TenData(savePath, out stuCode, out message, out count);
                    break;
                case "22":
                    erroexcle = Tools.ImportExcelData.TwentyTwoData(savePath, out stuCode, out message, out count);
                    break;
                case "11":
                    erroexcle = Tools.ImportExcelData.ElevenData(savePath, out stuCode, out message, out count);
                    break;
                case "23":
                    erroexcle = Tools.ImportExcelData.TwentyThreeData(savePath, out stuCode, out message, out count);
                    break;
                case "12":
                    erroexcle = Tools.ImportExcelData.TwelveData(savePath, out stuCode, out message, out count);
                    break;
                case "13":
                    erroexcle = Tools.ImportExcelData.ThirteenData(savePath, out stuCode, out message, out count);
                    break;
                case "14":
                    erroexcle = Tools.ImportExcelData.FourteenData(savePath, out stuCode, out message, out count);
                    break;
                case "15":
                    erroexcle = Tools.ImportExcelData.FifteenData(savePath, out stuCode, out message, out count);
                    break;
                case "16":
                    erroexcle = Tools.ImportExcelData.SixteenData(savePath, out stuCode, out message, out count);
                    break;

                // "24" is placed between "16" and "17" here, as in the other two switches.
                // Position is irrelevant because each case matches its exact string.
                case "24":
                    erroexcle = Tools.ImportExcelData.TwentyFourData(savePath, out stuCode, out message, out count);
                    break;
                case "17":
                    erroexcle = Tools.ImportExcelData.SeventeenData(savePath, out stuCode, out message, out count);
                    break;
                case "18":
                    erroexcle = Tools.ImportExcelData.EighteenData(savePath, out stuCode, out message, out count);
                    break;
                case "19":
                    erroexcle = Tools.ImportExcelData.NineteenData(savePath, out stuCode, out message, out count);
                    break;
                case "20":
                    erroexcle = Tools.ImportExcelData.TwentyData(savePath, out stuCode, out message, out count);
                    break;
                case "21":
                    // Like the other branches, the TwentyOneData helper alone decides stuCode,
                    // message and count for code "21".
                    erroexcle = Tools.ImportExcelData.TwentyOneData(savePath, out stuCode, out message, out count);
                    break;
            }
            return erroexcle;
        }
        /// <summary>
        /// Excel数据导入入库
        /// </summary>
        /// <returns></returns>
        public static ToMessage ExcelImportSubmit(string FileCode, string savePath, string User)
        {
            // A fresh reply per call. As in ExcelCheck, only code and Message are filled from the
            // helper's results.
            ToMessage mes = new ToMessage();
            string stuCode = "";
            string message = "";
            // With no default branch, an unknown FileCode leaves code and Message as empty strings
            // on the returned object.
            switch (FileCode)
            {
                case "1":
                    // Every Submit helper receives User along with the path. It returns the
                    // message text and reports its status through stuCode.
                    message = Tools.ImportExcelData.OneSubmit(savePath, User, out stuCode);
                    break;
                case "2":
                    message = Tools.ImportExcelData.TwoSubmit(savePath, User, out stuCode);
                    break;
                case "3":
                    message = Tools.ImportExcelData.ThreeSubmit(savePath, User, out stuCode);
                    break;
                case "4":
                    message = Tools.ImportExcelData.FourSubmit(savePath, User, out stuCode);
                    break;
                case "6":
                    // Code "6" again maps to the SixOne helper, keeping submit in line with the
                    // check methods.
                    message = Tools.ImportExcelData.SixOneSubmit(savePath, User, out stuCode);
                    break;
                case "7":
                    message = Tools.ImportExcelData.SevenSubmit(savePath, User, out stuCode);
                    break;
                case "8":
                    message = Tools.ImportExcelData.EightSubmit(savePath, User, out stuCode);
                    break;
                case "9":
                    message = Tools.ImportExcelData.NineSubmit(savePath, User, out stuCode);
                    break;
                case "10":
                    message = Tools.ImportExcelData.TenSubmit(savePath, User, out stuCode);
                    break;
                case "22":
                    message = Tools.ImportExcelData.TwentyTwoSubmit(savePath, User, out stuCode);
                    break;
                case "11":
                    message = Tools.ImportExcelData.ElevenSubmit(savePath, User, out stuCode);
                    break;
                case "23":
                    message = Tools.ImportExcelData.TwentyThreeSubmit(savePath, User, out stuCode);
                    break;
                case "12":
                    message = Tools.ImportExcelData.TwelveSubmit(savePath, User, out stuCode);
                    break;
                case "13":
                    message = Tools.ImportExcelData.ThirteenSubmit(savePath, User, out stuCode);
                    break;
                case "14":
                    message = Tools.ImportExcelData.FourteenSubmit(savePath, User, out stuCode);
                    break;
                case "15":
                    message = Tools.ImportExcelData.FifteenSubmit(savePath, User, out stuCode);
                    break;
                case "16":
                    message = Tools.ImportExcelData.SixteenSubmit(savePath, User, out stuCode);
                    break;
                case "24":
                    message = Tools.ImportExcelData.TwentyFourSubmit(savePath, User, out stuCode);
                    break;
                case "17":
                    message = Tools.ImportExcelData.SeventeenSubmit(savePath, User, out stuCode);
                    break;
                case "18":
                    message = Tools.ImportExcelData.EighteenSubmit(savePath, User, out stuCode);
                    break;
                case "19":
                    message = Tools.ImportExcelData.NineteenSubmit(savePath, User, out stuCode);
                    break;
                case "20":
                    message = Tools.ImportExcelData.TwentySubmit(savePath, User, out stuCode);
                    break;
                case "21":
                    message = Tools.ImportExcelData.TwentyOneSubmit(savePath, User, out stuCode);
                    break;
            }
            // Only the helper's status code and message reach the caller. No row count or data is
            // attached to a submit reply.
            mes.code = stuCode;
            mes.Message = message;
            return mes;
        }
    }
}
