/*
 * Supplies the equipment list for one work order on the scheduling screen. SchedulingMethodTF
 * follows the work order's route to its steps, keeps only steps marked first_choke='Y', and lists
 * the enabled equipment of the given workshop assigned to those steps. Each piece of equipment
 * carries its operation_ration and its standard value for the given material, with 0 used when
 * either is missing. Each result row becomes an APSList tagged with ClassType "D".
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using VueWebApi.Models;

namespace VueWebApi.Tools
{
    public class SchedulingMethod
    {

        #region 先进排产界面 获取工序为铸锻的工序 右侧设备表 

        /// <summary>
        /// Returns an empty list when no row matches; every field is copied as a string.
        /// </summary>
        public static List<APSList> SchedulingMethodTF(string wocode, string wkshpcode, string partcode)
        {
            DynamicParameters parameters = new DynamicParameters();
            List<APSList> group = new List<APSList>();
            List<APSList> tablet_data = new List<APSList>();


            string sql2 = @"select distinct D.code,D.name  from  TK_Wrk_Man A
                           left join TFlw_Rout K on A.route_code=K.code
                           left join TFlw_Rtdt B on K.code=B.rout_code 
                           left join TFlw_Rteqp C on B.step_code= C.step_code
                           left join TEqpInfo D on C.eqp_code=D.code
                           where A.wo_code=@wocode and A.materiel_code=@partcode
	                       and D.enable='Y' and D.wksp_code=@wkshpcode
                           order by D.code";
            parameters.Add("@wocode", wocode);
            parameters.Add("@wkshpcode", wkshpcode);
            parameters.Add("@partcode", partcode);
            DataTable tf0 = DapperHelper.selectdata(sql2, parameters);


            // The first_choke test sits in the join, but the WHERE on D still drops steps that
            // fail it, because their equipment columns come back null.
            string sql3 = @"select distinct  A.wo_code, B.step_code,C.eqp_code,D.name,
                            isnull(D.operation_ration,0) AdvaDevicCropMob,
                            isnull(H.stand_value,0)     AdvaDevicRhythm,
                            D.eqptype_code as style,
                            'D' ClassType
                            from TK_Wrk_Man A 
                            left join TFlw_Rout K on A.route_code=K.code
                            left join TFlw_Rtdt B on K.code=B.rout_code and B.first_choke='Y'
                            left join TFlw_Rteqp C on B.step_code= C.step_code
                            left join TEqpInfo D on C.eqp_code=D.code 
                            left join TPrteEqp_Stad H on  C.eqp_code= H.eqp_code  and  K.code=H.route_code and B.step_code=H.step_code and H.materiel_code=@partcode
                            where A.wo_code=@wocode and D.wksp_code=@wkshpcode  and D.enable='Y' 
                            order by C.eqp_code";

            // Same names and values as before on the shared parameters object, so the second query
            // receives identical inputs.
            parameters.Add("@wocode", wocode);
            parameters.Add("@wkshpcode", wkshpcode);
            parameters.Add("@partcode", partcode);


            // DISTINCT covers every selected column, so equipment linked to two first_choke steps,
            // or with two matching standard rows, appears more than once.
            DataTable table_data_two = DapperHelper.selectdata(sql3, parameters);
            if (table_data_two.Rows.Count > 0)
            {
                for (int i = 0; i < table_data_two.Rows.Count; i++)
                {
                    APSList aPSList = new APSList();
                    aPSList.wo_code = table_data_two.Rows[i]["wo_code"].ToString();
                    aPSList.step_id = table_data_two.Rows[i]["step_code"].ToString();
                    aPSList.eqp_id = table_data_two.Rows[i]["eqp_code"].ToString();
                    aPSList.name = table_data_two.Rows[i]["name"].ToString();
                    aPSList.AdvaDevicCropMob = table_data_two.Rows[i]["AdvaDevicCropMob"].ToString();
                    aPSList.AdvaDevicRhythm = table_data_two.Rows[i]["AdvaDevicRhythm"].ToString();
                    // The key is "Style" while the query alias is "style"; DataRow lookup accepts
                    // the difference in case.
                    aPSList.Style = table_data_two.Rows[i]["Style"].ToString();
                    aPSList.ClassType = table_data_two.Rows[i]["ClassType"].ToString();
                    tablet_data.Add(aPSList);
                }
            }

            // ToList copies the items into a new list, so the caller does not get tablet_data
            // itself.
            group = tablet_data.ToList();

            return group;
        }
        #endregion



    }

}
