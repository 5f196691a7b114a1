/*
 * Backs the mobile app's equipment screens: scan lookups and saves for equipment checks,
 * maintenance, repair requests, repair completion and verification, and andon calls and responses.
 * Every method is a stateless static call that builds SQL strings, runs reads through
 * DapperHelper.selectdata or selecttable, and packs the result into a ToMessage with code "200" or
 * "300". Save methods first draw a document number from SeachEncode.EncodingSeach, then queue
 * their inserts and updates as {strSql, thisParam} objects and pass the whole list to one
 * DapperHelper.DoTransaction call. Repair work moves a request through the statuses REPA, COMP and
 * CONFIR across several methods, so they must be called in that order.
 */
using Dapper;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using VueWebApi.Hubs;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.DAL
{
    /// <summary>
    /// In every public method, code "200" means rows were found or the transaction reported
    /// success. Code "300" covers empty results, rule failures and any caught exception, in which
    /// case Message holds the exception text and data is null.
    /// </summary>
    public class AppDeviceManageDAL
    {
        public static DataTable dt;
        public static bool res;

        public static SqlParameter[] parameters;
        public static string strProcName = "";
        public static List<SqlParameter> listStr = new List<SqlParameter>();

        /// <summary>
        /// Decides from the file name's extension alone whether an upload is accepted as an image.
        /// Both upload-saving methods call it before writing each file.
        /// </summary>
        private static bool IsImageFile(string fileName)
        {
            // A null name is turned into "" first, so it yields an empty extension and the method
            // returns false. Lowercasing makes "photo.JPG" give ".jpg" and pass. For "a.tar.png"
            // only the last extension, ".png", is seen.
            string ext = Path.GetExtension(fileName ?? "").ToLowerInvariant();
            return ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".gif" || ext == ".bmp" || ext == ".webp";
        }

        /// <summary>
        /// Resolves a scanned equipment code to its name, its workshop and any bound check-standard
        /// code, before the check items are loaded and a check is saved.
        /// </summary>
        public static ToMessage CheckScanDeviceQrCodeData(string eqpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                // The filter on T.description='W' in WHERE drops rows whose workshop join found
                // nothing, because a null description fails the test; in effect the organization
                // join behaves as an inner join. The TEqpchk_Eqp join stays optional, so equipment
                // without a check standard still returns a row with a null eqpchkmain_code, and
                // equipment bound to two standards returns two rows.
                strSql = @"select A.code,A.name,T.org_code as wksp_code,T.org_name as wksp_name,E.eqpchkmain_code  
                        from TEqpInfo A
                        left join TOrganization T on A.wksp_code=T.org_code
                        left join TEqpchk_Eqp E on A.code=E.eqp_code
                        where A.code=@eqpcode and A.enable='Y' and T.description='W'";
                param.Add("@eqpcode", eqpcode);
                var dt = DapperHelper.selectdata(strSql, param);
                // An empty table still goes back in data with code "300", so the client receives
                // an empty table rather than null here, unlike the exception path.
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "当前设备/工位不存在或异常!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                // A caught exception also sets count to 0, which the success and empty branches
                // above leave untouched.
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Loads the ordered check items of the standard bound to a piece of equipment; the client
        /// later returns these items as the children of the AppDeviceCheckSave payload.
        /// </summary>
        public static ToMessage SelectScanDeviceQrCodeItem(string eqpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                // All three joins are inner joins, so equipment with no binding, or a standard
                // with no detail rows, returns zero rows and gets the "300" branch. Rows come in
                // ascending seq order, which is the order the items are shown and saved.
                strSql = @"select S.seq,S.code,S.name,S.chkdesc,S.isscan,S.cycle  
                        from TEqpchk_Eqp A
                        inner join TEqpchk_Main B on A.eqpchkmain_code=B.code
                        inner join TEqpchk_Deta S on B.code=S.eqpchk_main_code
                        where A.eqp_code=@eqpcode
                        order by S.seq asc";
                param.Add("@eqpcode", eqpcode);
                var dt = DapperHelper.selectdata(strSql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "当前设备未设置点检标准绑定点检项目!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Records one completed equipment check: a header row in TEqpchk_Proc_Main, one
        /// TEqpchk_Proc_Deta row per item, and the code-rule counter update, all in a single
        /// DoTransaction call.
        /// </summary>
        public static ToMessage AppDeviceCheckSave(string username, AppDevicecCheck json)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            string Number = "";
            string RuleNo = "";
            List<object> listTran = new List<object>();
            try
            {
                listTran.Clear();

                // The document number is requested before the payload is validated, so an empty
                // payload still calls EncodingSeach. Its "300" message is returned unchanged, and
                // mes from here on is the object EncodingSeach returned, which the branches below
                // overwrite.
                mes = SeachEncode.EncodingSeach("2040");
                if (mes.code == "300")
                {
                    return mes;
                }
                // On success data is cast to List<string>: index 0 is the new document number
                // written as djwo, index 1 is the value written back to T_CodeRules below.
                List<string> array = (List<string>)mes.data;
                Number = array[0].ToString();
                RuleNo = array[1].ToString();

                // A null json or an empty children list is rejected before anything is queued. A
                // non-null json with a null children list throws here instead, and the catch block
                // turns that into "300" with the exception text.
                if (json == null || !(json.children.Count > 0))
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "点检项信息不能为空!";
                    mes.data = null;
                    return mes;
                }

                // The header's chk_result comes from the payload as sent and is not derived from
                // the item results.
                strSql = @"insert into TEqpchk_Proc_Main(djwo,eqp_code,eqpchkmain_code,chk_user,chk_date,chk_result) 
                        values(@djwo,@eqp_code,@eqpchkmain_code,@lm_user,@lm_date,@chk_result)";
                // Each queued entry is an anonymous object whose strSql and thisParam property
                // names are what DoTransaction reads. thisParam property names must match the @
                // names in the SQL. Dates are stored as DateTime.Now.ToString(), in the server's
                // current culture format.
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        djwo = Number,
                        eqp_code = json.code,
                        eqpchkmain_code = json.standcode,
                        lm_user = username,
                        lm_date = DateTime.Now.ToString(),
                        chk_result = json.result
                    }
                });

                // Every item row repeats the header's djwo, which links details to their header.
                // seq and cycle are taken from each child as sent and not checked against the
                // standard.
                for (int i = 0; i < json.children.Count; i++)
                {
                    strSql = @"insert into TEqpchk_Proc_Deta(seq,djwo,eqpchkdeta_code,chk_cyc,result,chk_value) 
                            values(@seq,@djwo,@eqpchkdeta_code,@chk_cyc,@result,@chk_value)";
                    listTran.Add(new
                    {
                        strSql = strSql,
                        thisParam = new
                        {
                            seq = json.children[i].seq,
                            djwo = Number,
                            eqpchkdeta_code = json.children[i].itemcode,
                            chk_cyc = json.children[i].cycle,
                            result = json.children[i].result,
                            chk_value = json.children[i].value
                        }
                    });
                }

                // The counter row updated here is rightcode "1027", while the number itself came
                // from rule "2040". The update sits in the same list as the inserts, so it runs
                // inside the same DoTransaction call.
                strSql = @"update T_CodeRules set value=@cunm2  where rightcode=@RightCode";
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        cunm2 = RuleNo,
                        RightCode = "1027"
                    }
                });

                // Only the boolean from DoTransaction decides between the success and failure
                // messages; no row counts or error details are returned from it.
                var isresult = DapperHelper.DoTransaction(listTran);
                if (isresult)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "点检成功!";
                    mes.data = null;

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "点检失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Resolves scanned equipment to its workshop and bound maintenance standard, including the
        /// standard's name and main_cycle, for the maintenance screen.
        /// </summary>
        public static ToMessage RepairScanDeviceQrCodeData(string eqpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                // Same join pattern as the check lookup: the workshop filter in WHERE removes rows
                // without a 'W' organization, while the maintenance joins stay optional and yield
                // nulls when no standard is bound.
                strSql = @"select A.code,A.name,T.org_code as wksp_code,T.org_name as wksp_name,
                        E.eapmai_code,M.name as eapmai_name,M.main_cycle  
                        from TEqpInfo A
                        left join TOrganization T on A.wksp_code=T.org_code
                        left join TEqpmai_Eqp E on A.code=E.eqp_code
                        left join TEqpmai_Main M on E.eapmai_code=M.code
                        where A.code=@eqpcode and A.enable='Y' and T.description='W'";
                param.Add("@eqpcode", eqpcode);
                var dt = DapperHelper.selectdata(strSql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "当前设备异常!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Loads the maintenance items of the standard bound to the equipment, each carrying the
        /// standard-level main_cycle, for AppDeviceRepairSave.
        /// </summary>
        public static ToMessage RepairSelectScanDeviceQrCodeItem(string eqpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                // Inner joins again make "no standard" and "standard without items" both end in
                // zero rows and the "300" branch. The message reused for that case is the same
                // text as the check-item lookup.
                strSql = @"select S.seq,S.code,S.name,S.chk_desc,S.isscan,B.main_cycle 
                        from TEqpmai_Eqp A
                        inner join TEqpmai_Main B on A.eapmai_code=B.code
                        inner join TEqpmai_Deta S on B.code=S.eapmai_code
                        where A.eqp_code=@eqpcode
                        order by S.seq asc";
                param.Add("@eqpcode", eqpcode);
                var dt = DapperHelper.selectdata(strSql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "当前设备未设置点检标准绑定点检项目!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Saves one maintenance record. Its structure mirrors AppDeviceCheckSave: a header row,
        /// per-item rows and the counter update in one transaction, with maintcyc passed separately
        /// for the header.
        /// </summary>
        public static ToMessage AppDeviceRepairSave(string username,string maintcyc,AppDevicecCheck json)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            string Number = "";
            string RuleNo = "";
            List<object> listTran = new List<object>();
            try
            {
                listTran.Clear();

                // Maintenance numbers come from rule "2041"; array[0] becomes bywo and array[1]
                // the counter value.
                mes = SeachEncode.EncodingSeach("2041");
                if (mes.code == "300")
                {
                    return mes;
                }
                List<string> array = (List<string>)mes.data;
                Number = array[0].ToString();
                RuleNo = array[1].ToString();

                if (json == null || !(json.children.Count > 0))
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "保养项信息不能为空!";
                    mes.data = null;
                    return mes;
                }

                // The header's maint_cyc comes from the maintcyc argument, while each detail row
                // below takes its own cycle from the child item.
                strSql = @"insert into TEqpmaint_Proc_Main(bywo,eqp_code,eqpmaint_code,maint_cyc,maint_result,maint_user,maint_date) 
                        values(@bywo,@eqp_code,@eqpmaint_code,@maintcyc,@maint_result,@lm_user,@lm_date)";
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        bywo = Number,
                        eqp_code = json.code,
                        eqpmaint_code = json.standcode,
                        maintcyc= maintcyc,
                        lm_user = username,
                        lm_date = DateTime.Now.ToString(),
                        maint_result = json.result
                    }
                });

                // One TEqpmaint_Proc_Deta row per child, all sharing the header's bywo.
                for (int i = 0; i < json.children.Count; i++)
                {
                    strSql = @"insert into TEqpmaint_Proc_Deta(seq,bywo,eqpmaideta_code,result,maint_cyc,maint_value) 
                            values(@seq,@bywo,@eqpmaideta_code,@result,@maint_cyc,@maint_value)";
                    listTran.Add(new
                    {
                        strSql = strSql,
                        thisParam = new
                        {
                            seq = json.children[i].seq,
                            bywo = Number,
                            eqpmaideta_code = json.children[i].itemcode,
                            maint_cyc = json.children[i].cycle,
                            result = json.children[i].result,
                            maint_value = json.children[i].value
                        }
                    });
                }

                // The counter written here is rightcode "1028", while the number came from rule
                // "2041"; it is executed together with the inserts.
                strSql = @"update T_CodeRules set value=@cunm2  where rightcode=@RightCode";
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        cunm2 = RuleNo,
                        RightCode = "1028"
                    }
                });

                var isresult = DapperHelper.DoTransaction(listTran);
                if (isresult)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "保养成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "保养失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Gatekeeper before a repair request: the equipment is returned only when it has no
        /// request that is still open, meaning any status other than CONFIR.
        /// </summary>
        public static ToMessage MaintainScanDeviceApplyQrCodeData(string eqpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                // Any request not yet verified blocks a new one. RepairVerificationScanDeviceSave
                // is the only shown step that sets CONFIR and so frees the equipment.
                strSql = @"select *  from TEqp_RepairRequest where eqp_code=@eqpcode and status<>'CONFIR'";
                param.Add("@eqpcode", eqpcode);
                var dt = DapperHelper.selectdata(strSql, param);
                if (dt.Rows.Count > 0)
                {
                    // Looking up the column as "STATUS" still finds the status column, because
                    // DataRow name lookup ignores case.
                    var dt1 = dt.AsEnumerable().Where(item => item["STATUS"].ToString().Equals("REPA")).ToArray();//已申请
                    if (dt1.Length>0)
                    {
                        mes.code = "300";
                        mes.Message = "当前设备/工位已申请,待维修!";
                        mes.data = null;
                    }
                    else
                    {
                        // Reached when open requests exist but none is REPA. In the shown flow
                        // that means COMP, set by RepairScanDeviceSave, which is still waiting for
                        // verification.
                        mes.code = "300";
                        mes.Message = "当前设备/工位已维修,待确认验证!";
                        mes.data = null;
                    }
                }
                else
                {
                    // Same equipment query as CheckScanDeviceQrCodeData, so the result also
                    // carries the check-standard code.
                    strSql = @"select A.code,A.name,T.org_code as wksp_code,T.org_name as wksp_name,E.eqpchkmain_code  
                        from TEqpInfo A
                        left join TOrganization T on A.wksp_code=T.org_code
                        left join TEqpchk_Eqp E on A.code=E.eqp_code
                        where A.code=@eqpcode and A.enable='Y' and T.description='W'";
                    // param already holds @eqpcode from the first query. Adding the same name
                    // again replaces its value in Dapper's DynamicParameters rather than creating
                    // a duplicate.
                    param.Add("@eqpcode", eqpcode);
                    var dt3 = DapperHelper.selectdata(strSql, param);
                    if (dt3.Rows.Count > 0)
                    {
                        mes.code = "200";
                        mes.Message = "查询成功!";
                        mes.data = dt3;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.Message = "当前设备/工位不存在或异常!";
                        mes.data = dt3;
                    }
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Creates a repair request (status REPA) for the equipment, saving any uploaded photos
        /// under /DeviceImage/image1 and linking them through TEqp_RepairImage rows that share the
        /// request number.
        /// </summary>
        public static ToMessage MaintainScanDeviceApplySave(string username,string eqpcode,string wkshpcode,string faultsourcecode,string faultdescr,HttpFileCollection files)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            string Number = "";
            string RuleNo = "";
            List<object> listTran = new List<object>();
            try
            {
                //添加
                listTran.Clear();

                // Request numbers come from rule "2042". On failure the message from EncodingSeach
                // is replaced with a hint to configure that rule.
                mes = SeachEncode.EncodingSeach("2042");
                if (mes.code == "300")
                {
                    mes.Message = "生成单号失败,请设置编码为【2042】的编码规则";
                    return mes;
                }
                List<string> array = (List<string>)mes.data;
                Number = array[0].ToString();
                RuleNo = array[1].ToString();

                // Files are written to disk during this loop, before any SQL runs. If a later file
                // fails the extension check, the method returns "300"; files saved by earlier
                // iterations stay on disk and no rows are inserted.
                if (files != null && files.Count > 0)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        HttpPostedFile file = files[i];
                        // hh is the 12-hour clock, so the stamp does not tell morning from
                        // afternoon. Appending the loop index keeps names apart within one
                        // request: the second file gets suffix 1.
                        string NowTime = DateTime.Now.ToString("yyyyMMddhhmmss") + i.ToString();
                        if (!IsImageFile(file.FileName))
                        {
                            mes.code = "300";
                            mes.count = 0;
                            mes.Message = "上传文件格式不正确!";
                            mes.data = null;
                            return mes;
                        }
                        // Path.GetFileName drops any directory part a client may send in FileName.
                        // The stored URL is the virtual path, and the physical location comes from
                        // MapPath on the current request.
                        string filepath = "/DeviceImage/image1/" + NowTime + Path.GetFileName(file.FileName);
                        String FullPath = HttpContext.Current.Server.MapPath(filepath);
                        file.SaveAs(FullPath);
                        // One image row per file, with wo_type "REPA" tying it to the request
                        // rather than to a later repair record.
                        strSql = @"insert into  TEqp_RepairImage(source_wo,wo_type,img1url) 
                                values(@source_wo,@wo_type,@img1url)";
                        listTran.Add(new
                        {
                            strSql = strSql,
                            thisParam = new
                            {
                                source_wo= Number,
                                wo_type= "REPA",
                                img1url= filepath
                            }
                        });
                    }
                }

                // The request row is queued after the image rows but runs in the same transaction.
                // docu_code is the number that RepairScanDeviceSave later receives as docu_code
                // and stores as source_wo.
                strSql = @"insert into  TEqp_RepairRequest(docu_code,docu_date,status,wksp_code,eqp_code,request_person,request_date,failure_descript,source) 
                                values(@docu_code,@docu_date,@status,@wksp_code,@eqp_code,@request_person,@request_date,@failure_descript,@source)";
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        docu_code = Number,
                        docu_date = DateTime.Now.ToString(),
                        status = "REPA",
                        wksp_code = wkshpcode,
                        eqp_code = eqpcode,
                        request_person=username,
                        request_date= DateTime.Now.ToString(),
                        failure_descript = faultdescr,
                        source= faultsourcecode
                    }
                });

                // Unlike the check and maintenance saves, the rightcode here matches the rule the
                // number came from, "2042".
                strSql = @"update T_CodeRules set value=@cunm2  where rightcode=@RightCode";
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        cunm2 = RuleNo,
                        RightCode = "2042"
                    }
                });
                // The request, its images and the counter update succeed or fail as one
                // DoTransaction call; files already saved to disk are not touched by its outcome.
                var isresult = DapperHelper.DoTransaction(listTran);
                if (isresult)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "维修申请成功!";
                    mes.data = null;

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "维修申请失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Lists every open repair request (status REPA) across all workshops for the repairer's
        /// pick list; it takes no filter arguments.
        /// </summary>
        public static ToMessage RepairScanDeviceQrCodeDataList()
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            try
            {
                // The CASE maps source codes 'A' to 'D' to four display labels; any other value,
                // including null, yields a null source. The inner joins drop requests whose
                // equipment or workshop row no longer exists.
                strSql = @"select A.docu_code,B.code as eqpcode,B.name as eqpname,
                        T.org_code as wksp_code,T.org_name as wksp_name,
                        A.request_person,A.request_date,
                        (case when A.source='A' then '点检' when A.source='B' then '保养' when A.source='C' then '安灯' when A.source='D' then '手工' end) as source,
                        A.failure_descript   
                        from TEqp_RepairRequest A
                        inner  join TEqpInfo B on A.eqp_code=B.code
                        inner  join TOrganization T on A.wksp_code=T.org_code
                        where T.description='W'and A.status='REPA'";
                // selecttable is used because this query has no parameters.
                var dt = DapperHelper.selecttable(strSql);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "暂无维修申请记录!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Records the completion of a repair against request docu_code. It inserts a TEqp_Repair
        /// row with status COMP, saves before and after photos, and moves the request from REPA to
        /// COMP, all in one transaction.
        /// </summary>
        public static ToMessage RepairScanDeviceSave(string docu_code, string username, string eqpcode, string wkshpcode, string faultdescr, string is_stoprepair, string repaircontent, string replaceparts, HttpFileCollection files)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            string Number = "";
            string RuleNo = "";
            List<object> listTran = new List<object>();
            try
            {
                //添加
                listTran.Clear();

                // Repair record numbers come from rule "2043"; a failure is reported with a hint
                // to configure that rule.
                mes = SeachEncode.EncodingSeach("2043");
                if (mes.code == "300")
                {
                    mes.Message = "生成单号失败,请设置编码为【2043】的编码规则";
                    return mes;
                }
                List<string> array = (List<string>)mes.data;
                Number = array[0].ToString();
                RuleNo = array[1].ToString();

                // The form field name picks the folder: "files1" photos go to image1 and fill
                // img1url, "files2" photos go to image2 and fill img2url. Each file gets its own
                // image row with the other URL left as "".
                if (files != null && files.Count > 0)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        string filepath = "";
                        string filepath1 = "";
                        string FullPath = "";
                        HttpPostedFile file = files[i];
                        string NowTime = DateTime.Now.ToString("yyyyMMddhhmmss") + i.ToString();
                        // AllKeys and the file collection are indexed in step, so AllKeys[i] is
                        // the field name of files[i].
                        string key = files.AllKeys[i].ToString();
                        if (!IsImageFile(file.FileName))
                        {
                            mes.code = "300";
                            mes.count = 0;
                            mes.Message = "上传文件格式不正确!";
                            mes.data = null;
                            return mes;
                        }
                        // A key other than "files1" or "files2" leaves both paths and FullPath as
                        // "" for the SaveAs call below.
                        if (key == "files1")
                        {
                            filepath = "/DeviceImage/image1/" + NowTime + Path.GetFileName(file.FileName);
                            FullPath = HttpContext.Current.Server.MapPath(filepath);
                        }
                        if (key == "files2")
                        {
                            filepath1 = "/DeviceImage/image2/" + NowTime + Path.GetFileName(file.FileName);
                            FullPath = HttpContext.Current.Server.MapPath(filepath1);
                        }

                        // The file is written before its row is queued, so a later failure in the
                        // loop or in the transaction leaves it on disk.
                        file.SaveAs(FullPath);
                        // wo_type "COMP" and source_wo = the new repair number let
                        // RepairVerificationScanDeviceDataSub find these images by repair code.
                        strSql = @"insert into  TEqp_RepairImage(source_wo,wo_type,img1url,img2url) 
                                values(@source_wo,@wo_type,@img1url,@img2url)";
                        listTran.Add(new
                        {
                            strSql = strSql,
                            thisParam = new
                            {
                                source_wo = Number,
                                wo_type = "COMP",
                                img1url = filepath,
                                img2url = filepath1
                            }
                        });
                    }
                }

                // source_wo keeps the request number so verification can later find and close the
                // originating request. is_shutdown is stored as given and decides what
                // RepairVerificationScanDeviceDataSub returns.
                strSql = @"insert into  TEqp_Repair(repair_code,docu_date,status,wksp_code,eqp_code,repair_person,repair_date,repair_content,repair_part,failure_descript,is_shutdown,source_wo) 
                                values(@repair_code,@docu_date,@status,@wksp_code,@eqp_code,@repair_person,@repair_date,@repair_content,@repair_part,@failure_descript,@is_shutdown,@source_wo)";
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        repair_code = Number,
                        docu_date = DateTime.Now.ToString(),
                        status = "COMP",
                        wksp_code = wkshpcode,
                        eqp_code = eqpcode,
                        repair_person = username,
                        repair_date = DateTime.Now.ToString(),
                        repair_content=repaircontent,
                        repair_part=replaceparts,
                        failure_descript = faultdescr,
                        is_shutdown=is_stoprepair,
                        source_wo= docu_code
                    }
                });

                //更改维修申请单状态
                strSql = @"update TEqp_RepairRequest set status=@status  where docu_code=@docu_code and wksp_code=@wkshpcode  and eqp_code=@eqpcode";
                // The request is matched on number, workshop and equipment together, so a
                // docu_code sent with a different workshop or equipment updates no row.
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        docu_code = docu_code,
                        wkshpcode = wkshpcode,
                        eqpcode = eqpcode,
                        status = "COMP"
                    }
                });

                // The counter row for rule "2043" is updated in the same transaction as the repair
                // inserts.
                strSql = @"update T_CodeRules set value=@cunm2  where rightcode=@RightCode";
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        cunm2 = RuleNo,
                        RightCode = "2043"
                    }
                });
                var isresult = DapperHelper.DoTransaction(listTran);
                if (isresult)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "维修申请成功!";
                    mes.data = null;

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "维修申请失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Lists all repair records in status COMP awaiting verification; the inner joins drop
        /// records whose equipment or workshop is missing.
        /// </summary>
        public static ToMessage RepairVerificationScanDeviceData()
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            try
            {
                // repair_code from this list is the key the app passes back to
                // RepairVerificationScanDeviceDataSub and RepairVerificationScanDeviceSave.
                strSql = @"select A.repair_code,B.code as eqpcode,B.name as eqpname,
                        T.org_code as wksp_code,T.org_name as wksp_name,
                        A.repair_person,A.repair_date,A.is_shutdown,
                        A.failure_descript   
                        from TEqp_Repair A
                        inner  join TEqpInfo B on A.eqp_code=B.code
                        inner  join TOrganization T on A.wksp_code=T.org_code
                        where T.description='W'and A.status='COMP'";
                var dt = DapperHelper.selecttable(strSql);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "暂无维修记录!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Builds the detail view of one completed repair as a dictionary, not a table. Keys are
        /// added only when their data exists, so the client must allow for missing keys.
        /// </summary>
        public static ToMessage RepairVerificationScanDeviceDataSub(string repair_code, string eqpcode, string wkshpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            // Keys filled below: failure_descript always; failure_descriptimg and repair_partimage
            // only when image rows exist; repair_content and repair_part only when is_shutdown is
            // "N".
            Dictionary<string, object> thisRow = new Dictionary<string, object>();
            try
            {
                // The repair is matched on code, workshop and equipment together; any mismatch
                // gives zero rows and the "300" message.
                strSql = @"select repair_code,failure_descript,is_shutdown,repair_content,repair_part   
                        from TEqp_Repair 
                        where repair_code=@repair_code and wksp_code=@wkshpcode and eqp_code=@eqpcode";
                param.Add("@repair_code", repair_code);
                param.Add("@wkshpcode", wkshpcode);
                param.Add("@eqpcode", eqpcode);
                var dt = DapperHelper.selectdata(strSql, param);
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is read, even if the three-part key matched more than
                    // one.
                    thisRow.Add("failure_descript", dt.Rows[0]["failure_descript"].ToString());

                    // param still carries the three earlier values, which this query ignores; only
                    // @source_wo is referenced.
                    strSql = @"select img1url  from TEqp_RepairImage where source_wo=@source_wo and wo_type='COMP'";
                    // source_wo here is the repair code, the same value RepairScanDeviceSave
                    // stored in TEqp_RepairImage.source_wo with wo_type "COMP".
                    param.Add("@source_wo", dt.Rows[0]["repair_code"].ToString());
                    var dt1 = DapperHelper.selectdata(strSql, param);
                    if (dt1.Rows.Count > 0)
                    {
                        thisRow.Add("failure_descriptimg", dt1);
                    }

                    // Repair content, parts and the second-photo list are returned only for the
                    // value "N"; any other is_shutdown value, including an empty one, omits all
                    // three keys.
                    if (dt.Rows[0]["is_shutdown"].ToString()=="N")
                    {
                        thisRow.Add("repair_content", dt.Rows[0]["repair_content"].ToString());
                        thisRow.Add("repair_part", dt.Rows[0]["repair_part"].ToString());

                        // Same image rows as above, read for the img2url column instead.
                        strSql = @"select img2url  from TEqp_RepairImage where source_wo=@source_wo and wo_type='COMP'";
                        // Re-adding @source_wo with the same value replaces the earlier entry
                        // rather than duplicating it.
                        param.Add("@source_wo", dt.Rows[0]["repair_code"].ToString());
                        var dt2 = DapperHelper.selectdata(strSql, param);
                        if (dt2.Rows.Count > 0)
                        {
                            thisRow.Add("repair_partimage", dt2);
                        }
                    }
                    // data is a Dictionary<string, object> mixing strings and DataTables, so its
                    // serialized shape depends on which keys were added.
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = thisRow;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "暂无维修记录!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Confirms a completed repair: it sets the TEqp_Repair row and the request it came from to
        /// CONFIR in one transaction, which also lets MaintainScanDeviceApplyQrCodeData accept a
        /// new request for that equipment.
        /// </summary>
        public static ToMessage RepairVerificationScanDeviceSave(string username, string repairwo, string eqpcode, string wkshpcode,string result)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            List<object> listTran = new List<object>();

            DynamicParameters param = new DynamicParameters();
            try
            {
                listTran.Clear();

                // The originating request number is read first, outside the transaction, because
                // the second update needs it.
                strSql = @"select source_wo   from TEqp_Repair where repair_code=@repairwo";
                param.Add("@repairwo", repairwo);
                // If repairwo matches no row, reading Rows[0] below throws, the catch returns
                // "300" with that text, and no update is executed.
                var dt = DapperHelper.selectdata(strSql, param);
                // The repair row is matched on code, workshop and equipment; verify_result is
                // stored as passed and does not change the status, which becomes CONFIR either
                // way.
                strSql = @"update TEqp_Repair set status=@status,is_verifi=@is_verifi,verify_result=@verify_result,verify_person=@verify_person,verify_date=@verify_date  
                        where repair_code=@repair_code and wksp_code=@wksp_code and eqp_code=@eqp_code";
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        status = "CONFIR",
                        is_verifi = "Y",
                        verify_result = result,
                        verify_person = username,
                        verify_date = DateTime.Now.ToString(),
                        repair_code = repairwo,
                        wksp_code = wkshpcode,
                        eqp_code = eqpcode
                    }
                });
                // Same statement text as the request update in RepairScanDeviceSave, here setting
                // CONFIR, which ends the REPA → COMP → CONFIR sequence.
                strSql = @"update TEqp_RepairRequest set status=@status  where docu_code=@docu_code and wksp_code=@wkshpcode  and eqp_code=@eqpcode";
                // A null source_wo becomes "" through ToString, which then matches no request
                // while the repair update still runs.
                listTran.Add(new
                {
                    strSql = strSql,
                    thisParam = new
                    {
                        docu_code = dt.Rows[0]["source_wo"].ToString(),
                        wkshpcode = wkshpcode,
                        eqpcode = eqpcode,
                        status = "CONFIR"
                    }
                });

                // Both updates succeed or fail together through one DoTransaction call.
                var isresult = DapperHelper.DoTransaction(listTran);
                if (isresult)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "维修验证成功!";
                    mes.data = null;

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "维修验证失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Equipment lookup for the andon call screen, using the same query and messages as
        /// CheckScanDeviceQrCodeData.
        /// </summary>
        public static ToMessage AppDeviceAnDengCallScanSearch(string eqpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                strSql = @"select A.code,A.name,T.org_code as wksp_code,T.org_name as wksp_name,E.eqpchkmain_code  
                        from TEqpInfo A
                        left join TOrganization T on A.wksp_code=T.org_code
                        left join TEqpchk_Eqp E on A.code=E.eqp_code
                        where A.code=@eqpcode and A.enable='Y' and T.description='W'";
                param.Add("@eqpcode", eqpcode);
                var dt = DapperHelper.selectdata(strSql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "当前设备/工位不存在或异常!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Lists the andon call types configured for the equipment's workshop, marks the ones
        /// already raised on this equipment, and attaches the users configured to respond to each
        /// type.
        /// </summary>
        public static ToMessage AppDeviceAnDengCallItemSearch(string eqpcode,string wkshpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            var list = new List<AnDnDate>();
            try
            {
                // flag is 'Y' when the left-joined subquery finds a START task of that type on
                // this equipment and workshop, otherwise 'N'. Several START tasks of one type
                // would repeat the row.
                strSql = @"select A.id,B.code,B.name,(case when F.type is null then 'N' else 'Y' end) flag  
                        from TAnDon_Roul_ConFig A
                        inner join TAnDonType B on A.andotype_code=B.code
                        inner  join TEqpInfo E on A.wkshp_code=e.wksp_code
                        left join(select type,wkshp_code,eqp_code  from TAnDon_Task_Info where eqp_code=@eqpcode and wkshp_code=@wkshpcode and status='START') F on A.wkshp_code=F.wkshp_code and E.code=F.eqp_code and A.andotype_code=F.type
                        where A.wkshp_code=@wkshpcode and E.code=@eqpcode and A.enable='Y'";
                param.Add("@wkshpcode", wkshpcode);
                param.Add("@eqpcode", eqpcode);
                // A config row is kept only when the equipment itself lies in the configured
                // workshop, because of the inner join on wksp_code and the E.code filter.
                var dt = DapperHelper.selectdata(strSql, param);
                if (dt.Rows.Count > 0)
                {
                    // One AnDnDate per config row, with a second query per row to fetch its users,
                    // so n call types cost n + 1 queries.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var admobj = new AnDnDate();
                        // Upper-case column names resolve because DataRow lookup by name ignores
                        // case.
                        admobj.code = dt.Rows[i]["CODE"].ToString();
                        admobj.name = dt.Rows[i]["NAME"].ToString();
                        admobj.flag = dt.Rows[i]["FLAG"].ToString();
                        admobj.children = new List<AnDnDateSub>();

                        // The users come from TAnDon_Roul_ConFigUser for this config id; inner
                        // joining TUser drops entries whose user no longer exists.
                        strSql = @"select U.usercode,U.username   
                                from TAnDon_Roul_ConFigUser A
                                inner join TUser U on A.usercode=U.usercode
                                where A.ando_cogfigid=@id";
                        // The same param object is reused; each pass replaces @id while the
                        // earlier workshop and equipment values stay in it.
                        param.Add("@id", dt.Rows[i]["ID"].ToString());
                        var dt1 = DapperHelper.selectdata(strSql, param);
                        if (dt1.Rows.Count > 0)
                        {
                            for (int j = 0; j < dt1.Rows.Count; j++)
                            {
                                var sonamdobj = new AnDnDateSub();
                                sonamdobj.usercode = dt1.Rows[j]["USERCODE"].ToString();
                                sonamdobj.username = dt1.Rows[j]["USERNAME"].ToString();
                                admobj.children.Add(sonamdobj);
                            }
                        }
                        list.Add(admobj);
                    }
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = list;
                }
                else
                {
                    // When nothing is configured the empty DataTable is returned instead of an
                    // empty list, so data changes type between the two outcomes.
                    mes.code = "300";
                    mes.Message = "当前设备未设置安灯呼叫类型或者呼叫类型已关闭!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Raises andon calls for the selected types. It refuses a type that already has a START
        /// task, then queues one task row per type and one push row per configured responder, all
        /// in one transaction.
        /// </summary>
        public static ToMessage AppDeviceAnDengCallSave(string username, string eqpcode, string wkshpcode, List<AnDnDate> json)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            int Number = 0;
            DynamicParameters param = new DynamicParameters();
            List<object> listTran = new List<object>();
            ChatHub hub = new ChatHub();
            try
            {
                listTran.Clear();
                // insertReturnId supplies a starting number that is incremented before each type
                // and written as m_id on that type's push rows. Starting from 40 with two types,
                // the first type's pushes get m_id 41 and the second's 42.
                Number = DapperHelper.insertReturnId("TAnDon_Task_Info");
                for (int i = 0; i < json.Count; i++)
                {
                    // Number advances once per type, even for a type with no children, so the m_id
                    // values follow the position of the type in json.
                    Number = Number + 1;
                    string code = json[i].code.ToString();
                    string typename = json[i].name.ToString();
                    // Duplicate check per type. It runs before the transaction and sees only
                    // committed rows, so two identical types in one payload are not caught by it.
                    strSql = @"select *   from TAnDon_Task_Info where wkshp_code=@wkshpcode and eqp_code=@eqpcode and type=@typecode and status='START'";
                    param.Add("@wkshpcode", wkshpcode);
                    param.Add("@eqpcode", eqpcode);
                    param.Add("@typecode", code);
                    var dt = DapperHelper.selectdata(strSql, param);
                    // Returning here ends the method before DoTransaction, so no row from earlier
                    // types is written either.
                    if (dt.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.Message = "当前设备已经呼叫【"+ typename + "】,请先响应!";
                        mes.data = null;
                        return mes;
                    }

                    // The new task starts in status START, the state the lookups and the response
                    // save look for.
                    strSql = @"insert into TAnDon_Task_Info(wkshp_code,eqp_code,type,start_date,start_user,status) 
                        values(@wkshp_code,@eqp_code,@type,@start_date,@start_user,@status)";
                    listTran.Add(new
                    {
                        strSql = strSql,
                        thisParam = new
                        {
                            wkshp_code = wkshpcode,
                            eqp_code = eqpcode,
                            type = code,
                            start_date = DateTime.Now.ToString(),
                            start_user = username,
                            status = "START"
                        }
                    });

                    // Each responder gets a push row with status "N". resp_user holds the child's
                    // username, not its usercode.
                    for (int j = 0; j < json[i].children.Count; j++)
                    {
                        strSql = @"insert into TAnDnMessagePush(m_id,wkshp_code,eqp_code,type,resp_user,status) 
                                    values(@m_id,@wkshp_code,@eqp_code,@type,@resp_user,@status)";
                        listTran.Add(new
                        {
                            strSql = strSql,
                            thisParam = new
                            {
                                m_id = Number,
                                wkshp_code = wkshpcode,
                                eqp_code = eqpcode,
                                type = code,
                                resp_user = json[i].children[j].username,
                                status = "N"
                            }
                        });
                    }

                }
                var isresult = DapperHelper.DoTransaction(listTran);
                if (isresult)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "呼叫成功!";
                    mes.data = null;

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "呼叫失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Lists open (START) andon calls on the scanned equipment, each with its type code and
        /// name, for the responder to pick.
        /// </summary>
        public static ToMessage AppDeviceAnDengLampResponseScanSearch(string eqpcode)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                // The equipment and organization joins are left joins, but the B.enable and
                // T.description filters in WHERE drop rows where either join found nothing.
                strSql = @"select A.eqp_code,B.name as eqp_name,T.org_name,A.type as typecode,D.name as typename   
                        from TAnDon_Task_Info A
                        left join  TEqpInfo B on A.eqp_code=B.code
                        left join  TOrganization T on B.wksp_code=T.org_code
                        left join  TAnDonType D on A.type=D.code
                        where A.eqp_code=@eqpcode and A.status='START' and B.enable='Y' and T.description='W' ";
                param.Add("@eqpcode", eqpcode);
                var dt = DapperHelper.selectdata(strSql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.Message = "当前设备/工位未安灯呼叫!";
                    mes.data = dt;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Closes the chosen open calls on the equipment: each START task of a listed type gets the
        /// responder, the response time, status CLOSED and the elapsed time as text, in one
        /// transaction.
        /// </summary>
        public static ToMessage AppDeviceAnDengLampResponseSave(string username, string eqpcode, string wkshpcode,List<ObjectData> json)
        {
            ToMessage mes = new ToMessage();
            string strSql = "";
            DynamicParameters param = new DynamicParameters();
            List<object> listTran = new List<object>();
            ChatHub hub = new ChatHub();
            try
            {
                listTran.Clear();
                // Only code from each entry decides which tasks close; typename is read but not
                // used in the SQL.
                for (int j = 0; j < json.Count; j++)
                {
                    string code = json[j].code.ToString();
                    string typename = json[j].name.ToString();

                    // taking is built from the seconds between start_date and @resp_date: whole
                    // days, then hours, minutes and seconds of the remainder. For 93784 seconds:
                    // 93784/86400 = 1 day, 7384/3600 = 2 hours, 184/60 = 3 minutes, 4 seconds.
                    // Every START task of that type on the equipment closes, not just one.
                    strSql = @"update TAnDon_Task_Info set resp_user=@resp_user,resp_date=@resp_date,status='CLOSED',taking=cast ( cast ( datediff ( ss, start_date, @resp_date) / ( 60 * 60 * 24 ) as int ) as varchar ) + '天' + 
                            cast ( cast ( datediff ( ss, start_date, @resp_date ) % 86400 / 3600 as int ) as varchar ) + '小时' + 
	                        cast ( cast ( datediff ( ss, start_date, @resp_date ) % 3600 / 60 as int ) as varchar ) + '分' + 
	                        cast ( cast ( datediff ( ss, start_date, @resp_date ) % 60 as int ) as varchar ) + '秒'
                            where wkshp_code=@wkshp_code and eqp_code=@eqp_code and type=@type and status='START'";
                    listTran.Add(new
                    {
                        strSql = strSql,
                        thisParam = new
                        {
                            wkshp_code = wkshpcode,
                            eqp_code = eqpcode,
                            type = code,
                            resp_date = DateTime.Now.ToString(),
                            resp_user = username,
                            status = "START"
                        }
                    });
                }
                // All updates run in one DoTransaction call; its result alone picks the success or
                // failure message.
                var isresult = DapperHelper.DoTransaction(listTran);
                if (isresult)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "响应成功!";
                    mes.data = null;

                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "响应失败!";
                    mes.data = null;
                }
            }
            catch (Exception err)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = err.Message;
                mes.data = null;
            }
            return mes;
        }
        
    }
}
