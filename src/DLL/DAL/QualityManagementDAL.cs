/*
 * Provides the quality-management data access: search, add, update and delete for defect
 * definitions, step check items and step check standards, plus search and export of step check
 * records. Each method builds parameterized SQL with Dapper DynamicParameters or anonymous
 * parameter objects and hands it to DapperHelper. Reads go through GetPageList, selectdata or
 * selecttable, and writes are collected as a list of { sql, parames } objects for DoTransaction.
 * Every method catches its own exceptions and returns a ToMessage with code "200" on success or
 * "300" on refusal or failure, so callers never see a thrown exception. Working values live in
 * locals, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VueWebApi.Tools;
using System.Data;
using System.Data.SqlClient;
using Dapper;
using Newtonsoft.Json;
using VueWebApi.Models;
namespace VueWebApi.DLL.DAL
{
    public class QualityManagementDAL
    {
        public static DataTable dt;
        public static string strProcName = "";
        public static bool res;
        public static SqlParameter[] parameters;
        public static List<SqlParameter> listStr = new List<SqlParameter>();

        /// <summary>
        /// Paged search over TDefect rows not flagged is_delete='1', with optional substring
        /// filters on code, name and description. The last-modifying user code is swapped for the
        /// user's name through a left join on TUser, so a row whose user is missing still appears
        /// with a null lm_user. Paging, sorting and the total count are all delegated to
        /// DapperHelper.GetPageList.
        /// </summary>
        public static ToMessage DedectSearch(string defectcode, string defectname, string defectdescr, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            // Every filter fragment starts with "and" because the base query already ends with the
            // is_delete condition, so fragments can be appended in any combination with no
            // leading-keyword handling.
            string sqlWhere = "";
            try
            {
                // A null or empty argument adds no condition. For example, defectcode "D0" with
                // the other two empty yields the clause "and A.code like '%'+@defectcode+'%' " and
                // one parameter.
                if (defectcode != "" && defectcode != null)
                {
                    // The value stays a bound parameter and only the percent signs are
                    // concatenated in SQL, so the input cannot change the statement's shape; a '%'
                    // or '_' typed by the user still acts as a LIKE wildcard.
                    sqlWhere += "and A.code like '%'+@defectcode+'%' ";
                    param.Add("@defectcode",defectcode);
                }
                if (defectname != "" && defectname != null)
                {
                    sqlWhere += "and A.name like '%'+@defectname+'%' ";
                    param.Add("@defectname", defectname);
                }
                if (defectdescr != "" && defectdescr != null)
                {
                    sqlWhere += "and A.descr like '%'+@defectdescr+'%' ";
                    param.Add("@defectdescr", defectdescr);
                }
               // Initialised only because it is passed as an out argument; GetPageList supplies
               // the real value.
               int totalCount = 0;
               string sql = @"select A.code,A.name,A.descr,U.username as lm_user,A.lm_date  from TDefect A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + sqlWhere;
               // prop and order name the sort column and direction and startNum/endNum select the
               // page; how they are applied is up to GetPageList, which also reports the unpaged
               // match count through totalCount.
               var re =DapperHelper.GetPageList<object>(sql, param, prop, order, startNum, endNum, out totalCount);
               mes.code = "200";
               mes.Message = "查询成功!";
               // count carries the total number of matches across all pages, not the size of the
               // returned page.
               mes.count = totalCount;
               mes.data = re.ToList();
            }
            catch(Exception ex)
            {
                // Any exception, including SQL errors from a bad sort column, ends here: the
                // exception text becomes the message and data is cleared.
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// Inserts or updates one TDefect row, chosen by opertype. lm_user is stored as the given
        /// username and lm_date as the current time. The single statement still goes through
        /// DoTransaction, and its boolean result picks the success or failure message.
        /// </summary>
        public static ToMessage AddUpdateDedect(string defectcode, string defectname, string defectdescr,string opertype,string username)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            List<object> sqllist = new List<object>();
            try
            {
                // The comparison is exact and case-sensitive. An opertype other than "Add" or
                // "Update" runs no SQL and returns the ToMessage exactly as constructed, with no
                // code or message set here.
                if (opertype == "Add")
                {
                    sql = @"insert into TDefect(code,name,descr,lm_user,lm_date)
                                values(@defectcode,@defectname,@defectdescr,@username,@CreateDate)";
                    // Each batch entry is an anonymous object whose sql and parames members
                    // DapperHelper reads; the names inside parames must match the @ placeholders
                    // in the statement.
                    sqllist.Add(new
                    {
                        sql = sql,
                        parames = new
                        {
                            defectcode = defectcode,
                            defectname=defectname,
                            defectdescr = defectdescr,
                            username=username,
                            CreateDate=DateTime.Now.ToString()
                        }
                    });
                    // The returned flag is the only signal of success; nothing here checks how
                    // many rows were inserted.
                    var re = DapperHelper.DoTransaction(sqllist);
                    if (re)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "缺陷定义新增成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "缺陷定义新增失败!";
                        mes.data = null;
                    }
                }
                // Update rewrites name, description and the last-modified user and time of the row
                // whose code matches; the code itself cannot be changed through this path.
                if (opertype == "Update")
                {
                    sql = @"update TDefect set name=@defectname,descr=@defectdescr,lm_user=@username,lm_date=@CreateDate where code=@defectcode";
                    sqllist.Add(new
                    {
                        sql = sql,
                        parames = new
                        {
                            defectcode = defectcode,
                            defectname = defectname,
                            defectdescr = defectdescr,
                            username =username,
                            CreateDate=DateTime.Now.ToString()
                        }
                    });
                    var re = DapperHelper.DoTransaction(sqllist);
                    if (re)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "缺陷定义修改成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "缺陷定义修改失败!";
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
        /// Hard-deletes a defect definition, but only when no work-record defect row in
        /// CSR_WorkRecord_Defect refers to its code.
        /// </summary>
        public static ToMessage DeleteDedect(string defectcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> sqllist = new List<object>();
            DynamicParameters param=new DynamicParameters();
            try
            {
                // Reference check: if any row uses this defect code, the method stops with a code
                // "300" refusal before touching TDefect.
                sql = @"select * from  CSR_WorkRecord_Defect  where defect_code=@defectcode";
                param.Add("@defectcode", defectcode);
                var dt = DapperHelper.selectdata(sql,param);
                if (dt.Rows.Count>0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前缺陷项已生成报工缺陷记录,不允许删除!";
                    mes.data = null;       
                    // Returns early so that a referenced defect is never deleted.
                    return mes;
                }
                // The row is physically removed rather than flagged with is_delete, although
                // DedectSearch hides rows whose is_delete is '1'.
                sql = @"delete TDefect  where code=@defectcode";
                sqllist.Add(new
                {
                    sql=sql,
                    parames = new
                    {
                        defectcode = defectcode,
                    }
                });
                // A delete that matches no row still goes through DoTransaction, and its result
                // alone decides the message.
                var re = DapperHelper.DoTransaction(sqllist);
                if (re)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "缺陷删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "缺陷删除失败!";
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
        /// Paged search over step check standard headers in TStepCheckStandard. It follows the same
        /// pattern as DedectSearch: optional substring filters appended after the is_delete
        /// condition, a TUser join for the modifier's name, and paging, sorting and total count
        /// from GetPageList.
        /// </summary>
        public static ToMessage StepCheckStanedSearch(string stanedcode,string stanedname,string staneddescr,int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string sqlWhere = "";
            try
            {
                // Null or empty filters are skipped; each non-empty one adds an "and ... like"
                // fragment and its parameter.
                if (stanedcode != "" && stanedcode != null)
                {
                    sqlWhere += "and A.code like '%'+@stanedcode+'%' ";
                    param.Add("@stanedcode", stanedcode);
                }
                if (stanedname != "" && stanedname != null)
                {
                    sqlWhere += "and A.name like '%'+@stanedname+'%' ";
                    param.Add("@stanedname", stanedname);
                }
                if (staneddescr != "" && staneddescr != null)
                {
                    sqlWhere += "and A.descr like '%'+@staneddescr+'%' ";
                    param.Add("@staneddescr", staneddescr);
                }
                int totalCount = 0;
                string sql = @"select A.code,A.name,A.descr,U.username as lm_user,A.lm_date  from TStepCheckStandard A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + sqlWhere;
                // count is set from totalCount, the number of matches before paging.
                var re = DapperHelper.GetPageList<object>(sql, param, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = re.ToList();
            }
            catch(Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// Loads one step check standard for editing. The header row fills a RoutEdit, and Data
        /// gets the standard's check-item rows in sequence order. The parameter is named defectcode
        /// but is matched against TStepCheckStandard.code.
        /// </summary>
        public static ToMessage EditStepCheckStanedSearch(string defectcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                sql = @"select code,name,descr
                        from TStepCheckStandard
                        where code=@defectcode and is_delete<>'1'";
                param.Add("@defectcode", defectcode);
                // selectdata returns a DataTable; only its first row is read below, so if several
                // non-deleted rows share the code, the first one returned wins.
                var re = DapperHelper.selectdata(sql,param);
                RoutEdit rout = new RoutEdit();
                if (re.Rows.Count>0)
                {
                    // The SQL yields lower-case column names. DataTable column lookup by name
                    // falls back to a case-insensitive match, so "CODE" finds the code column.
                    rout.code = re.Rows[0]["CODE"].ToString();
                    rout.name=re.Rows[0]["NAME"].ToString();
                    rout.description=re.Rows[0]["DESCR"].ToString();
                }
                else
                {
                    // When no non-deleted standard exists, the method returns code "300" without
                    // running the item query.
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "无工序检验标准信息!";
                    mes.data = null;
                    return mes;
                }
                // Sub rows are read in stepcheckitem_seq order. Because the filter on B.is_delete
                // sits in the WHERE clause, a sub row whose item is soft-deleted, or has no
                // matching TStepCheckItem, is dropped: a null B.is_delete fails the comparison.
                sql = @"select B.code,B.name,A.stepcheckitem_desc  from TStepCheckStandardSub A
                        left join TStepCheckItem  B on A.stepcheckitem_code=B.code
                        where B.is_delete<>'1' and A.stepstaned_code=@stepstaned_code order by A.stepcheckitem_seq asc";
                // The same DynamicParameters object is reused, so @defectcode is still bound
                // alongside @stepstaned_code even though this query ignores it.
                param.Add("@stepstaned_code", rout.code);
                var TakeBeforestepinfo = DapperHelper.selectdata(sql, param);
                // The DataTable goes to the caller as is, with columns code, name and
                // stepcheckitem_desc.
                rout.Data = TakeBeforestepinfo;
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = rout;
            }
            catch(Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Returns every step check item not flagged is_delete='1', without paging or filters, for
        /// use as a pick list when building a standard.
        /// </summary>
        public static ToMessage StepCheckItemSelect()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                sql = @"select code,name,descr from TStepCheckItem where is_delete<>'1' ";
                // selecttable takes no parameters, which fits here because the statement is fixed
                // text with nothing from the caller.
                var re = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = re;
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
        /// Deletes a step check standard with all of its item rows, but only when no
        /// TStepCheckRecord row refers to it through checkstaned_code.
        /// </summary>
        public static ToMessage DeleteStepCheckStaned(string stanedcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> sqllist = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                sql = @"select * from  TStepCheckRecord  where checkstaned_code=@stanedcode";
                param.Add("@stanedcode", stanedcode);
                var dt = DapperHelper.selectdata(sql, param);
                // Any inspection record that uses this standard blocks deletion and returns a
                // refusal message.
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前检验标准已生成检验记录,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // The header and its TStepCheckStandardSub rows are queued as two statements in
                // one DoTransaction batch, so both deletes are submitted together and share one
                // success flag.
                sql = @"delete TStepCheckStandard  where code=@stanedcode";
                sqllist.Add(new
                {
                    sql = sql,
                    parames = new
                    {
                        stanedcode = stanedcode,
                    }
                });
                sql = @"delete TStepCheckStandardSub  where stepstaned_code=@stanedcode";
                sqllist.Add(new
                {
                    sql = sql,
                    parames = new
                    {
                        stanedcode = stanedcode,
                    }
                });
                // Like DeleteDedect, this is a physical delete, not an is_delete flag.
                var re = DapperHelper.DoTransaction(sqllist);
                if (re)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "工序检验标准删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工序检验标准删除失败!";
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
        /// Saves a step check standard from a RoutEdit: the header from code, name and description,
        /// and one TStepCheckStandardSub row per row of json.Data. The Data table must carry
        /// STEPCHECKITEM_SEQ, STEPCHECKITEM_CODE and STEPCHECKITEM_DESC columns (matched without
        /// regard to case). All statements go into a single DoTransaction batch. Any opertype other
        /// than "Add" or "Update" runs nothing and returns the empty ToMessage.
        /// </summary>
        public static ToMessage AddUpdateStepCheckStaned(string opertype, RoutEdit json,string username)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            List<object> sqllist = new List<object>();
            try
            {
                if (opertype == "Add")
                {
                    // The header insert is queued first so that it comes ahead of the child rows
                    // that refer to its code.
                    sql = @"insert into TStepCheckStandard(code,name,descr,lm_user,lm_date) values(@code,@name,@descr,@lm_user,@lm_date)";
                    sqllist.Add(new
                    {
                        sql = sql,
                        parames = new
                        {
                            code=json.code,
                            name=json.name,
                            descr=json.description,
                            lm_user=username,
                            lm_date=DateTime.Now.ToString()
                        }
                    });
                    // One insert per Data row. For example, three item rows give a batch of four
                    // statements: the header plus three subs. An empty Data table still inserts
                    // the header alone.
                    for (int i = 0; i < json.Data.Rows.Count; i++)
                    {
                        sql = @"insert TStepCheckStandardSub (stepstaned_code,stepcheckitem_seq,stepcheckitem_code,stepcheckitem_desc,lm_user,lm_date) 
                                values(@stepstaned_code,@stepcheckitem_seq,@stepcheckitem_code,@stepcheckitem_desc,@lm_user,@lm_date)";
                        // Convert.ToInt32 throws on an empty or non-numeric sequence and a null
                        // Data throws too; either happens while the batch is being built, so the
                        // catch returns "300" and no statement has been sent.
                        sqllist.Add(new
                        {
                            sql = sql,
                            parames = new
                            {
                                stepstaned_code=json.code,
                                stepcheckitem_seq=Convert.ToInt32(json.Data.Rows[i]["STEPCHECKITEM_SEQ"].ToString()),
                                stepcheckitem_code = json.Data.Rows[i]["STEPCHECKITEM_CODE"].ToString(),
                                stepcheckitem_desc =json.Data.Rows[i]["STEPCHECKITEM_DESC"].ToString(),
                                lm_user=username,
                                lm_date=DateTime.Now.ToString()
                            }
                        });
                    }
                    // The batch is submitted only after every row has converted, and the single
                    // flag reports the outcome of the whole set.
                    var re = DapperHelper.DoTransaction(sqllist);
                    if (re)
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
                if (opertype == "Update")
                {
                    // On update, all existing item rows for the code are deleted first and then
                    // rebuilt from Data. This order keeps the new rows from mixing with the old
                    // ones; with three rows the batch holds five statements.
                    sql = @"delete from TStepCheckStandardSub where stepstaned_code=@stepstaned_code";
                    sqllist.Add(new
                    {
                        sql=sql,
                        parames=new
                        {
                            stepstaned_code=json.code
                        }
                    });
                    // The header update changes only name and descr and leaves lm_user and lm_date
                    // untouched, while the reinserted sub rows get the new user and time.
                    sql = @"update  TStepCheckStandard set name=@stepstaned_name,descr=@stepstaned_desc where code=@stepstaned_code";
                    sqllist.Add(new
                    {
                        sql=sql,
                        parames=new
                        {
                            stepstaned_code = json.code,
                            stepstaned_name=json.name,
                            stepstaned_desc=json.description
                        }
                    });
                    // The same row mapping as in Add, so the seq, code and description columns
                    // must be present and the seq values must be numeric here as well.
                    for (int i = 0; i < json.Data.Rows.Count; i++)
                    {
                        sql = @"insert TStepCheckStandardSub (stepstaned_code,stepcheckitem_seq,stepcheckitem_code,stepcheckitem_desc,lm_user,lm_date) 
                                values(@stepstaned_code,@stepcheckitem_seq,@stepcheckitem_code,@stepcheckitem_desc,@lm_user,@lm_date)";
                        sqllist.Add(new
                        {
                            sql = sql,
                            parames = new
                            {
                                stepstaned_code = json.code,
                                stepcheckitem_seq = Convert.ToInt32(json.Data.Rows[i]["STEPCHECKITEM_SEQ"].ToString()),
                                stepcheckitem_code = json.Data.Rows[i]["STEPCHECKITEM_CODE"].ToString(),
                                stepcheckitem_desc = json.Data.Rows[i]["STEPCHECKITEM_DESC"].ToString(),
                                lm_user = username,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                    var re = DapperHelper.DoTransaction(sqllist);
                    if (re)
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
            catch(Exception ex)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = ex.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Paged search over step check items in TStepCheckItem, following the same filter,
        /// user-name join and GetPageList pattern as the other searches. Items soft-deleted by
        /// DeleteStepCheckItem (is_delete='1') are hidden.
        /// </summary>
        public static ToMessage StepCheckItemSearch(string itemcode, string itemname, string itemdescr, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string sqlWhere = "";
            try
            {
                // Empty or null filters add nothing; each non-empty one adds a parameterized
                // substring match.
                if (itemcode != "" && itemcode != null)
                {
                    sqlWhere += "and A.code like '%'+@itemcode+'%' ";
                    param.Add("@itemcode", itemcode);
                }
                if (itemname != "" && itemname != null)
                {
                    sqlWhere += "and A.name like '%'+@itemname+'%' ";
                    param.Add("@itemname", itemname);
                }
                if (itemdescr != "" && itemdescr != null)
                {
                    sqlWhere += "and A.descr like '%'+@itemdescr+'%' ";
                    param.Add("@itemdescr", itemdescr);
                }
                int totalCount = 0;
                string sql = @"select A.code,A.name,A.descr,U.username as lm_user,A.lm_date  from TStepCheckItem A
                            left join TUser U on A.lm_user=U.usercode
                            where A.is_delete<>'1' " + sqlWhere;
                var re = DapperHelper.GetPageList<object>(sql, param, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = re.ToList();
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
        /// Inserts or updates one TStepCheckItem row according to opertype, recording username and
        /// the current time as lm_user and lm_date. Its structure matches AddUpdateDedect,
        /// including returning an unset ToMessage for an unknown opertype.
        /// </summary>
        public static ToMessage AddUpdateStepCheckItem(string checkitemcode, string checkitemname, string checkitemdescr, string opertype, string username)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            List<object> sqllist = new List<object>();
            try
            {
                if (opertype == "Add")
                {
                    sql = @"insert into TStepCheckItem(code,name,descr,lm_user,lm_date)
                                values(@checkitemcode,@checkitemname,@checkitemdescr,@username,@CreateDate)";
                    sqllist.Add(new
                    {
                        sql = sql,
                        parames = new
                        {
                            checkitemcode = checkitemcode,
                            checkitemname = checkitemname,
                            checkitemdescr = checkitemdescr,
                            username = username,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                    var re = DapperHelper.DoTransaction(sqllist);
                    if (re)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "工序检验项目新增成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "工序检验项目新增失败!";
                        mes.data = null;
                    }
                }
                if (opertype == "Update")
                {
                    // Matches the item by code and rewrites name, description and the
                    // last-modified fields; the code stays fixed.
                    sql = @"update TStepCheckItem set name=@checkitemname,descr=@checkitemdescr,lm_user=@username,lm_date=@CreateDate where code=@checkitemcode";
                    sqllist.Add(new
                    {
                        sql = sql,
                        parames = new
                        {
                            checkitemcode = checkitemcode,
                            checkitemname = checkitemname,
                            checkitemdescr = checkitemdescr,
                            username = username,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                    var re = DapperHelper.DoTransaction(sqllist);
                    if (re)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "工序检验项目修改成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "工序检验项目修改失败!";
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
        /// Retires a step check item, but only when no inspection detail row in TStepCheckRecordSub
        /// refers to it through checkitem_code.
        /// </summary>
        public static ToMessage DeleteStepCheckItem(string checkitemcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> sqllist = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                sql = @"select * from  TStepCheckRecordSub  where checkitem_code=@checkitemcode";
                param.Add("@checkitemcode", checkitemcode);
                var dt = DapperHelper.selectdata(sql, param);
                // A referenced item returns a refusal message and is left unchanged.
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前检验项项已生成检验记录,不允许删除!";
                    mes.data = null;
                    return mes;
                }
                // A soft delete: the row stays in the table with is_delete='1', which
                // StepCheckItemSearch, StepCheckItemSelect and the item join in
                // EditStepCheckStanedSearch all filter out.
                sql = @"update TStepCheckItem set is_delete='1'  where code=@checkitemcode";
                sqllist.Add(new
                {
                    sql = sql, 
                    parames = new
                    {
                        checkitemcode = checkitemcode,
                    }
                });
                var re = DapperHelper.DoTransaction(sqllist);
                if (re)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "工序检验删除成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "工序检验删除失败!";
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
        /// Paged search over inspection records in TStepCheckRecord, joined to material, step,
        /// standard and user tables for display names. Part code and work order are matched as
        /// substrings on the record, part name and spec on the joined TMateriel_Info row, step and
        /// standard names on their joined tables, and check type and result by exact value.
        /// </summary>
        public static ToMessage StepCheckTableSearch(string wocode, string partcode, string partname, string partapec, string stepname, string standname, string checktype, string checkresult, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            // Unlike the other searches, the base query has no fixed condition, so the fragments
            // are collected with a leading "and" and the first one is cut off below.
            string sqlWhere = "";
            try
            {
                if (wocode != "" && wocode != null)
                {
                    sqlWhere += "and A.wo_code like '%'+@wocode+'%' ";
                    param.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    sqlWhere += "and A.partcode like '%'+@partcode+'%' ";
                    param.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    // Part name and spec filter on the joined material alias B; a record with no
                    // matching material row has null values here and is dropped whenever one of
                    // these filters is set.
                    sqlWhere += "and B.partname like '%'+@partname+'%' ";
                    param.Add("@partname", partname);
                }
                if (partapec != "" && partapec != null)
                {
                    sqlWhere += "and B.partspec like '%'+@partapec+'%' ";
                    param.Add("@partapec", partapec);
                }
                if (stepname != "" && stepname != null)
                {
                    sqlWhere += "and S.stepname like '%'+@stepname+'%' ";
                    param.Add("@stepname", stepname);
                }
                if (standname != "" && standname != null)
                {
                    sqlWhere += "and T.name like '%'+@standname+'%' ";
                    param.Add("@standname", standname);
                }
                if (checktype != "" && checktype != null)
                {
                    // Check type and check result compare for equality, not as LIKE substrings.
                    sqlWhere += "and A.check_type=@checktype ";
                    param.Add("@checktype", checktype);
                }
                if (checkresult != "" && checkresult != null)
                {
                    sqlWhere += "and A.check_result=@checkresult ";
                    param.Add("@checkresult", checkresult);
                }
                // With no filters, a neutral condition is put in so that the WHERE keyword still
                // has something to follow.
                if (sqlWhere == "")
                {
                    sqlWhere = "and 1=1 ";
                }
                // Strips the first three characters, the leading "and". For example "and A.wo_code
                // like ... and A.check_result=@checkresult " becomes " A.wo_code like ... and
                // A.check_result=@checkresult ", and the no-filter case "and 1=1 " becomes " 1=1
                // ".
                sqlWhere = sqlWhere.Substring(3);
                int totalCount = 0;
                // check_user is joined to TUser to return the inspector's name as lm_user, while
                // A.check_user itself is also returned. id is included so a caller can fetch the
                // detail rows with StepCheckTableSubSearch.
                string sql = @"select A.id,A.wo_code,A.partcode,B.partname,B.partspec,A.step_code,S.stepname,A.checkstaned_code,T.name as checkstaned_name,A.check_user,
                            A.check_type,A.check_result,A.check_descr,A.check_qty,U.username as lm_user,A.lm_date   
                            from TStepCheckRecord A
                            left join TMateriel_Info B on A.partcode=B.partcode
                            left join TStep S on A.step_code=S.stepcode
                            left join TStepCheckStandard T on A.checkstaned_code=T.code
                            left join TUser U on A.check_user=U.usercode 
                            where " + sqlWhere;
                var re = DapperHelper.GetPageList<object>(sql, param, prop, order, startNum, endNum, out totalCount);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data =re.ToList();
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
        /// Returns all detail rows of one inspection record: the TStepCheckRecordSub rows whose
        /// m_id equals the given record id, with the modifying user's name joined from TUser. No
        /// paging; count is left unset.
        /// </summary>
        public static ToMessage StepCheckTableSubSearch(string id)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param=new DynamicParameters();
            try
            {
                sql = @"select A.checkitem_seq,A.checkitem_code,A.checkitem_name,A.checkitem_descr,A.check_result,U.username as lm_user,A.lm_date
                        from TStepCheckRecordSub A
                        left join TUser U on A.lm_user=U.usercode
                        where A.m_id=@id";
                // id arrives as a string and is bound as a string parameter, so SQL Server
                // converts it for comparison with m_id; a non-numeric value against a numeric
                // column raises an error that ends in the catch.
                param.Add("@id", id);
                var re = DapperHelper.selectdata(sql,param);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = re;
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
        /// Exports inspection records with their detail rows to an Excel file, using the same
        /// filters as StepCheckTableSearch but without paging. The joined result is handed to
        /// DownLoad.DataTableToExcel, and the value it returns is passed back in data.
        /// </summary>
        public static ToMessage StepCheckTableOutExcel(string wocode, string partcode, string partname, string partapec, string stepname, string standname, string checktype, string checkresult, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string sqlWhere = "";
            try
            {
                //产品编码 产品名称 规格型号 工序名称 检验标准编码 检验标准名称 检验人员 检验类型 检验结果 检验描述 检验数量 检验时间 检验项目序号 检验项目编码 检验项目名称 检验项目描述 检验项目结果
                if (wocode != "" && wocode != null)
                {
                    sqlWhere += "and A.wo_code like '%'+@wocode+'%' ";
                    param.Add("@wocode", wocode);
                }
                if (partcode != "" && partcode != null)
                {
                    sqlWhere += "and A.partcode like '%'+@partcode+'%' ";
                    param.Add("@partcode", partcode);
                }
                if (partname != "" && partname != null)
                {
                    // Material filters here use the alias M, which is what this query calls
                    // TMateriel_Info.
                    sqlWhere += "and M.partname like '%'+@partname+'%' ";
                    param.Add("@partname", partname);
                }
                if (partapec != "" && partapec != null)
                {
                    sqlWhere += "and M.partspec like '%'+@partapec+'%' ";
                    param.Add("@partapec", partapec);
                }
                if (stepname != "" && stepname != null)
                {
                    sqlWhere += "and S.stepname like '%'+@stepname+'%' ";
                    param.Add("@stepname", stepname);
                }
                if (standname != "" && standname != null)
                {
                    sqlWhere += "and T.name like '%'+@standname+'%' ";
                    param.Add("@standname", standname);
                }
                if (checktype != "" && checktype != null)
                {
                    sqlWhere += "and A.check_type=@checktype ";
                    param.Add("@checktype", checktype);
                }
                if (checkresult != "" && checkresult != null)
                {
                    sqlWhere += "and A.check_result=@checkresult ";
                    param.Add("@checkresult", checkresult);
                }
                if (sqlWhere == "")
                {
                    sqlWhere = "and 1=1 ";
                }
                // Same stripping of the leading "and" as in the paged search, so the clause
                // follows WHERE directly.
                sqlWhere = sqlWhere.Substring(3);
                // Never assigned in this method, so the returned count is always 0.
                int totalCount = 0;
                // One output row per detail item, since records are left-joined to their sub rows.
                // Each CASE shows a header value only on the row numbered 1 in its partition and
                // blanks it elsewhere. For example, if work order W1 has three item rows, only the
                // first by checkitem_code shows W1. Partitions differ per column (work order,
                // part, step, standard, record id, type name, description, quantity, date), so a
                // value like a shared description appears once across the whole export, not once
                // per record. Quantity and time have no ELSE and produce null instead of ''.
                string sql = @"select 
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.wo_code ORDER BY B.checkitem_code) = 1 THEN A.wo_code
                            ELSE ''END AS '工单号',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.partcode ORDER BY B.checkitem_code) = 1 THEN M.partcode
                            ELSE ''END AS '产品编码',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.partcode ORDER BY B.checkitem_code) = 1 THEN M.partname
                            ELSE ''END AS '产品名称',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.partcode ORDER BY B.checkitem_code) = 1 THEN M.partspec
                            ELSE ''END AS '规格型号',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.step_code ORDER BY B.checkitem_code) = 1 THEN S.stepname
                            ELSE ''END AS '工序名称',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.checkstaned_code ORDER BY B.checkitem_code) = 1 THEN A.checkstaned_code
                            ELSE ''END AS '标准编码',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.checkstaned_code ORDER BY B.checkitem_code) = 1 THEN T.name
                            ELSE ''END AS '标准名称',
                            CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.id ORDER BY B.checkitem_code) = 1 THEN U.username
                            ELSE ''END AS '检验人员',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.check_typename ORDER BY B.checkitem_code) = 1 THEN A.check_typename
                            ELSE ''END AS '检验类型',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.id ORDER BY B.checkitem_code) = 1 THEN A.check_result
                            ELSE ''END AS '检验结果',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.check_descr ORDER BY B.checkitem_code) = 1 THEN A.check_descr
                            ELSE ''END AS '检验描述',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.check_qty ORDER BY B.checkitem_code) = 1 THEN A.check_qty
                            END AS '检验数量',
	                        CASE WHEN
                            ROW_NUMBER() OVER (PARTITION BY A.lm_date ORDER BY B.checkitem_code) = 1 THEN A.lm_date
                            END AS '检验时间',
                            B.checkitem_seq as '检验项目序号',B.checkitem_code '检验项目编码',B.checkitem_name '检验项目名称',B.checkitem_descr '检验项目描述',B.check_result '检验项目结果'
                            from TStepCheckRecord A
                            left join TStepCheckRecordSub B on A.id=B.m_id
                            left join TMateriel_Info M on A.partcode=M.partcode
                            left join TStep S on A.step_code=S.stepcode
                            left join TStepCheckStandard T on A.checkstaned_code=T.code
                            left join TUser U on A.check_user=U.usercode  
                            where " + sqlWhere;
                // Parameters are bound exactly as in the paged search; selectdata returns every
                // matching row at once.
                var dt = DapperHelper.selectdata(sql, param);
                // The table name is set before conversion because DataTableToExcel receives the
                // DataTable itself.
                dt.TableName = "Table";
                // The second argument is a fixed Chinese title for the export; whatever
                // DataTableToExcel returns is placed in data unchanged.
                var filepath = DownLoad.DataTableToExcel(dt, "工序检验记录");
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = totalCount;
                mes.data = filepath;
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
