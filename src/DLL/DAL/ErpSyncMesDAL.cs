/*
 * Runs ERP-to-MES sync stored procedures and turns each outcome into a ToMessage reply. Each of
 * the six public static methods sets one procedure name. Four of them pass @username through
 * Tools.DapperHelper.IsProcedure, and the other two call IsProcedureNo with the name alone. A true
 * result maps to code "200" and false to "300", each with a fixed Chinese message. Exceptions are
 * caught inside every method and returned as code "300" carrying the exception text, so callers
 * learn of failures from the reply rather than from a throw. No state is kept between calls, so
 * the methods can be called in any order.
 */
using Dapper;
using System;
using System.Web;
using VueWebApi.Tools;
namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// Holds only static methods. Every path sets count to 0 and data to null, so only code and
    /// Message vary between replies.
    /// </summary>
    public class ErpSyncMesDAL
    {
        /// <summary>
        /// 单位信息同步
        /// </summary>
        /// <returns></returns>
        public static ToMessage SeaveSearchUnit(string username)
        {
            // A new reply object per call. Each branch below assigns code, count, Message and data
            // before the reply is returned.
            ToMessage mes = new ToMessage();
            string proc = "";
            DynamicParameters myparameter = new DynamicParameters();
            try
            {
                proc = "h_p_IFCLD_T8ERPUnit";
                // Dapper binds this value by name, so "@username" has to match the parameter name
                // the procedure expects.
                myparameter.Add("@username", username);
                bool result = Tools.DapperHelper.IsProcedure(proc, myparameter);
                // Only the helper's boolean picks the branch. A false return gives the fixed
                // failure text with no detail from the database, while a thrown exception goes to
                // the catch below.
                if (result == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "同步单位成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "同步单位失败!";
                    mes.data = null;
                }
            }
            catch (Exception ex)
            {
                // The catch sets all four fields again, so nothing set earlier in the call
                // carries over into the error reply.
                mes.code = "300";
                mes.count = 0;
                // The exception text replaces the fixed message, so a connection or procedure
                // error reaches the caller as raised.
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 同步存货分类
        /// </summary>
        /// <returns></returns>
        public static ToMessage SeaveSearchInventoryClass()
        {
            ToMessage mes = new ToMessage();
            string proc = "";
            DynamicParameters myparameter = new DynamicParameters();
            try
            {
                proc = "h_p_IFCLD_T8ERPInventory_Class";
                // IsProcedureNo receives only the procedure name, so this sync runs with no
                // operator name attached.
                bool result = Tools.DapperHelper.IsProcedureNo(proc);
                if (result == true)
                {
                    // "200" is the success code, matching the other sync methods, so callers can
                    // test the same value for every sync.
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "同步存货分类成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "同步存货分类失败!";
                    mes.data = null;
                }
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                // As in the unit sync, the error reply carries ex.Message in place of the fixed
                // failure text.
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 存货档案信息同步
        /// </summary>
        /// <param name="username">操作人</param>
        /// <returns></returns>
        public static ToMessage SeaveSearchInventory(string username)
        {
            ToMessage mes = new ToMessage();
            string proc = "";
            DynamicParameters myparameter = new DynamicParameters();
            try
            {
                proc = "h_p_IFCLD_T8ERPInventory";
                // As in the unit sync, @username is the only argument sent with the inventory
                // procedure.
                myparameter.Add("@username", username);
                bool result = Tools.DapperHelper.IsProcedure(proc, myparameter);
                if (result == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "同步存货档案成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "同步存货档案失败!";
                    mes.data = null;
                }
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// 物料库位物料仓库信息同步
        /// </summary>
        /// <returns></returns>
        public static ToMessage SeaveSearchWhareHouseLocation(string username)
        {
            ToMessage mes = new ToMessage();
            string proc = "";
            DynamicParameters myparameter = new DynamicParameters();
            try
            {
                proc = "h_p_IFCLD_T8ERPWhareHousesLocation";
                // The warehouse-location procedure also takes just @username, bound through the
                // same DynamicParameters instance.
                myparameter.Add("@username", username);
                bool result = Tools.DapperHelper.IsProcedure(proc, myparameter);
                if (result == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "同步仓库库位成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "同步仓库库位失败!";
                    mes.data = null;
                }
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// 往来单位信息同步
        /// </summary>
        /// <param name="username">操作人</param>
        /// <returns></returns>
        public static ToMessage SeaveSearchPartner(string username)
        {
            ToMessage mes = new ToMessage();
            string proc = "";
            DynamicParameters myparameter = new DynamicParameters();
            try
            {
                proc = "h_p_IFCLD_T8ERPPartner";
                // The partner sync follows the same pattern, with @username as the sole parameter.
                myparameter.Add("@username", username);
                bool result = Tools.DapperHelper.IsProcedure(proc, myparameter);
                if (result == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "同步往来单位成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "同步往来单位失败!";
                    mes.data = null;
                }
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// 生产订单信息同步
        /// </summary>
        /// <returns></returns>
        public static ToMessage SeaveSearchErpOrder()
        {
            ToMessage mes = new ToMessage();
            string proc = "";
            DynamicParameters myparameter = new DynamicParameters();
            try
            {
                proc = "h_p_IFCLD_T8ERPMO";               
                // Like the inventory-class sync, the production-order procedure runs through
                // IsProcedureNo with no parameters.
                bool result = Tools.DapperHelper.IsProcedureNo(proc);
                if (result == true)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "同步生产订单成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "同步生产订单失败!";
                    mes.data = null;
                }
            }
            catch (Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                // A failure here returns code "300" with the raw exception text rather than
                // "同步生产订单失败!".
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
    }
}
