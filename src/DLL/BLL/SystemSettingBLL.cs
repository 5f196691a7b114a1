using System;
using System.Data;
using System.Net.Http;
using System.Web.Http;
using VueWebApi.Tools;
using VueWebApi.DLL.DAL;

namespace VueWebApi.DLL.BLL
{
    /// <summary>
    /// Each method forwards to SystemSettingDAL in the same order and returns its ToMessage
    /// unchanged.
    /// </summary>
    public class SystemSettingBLL
    {
        /// <summary>
        /// 编码规则查询(forDication)
        /// </summary>
        /// <param name="rightname"></param>
        /// <param name="prefix"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage EncodingRules(string rightname, string prefix, int startNum, int endNum, string prop, string order)
        {
            // rightname and prefix are the filters; the bounds and sort pass through unchecked.
            return SystemSettingDAL.EncodingRules(rightname, prefix, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 保存编码规则
        /// </summary>
        /// <param name="rightcode"></param>
        /// <param name="rightname"></param>
        /// <param name="prefix"></param>
        /// <param name="filingdate"></param>
        /// <param name="incbit"></param>
        /// <param name="lm_user"></param>
        /// <returns></returns>
        public static ToMessage SaveEncodingRules(string rightcode, string rightname, string prefix, string filingdate, string incbit, string lm_user)
        {
            // filingdate and incbit stay strings, with no parsing or range check here.
            return SystemSettingDAL.SaveEncodingRules(rightcode, rightname, prefix, filingdate, incbit, lm_user);
        }

        /// <summary>
        /// 手动生成一个编号(forDication)
        /// </summary>
        /// <param name="rightcode"></param>
        /// <returns></returns>
        public static ToMessage NewEncodingRules(string rightcode)
        {
            // Nothing is cached, so every call reaches the DAL once.
            return SystemSettingDAL.NewEncodingRules(rightcode);
        }

        //------------------------------------------------------公告------------------------------
        /// <summary>
        /// 查询公告
        /// </summary>
        /// <returns></returns>
        public static ToMessage SystemAnnouncementSearch(string wkspcode, string ancetitle, string ancecont, string cancel, string level, int startNum, int endNum, string prop, string order)
        {
            // cancel and level are string filters placed before the paging arguments.
            return SystemSettingDAL.SystemAnnouncementSearch(wkspcode, ancetitle, ancecont, cancel, level, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 添加修改公告
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dt"></param>
        /// <param name="ancetitle"></param>
        /// <param name="ancecont"></param>
        /// <param name="cancel"></param>
        /// <param name="level"></param>
        /// <param name="username"></param>
        /// <param name="opertype"></param>
        /// <returns></returns>
        public static ToMessage SystemAnnouncementAddUpdate(string id,DataTable dt , string ancetitle, string ancecont, string cancel, string level, string username,string opertype)
        {
            // The DataTable goes second, ahead of the text fields, and opertype last.
            return SystemSettingDAL.SystemAnnouncementAddUpdate(id, dt, ancetitle, ancecont, cancel, level,username, opertype);
        }

        /// <summary>
        /// 删除公告
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ToMessage SystemAnnouncementDelete(string id)
        {
            return SystemSettingDAL.SystemAnnouncementDelete(id);
        }


        //-------------------------------------------------sop管理------------------------------------


        /// <summary>
        /// 查询Sop管理
        /// </summary>
        /// <param name="search"></param>
        /// <param name="check"></param>
        /// <param name="startNum"></param>
        /// <param name="endNum"></param>
        /// <param name="prop"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static ToMessage SystemSopSearch(string search, string check, int startNum, int endNum, string prop, string order)
        {
            // search and check are the only filters.
            return SystemSettingDAL.SystemSopSearch(search, check, startNum, endNum, prop, order);
        }

        /// <summary>
        /// 查询Sop管理设备需求类型
        /// </summary>
        /// <returns></returns>
        public static ToMessage SystemSopDeviceSearch()
        {
            return SystemSettingDAL.SystemSopDeviceSearch();
        }

        /// <summary>
        /// 查询当前设备需求类型和项目编号的最大版本
        /// </summary>
        /// <returns></returns>
        public static ToMessage SystemSopMaxVersion(string devicetypecode,string filetypecode, string partcode)
        {
            // Three codes scope the version lookup, in the order devicetypecode, filetypecode,
            // partcode.
            return SystemSettingDAL.SystemSopMaxVersion(devicetypecode, filetypecode, partcode);
        }


        /// <summary>
        /// 保存Sop信息
        /// </summary>
        /// <param name="devicetypecode"></param>
        /// <param name="filetypecode"></param>
        /// <param name="partcode"></param>
        /// <param name="fileversion"></param>
        /// <param name="file_name"></param>
        /// <param name="defilename"></param>
        /// <param name="username"></param>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static ToMessage SystemSopSava(string devicetypecode, string filetypecode, string partcode, string fileversion,string file_name,string defilename, String username, String strPath)
        {
            // String and string are the same type. strPath is forwarded with the other fields and
            // no file is touched here.
            return SystemSettingDAL.SystemSopSava(devicetypecode, filetypecode, partcode, fileversion, file_name,defilename, username, strPath);
        }

        /// <summary>
        /// 删除sop
        /// </summary>
        /// <param name="id"></param>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static ToMessage SystemSopDelete(string id, string filepath)
        {
            // Both id and filepath are forwarded; this layer does no file-system work.
            return SystemSettingDAL.SystemSopDelete(id, filepath);
        }


        


    }
}
