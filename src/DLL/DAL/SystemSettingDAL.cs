/*
 * Provides data access for system settings: numbering rules per right, workshop announcements, and
 * SOP document files with their versions. Search methods build a where fragment out of "and ..."
 * clauses whose values go in as Dapper parameters. They then hand the query, with the sort and
 * range arguments, to DapperHelper.GetPageList and report the total through mes.count. Writes
 * either run one statement through DapperHelper.SQL or queue statement-and-parameter objects for
 * DapperHelper.DoTransaction. Every method catches exceptions into the returned ToMessage: code
 * 200 means success, and 300 means failure or exception, with count and data cleared.
 */
using Dapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using VueWebApi.Tools;

namespace VueWebApi.DLL.DAL
{
    public class SystemSettingDAL
    {
        /// <summary>
        /// Methods that need a table declare their own local dt, which hides this static field
        /// inside them.
        /// </summary>
        public static DataTable dt;
        public static string strProcName = "";
        public static bool res;
        public static List<SqlParameter> listStr = new List<SqlParameter>();
        public static SqlParameter[] parameters;

        /// <summary>
        /// Pages the list of rights together with their numbering rule, if any. The left join keeps
        /// rights that have no T_CodeRules row, giving them null prefix, filingdate and incbit.
        /// Rows with parent_id '0' or is_delete '1' are left out.
        /// </summary>
        public static ToMessage EncodingRules(string rightname, string prefix, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                // Both filters are substring matches, and null and empty are treated alike as no
                // filter. Each value goes in as a parameter and is wrapped in % on the SQL side.
                if (rightname != "" && rightname != null)
                {
                    strWhere += "and A.right_name like '%'+@rightname+'%' ";
                    param.Add("@rightname", rightname);
                }
                if (prefix != "" && prefix != null)
                {
                    strWhere += "and B.prefix like '%'+@prefix+'%' ";
                    param.Add("@prefix", prefix);
                }
                // With no filter the fragment becomes "and 1=1 ", which is appended after the
                // fixed where conditions and leaves the result unchanged.
                if (strWhere == "")
                {
                    strWhere = "and 1=1 ";
                }
                int totalCount = 0;
                string selectSql = @"select A.right_code,A.right_name,B.prefix,B.filingdate,B.incbit,A.Type  from TRight A
							left join T_CodeRules B on A.right_code=B.rightcode
							where  A.parent_id<>'0' and A.is_delete<>'1' " +strWhere ;
                // totalCount comes back through the out argument and becomes mes.count, while data
                // holds the rows returned for the requested range.
                var entities = DapperHelper.GetPageList<object>(selectSql, param, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = entities.ToList();
            }
            catch (Exception ex)
            {
                // Any exception, from building the query or from the helper, becomes code 300 with
                // the exception text as the message.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Creates or updates the numbering rule of one right, keyed by rightcode. An existing
        /// T_CodeRules row gets its prefix, filingdate and incbit overwritten, and a new row also
        /// gets a starting value.
        /// </summary>
        public static ToMessage SaveEncodingRules(string rightcode, string rightname, string prefix, string filingdate, string incbit, string lm_user)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> sqlList = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                sql = "select rightcode from  T_CodeRules  where rightcode=@rightcode";
                param.Add("@rightcode", rightcode);
                DataTable dt = DapperHelper.selectdata(sql, param);
                if (dt.Rows.Count > 0)//存在则更新
                {
                    // The update leaves rightname and value as stored, and lm_date receives the
                    // current time through the @CreateDate parameter.
                    sql = "update T_CodeRules set prefix=@prefix,filingdate=@filingdate,incbit=@incbit,lm_user=@lm_user,lm_date=@CreateDate where rightcode=@rightcode";
                    param.Add("@prefix", prefix);
                    param.Add("@filingdate", filingdate);
                    param.Add("@incbit", incbit);
                    param.Add("@lm_user", lm_user);
                    param.Add("@CreateDate", DateTime.Now.ToString());
                    // @rightcode was already added for the select above; adding it again under the
                    // same name carries the same value.
                    param.Add("@rightcode", rightcode);
                    var result = DapperHelper.SQL(sql, param);
                    // A result above zero is reported as success; zero or less gives code 300 with
                    // a failure message.
                    if (result > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败!";
                        mes.data = null;
                    }
                }
                else
                {
                    string npartname = "";
                    // The starting value is a string of incbit zeros, so "4" gives "0000" and "0"
                    // gives an empty string. A non-numeric incbit makes int.Parse throw before the
                    // insert, which ends in code 300.
                    for (int i = 0; i < int.Parse(incbit); i++)
                    {
                        npartname += "0";
                    }
                    //新增
                    sql = @"insert into T_CodeRules(rightcode,rightname,prefix,filingdate,incbit,value,lm_user,lm_date) 
                            values(@rightcode,@rightname,@prefix,@filingdate,@incbit,@value,@lm_user,@lm_date)";
                    param.Add("@rightcode", rightcode);
                    param.Add("@rightname", rightname);
                    param.Add("@prefix", prefix);
                    param.Add("@filingdate", filingdate);
                    param.Add("@incbit", incbit);
                    param.Add("@value", npartname);
                    param.Add("@lm_user", lm_user);
                    param.Add("@lm_date", DateTime.Now.ToString());
                    var result = DapperHelper.SQL(sql, param);
                    if (result > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败!";
                        mes.data = null;
                    }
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
        /// Builds the next number for the right through SeachEncode and returns that result.
        /// </summary>
        public static ToMessage NewEncodingRules(string rightcode)
        {
            ToMessage mes = SeachEncode.EncodingSeach(rightcode);
            return mes;
        }

        /// <summary>
        /// Pages announcements. wkspcode, cancel and level must match exactly, while title and
        /// contents are substring matches.
        /// </summary>
        public static ToMessage SystemAnnouncementSearch(string wkspcode, string ancetitle, string ancecont, string cancel, string level, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                if (wkspcode != "" && wkspcode != null)
                {
                    strWhere += "and A.wksp_code=@wkspcode ";
                    param.Add("@wkspcode", wkspcode);
                }
                if (ancetitle != "" && ancetitle != null)
                {
                    strWhere += "and A.title like '%'+@ancetitle+'%' ";
                    param.Add("@ancetitle", ancetitle);
                }
                if (ancecont != "" && ancecont != null)
                {
                    strWhere += "and A.contents like '%'+@ancecont+'%' ";
                    param.Add("@ancecont", ancecont);
                }
                if (cancel != "" && cancel != null)
                {
                    strWhere += "and A.if_cancel=@cancel ";
                    param.Add("@cancel", cancel);
                }
                if (level != "" && level != null)
                {
                    strWhere += "and A.priority=@level ";
                    param.Add("@level", level);
                }
                if (strWhere == "")
                {
                    strWhere = "and 1=1 ";
                }
                int totalCount = 0;
                // TOrganization is left joined, but the where test T.description='W' fails on
                // nulls. So any announcement whose wksp_code has no matching organization row is
                // dropped. Only rows with is_delete '0' come back, and lm_user is replaced by the
                // user's name.
                string selectSql = @"select A.id,A.wksp_code,T.org_name as wksp_name,A.title,A.contents,U.username as lm_user,A.lm_date,A.if_cancel,A.cancel_date,A.priority
                            from TSystemAnnouncement A
                            left join TOrganization T on A.wksp_code=T.org_code
                            left join TUser U on A.lm_user=U.usercode
                            where T.description='W' and A.is_delete='0' " + strWhere;
                var entities = DapperHelper.GetPageList<object>(selectSql, param, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = entities.ToList();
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
        /// Adds one announcement per workshop row in dt, or rewrites the announcement with the
        /// given id. opertype must be exactly "Add" or "Update"; any other value runs nothing and
        /// returns the ToMessage with no field set here.
        /// </summary>
        public static ToMessage SystemAnnouncementAddUpdate(string id,DataTable dt, string ancetitle, string ancecont, string cancel, string level, string username, string opertype)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            List<object> sqlList = new List<object>();
            string CancelDate = "";//取消时间
            try
            {
                // Only cancel "Y" stamps a cancel time. Any other value stores an empty
                // cancel_date, which on update replaces an earlier stamp.
                if (cancel=="Y")
                {
                    CancelDate = DateTime.Now.ToString();
                }
                if (opertype=="Add")
                {
                    // Each row of dt adds one insert using its WKSP_CODE column, and all of them
                    // go to DoTransaction in one call, sharing one success flag. For example,
                    // three selected workshops give three rows with the same title and contents.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        sql = @"insert into TSystemAnnouncement(wksp_code,title,contents,if_cancel,cancel_date,lm_user,lm_date,priority)
                                values(@wksp_code,@title,@contents,@if_cancel,@cancel_date,@lm_user,@lm_date,@priority)";
                        sqlList.Add(new
                        {
                            strSql = sql,
                            dy = new
                            {
                                wksp_code = dt.Rows[i]["WKSP_CODE"].ToString(),
                                title = ancetitle,
                                contents = ancecont,
                                if_cancel = cancel,
                                cancel_date = CancelDate,
                                lm_user = username,
                                lm_date = DateTime.Now.ToString(),
                                priority = level,
                            }
                        });
                    }

                    var bol = DapperHelper.DoTransaction(sqlList);
                    if (bol)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败!";
                        mes.data = null;
                    }
                }
                if (opertype=="Update")
                {
                    // Update takes the workshop only from the first row of dt; an empty dt throws
                    // on Rows[0] and ends in code 300.
                    sql = "update TSystemAnnouncement set wksp_code=@wksp_code,title=@title,contents=@contents,if_cancel=@if_cancel,cancel_date=@cancel_date,lm_user=@lm_user,lm_date=@lm_date,priority=@priority where id=@id";
                    sqlList.Add(new
                    {
                        strSql = sql,
                        dy = new
                        {
                            id=id,
                            wksp_code = dt.Rows[0]["WKSP_CODE"].ToString(),
                            title = ancetitle,
                            contents = ancecont,
                            if_cancel = cancel,
                            cancel_date = CancelDate,
                            lm_user = username,
                            lm_date = DateTime.Now.ToString(),
                            priority = level,
                        }
                    });
                    var bol = DapperHelper.DoTransaction(sqlList);
                    if (bol)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "修改操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "修改操作失败!";
                        mes.data = null;
                    }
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

        public static ToMessage SystemAnnouncementDelete(string id)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> sqlList = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                sqlList.Clear();
                sql = "delete TSystemAnnouncement where id=@id";
                sqlList.Add(new
                {
                    strSql = sql,
                    dy = new { id }
                });
                var bol = DapperHelper.DoTransaction(sqlList);
                if (bol)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "操作成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "操作失败!";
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
        /// Pages SOP files using one free-text search over part, device type, file type, file name,
        /// version and user name. It can also keep only the newest version per material and file
        /// type.
        /// </summary>
        public static ToMessage SystemSopSearch(string search,string check, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                if (search != "" && search != null)
                {
                    // The columns are concatenated with nulls turned into empty strings, so a term
                    // can match anywhere in the joined text, even across the boundary of two
                    // columns.
                    strWhere += "and concat(isnull(AA.partcode,''),isnull(AA.partname,''),isnull(AA.partname,''),isnull(AA.eqptype_name,''),isnull(AA.filetype_name,''),isnull(AA.file_name,''),isnull(AA.file_version,''),isnull(AA.username,'')) like '%'+@search+'%' ";
                    param.Add("@search", search);
                }
                // rn is numbered per materiel_code and filetype_code with the highest numeric
                // version first, so rn=1 keeps one latest file per pair.
                if(check=="Y")
                {
                    strWhere += "and AA.rn=1 ";
                    param.Add("@rn",1 );
                }
                if (strWhere == "")
                {
                    strWhere = "and 1=1 ";
                }
                // Every fragment starts with "and ", and the query ends in "where " with no fixed
                // condition, so the first three characters are cut. For example, "and AA.rn=1 "
                // becomes " AA.rn=1 " and "and 1=1 " becomes " 1=1 ".
                strWhere = strWhere.Substring(3);
                int totalCount = 0;
                // Versions are ordered by file_version with every 'V' removed and try_cast to int,
                // so "V12" ranks as 12 above "V9" as 9. Text that does not convert becomes null
                // and sorts after the numbered versions in descending order. File types other than
                // P001, P002 and P003 get a null filetype_name.
                string selectSql = @"select AA.id,AA.partcode,AA.partname,AA.partspec,AA.eqptype_code,AA.eqptype_name,AA.filetype_code,AA.filetype_name,AA.file_name,AA.file_version,AA.file_path,
                            AA.username,AA.lm_date,AA.rn  from(
                            select A.id,M.partcode,M.partname,M.partspec,A.eqptype_code,T.name as eqptype_name,A.filetype_code,
                            (case when A.filetype_code='P001' then '作业指导书' when A.filetype_code='P002' then '检验指导书' when A.filetype_code='P003' then '图纸'  end) as filetype_name,
                            A.file_name,A.file_version,A.file_path,U.username,A.lm_date,
                            row_number() over(partition by A.materiel_code,A.filetype_code order by try_cast(replace(A.file_version,'V','') as int) desc) rn  
                            from  TK_Sop_Matfile A
                            left  join TMateriel_Info M on A.materiel_code=M.partcode
                            left  join TEqpType T on A.eqptype_code=T.code
                            left  join TUser U on A.lm_user=U.usercode
                            ) as AA  where  "+ strWhere;
                var entities = DapperHelper.GetPageList<object>(selectSql, param, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = entities.ToList();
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
        /// Returns the code and name of every device type, ordered by code, as a DataTable; count
        /// is not set on success.
        /// </summary>
        public static ToMessage SystemSopDeviceSearch()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                sql = @"select code,name   from TEqpType order by code";
                DataTable dt = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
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
        /// Proposes the next version label for a material, device type and file type. It takes the
        /// number after the first 'V' of each stored version, adds one to the largest and prefixes
        /// "V". For example, V1 and V3 give "V4", and no stored files give isnull(...,0)+1, which
        /// is "V1".
        /// </summary>
        public static ToMessage SystemSopMaxVersion(string devicetypecode,string filetypecode,string partcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                // max runs over the version text converted to an integer, so a non-numeric suffix
                // makes the query fail and the catch returns code 300.
                sql = @"select isnull(max(cast(substring(file_version,charindex('V',file_version)+1,len(file_version)-charindex('V',file_version)) as int)),0)+1 as file_version    
                        from TK_Sop_Matfile where materiel_code=@partcode and eqptype_code=@devicetypecode and filetype_code=@filetypecode ";
                param.Add("@devicetypecode", devicetypecode);
                param.Add("@filetypecode", filetypecode);
                param.Add("@partcode", partcode);
                DataTable dt = DapperHelper.selectdata(sql, param);
                if (dt.Rows.Count>0)
                {
                    mes.code = "200";
                    mes.Message = "获取版本号成功!";
                    mes.data = "V" + dt.Rows[0]["file_version"].ToString();
                }
                else
                {
                    mes.code ="300";
                    mes.Message = "获取版本号失败!";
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
        /// Inserts one TK_Sop_Matfile row for an uploaded file, storing partcode as materiel_code
        /// and devicetypecode as eqptype_code, the columns the search and version queries filter
        /// on. strPath is kept as file_path, which SystemSopDelete later passes to Server.MapPath,
        /// so it has to be a path MapPath accepts.
        /// </summary>
        public static ToMessage SystemSopSava(string devicetypecode, string filetypecode, string partcode,string fileversion,string file_name,string defilename,string username,string strPath)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> sqlList = new List<object>();
            try
            {
                sql = @"insert into TK_Sop_Matfile(materiel_code,eqptype_code,filetype_code,file_name,define_name,file_version,file_path,lm_user,lm_date)
                        values(@materiel_code,@eqptype_code,@filetype_code,@file_name,@define_name,@file_version,@file_path,@lm_user,@lm_date)";
                sqlList.Add(new
                {
                    strSql = sql,
                    dy = new
                    {
                        materiel_code= partcode,
                        eqptype_code= devicetypecode,
                        filetype_code= filetypecode,
                        file_name= file_name,
                        define_name= defilename,
                        file_version= fileversion,
                        file_path= strPath,
                        lm_user= username,
                        lm_date= DateTime.Now.ToString(),
                    }
                });
                // The single insert goes through DoTransaction, and its boolean alone decides
                // whether the upload is reported as done.
                var bol = DapperHelper.DoTransaction(sqlList);
                if (bol)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "上传成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "上传失败!";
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
        /// Deletes an SOP row by id, then deletes the file its stored file_path points to, resolved
        /// to a server path through MapPath.
        /// </summary>
        public static ToMessage SystemSopDelete(string id,string filepath)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> sqlList = new List<object>();
            try
            {
                sqlList.Clear();
                DynamicParameters param = new DynamicParameters();
                param.Add("@id", id);
                // The stored path is read before the delete, because once the row is gone it
                // cannot be looked up. A missing row gives an empty path, and no file is touched.
                DataTable dtFile = DapperHelper.selectdata("select file_path from TK_Sop_Matfile where id=@id", param);
                string storedPath = dtFile.Rows.Count > 0 ? dtFile.Rows[0]["file_path"].ToString() : "";
                sql = "delete TK_Sop_Matfile where id=@id";
                sqlList.Add(new
                {
                    strSql = sql,
                    dy = new { id }
                });
                var bol = DapperHelper.DoTransaction(sqlList);
                // The file is removed whenever a path was found and the file exists, after the
                // transaction call and whatever flag it returned. MapPath needs a current HTTP
                // request, and any failure here lands in the catch with code 300 even though the
                // row delete has already run.
                if (!string.IsNullOrEmpty(storedPath))
                {
                    var save = HttpContext.Current.Server.MapPath(storedPath);
                    if (System.IO.File.Exists(save))//删除该文件
                    {
                        System.IO.File.Delete(save);
                    }
                }
                if (bol)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除失败!";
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

    }
}
