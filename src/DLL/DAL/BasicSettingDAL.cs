/*
 * Provides the data-access calls behind the basic-settings screens: organizations, users, user
 * groups, role types, roles, role–user and role–right links, customer units, and andon call types
 * with their responder lists. Every public method builds parameterized SQL, runs it through
 * DapperHelper, and wraps the outcome in a ToMessage whose code is "200" on success and "300" on a
 * rule violation, a failed write or a caught exception. Searches build an "and ..." filter string
 * and hand paging and sorting to DapperHelper.GetPageList. Multi-statement writes queue anonymous
 * { sql, parameters } objects in a list and submit them together through
 * DapperHelper.DoTransaction. UserOrganization and digui turn the flat organization table into a
 * nested TreeDG tree.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using VueWebApi.Models;
using VueWebApi.Tools;

namespace VueWebApi.DLL.DAL
{
    /// <summary>
    ///     基础设置
    /// </summary>
    public class BasicSettingDAL
    {
        /// <summary>
        /// Static fields shared by the whole class. The methods below declare their own locals
        /// named dt and res, which hide these fields inside those methods.
        /// </summary>
        public static DataTable dt;
        public static string strProcName = "";
        public static List<SqlParameter> listStr = new List<SqlParameter>();
        public static bool res;
        public static SqlParameter[] parameters;


        /// <summary>
        /// Pages the non-deleted organizations. Each non-empty filter adds one "and ..." clause and
        /// binds its value as a parameter. Code, name and user name use contains-style LIKE
        /// matching. The type filter must match description exactly. A null and an empty string are
        /// both treated as "no filter".
        /// </summary>
        public static ToMessage OrganizationSearch(string orgCode,string orgName, string orgType,string userName,int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                if (orgCode != "" && orgCode != null)
                {
                    strWhere += "and parent.org_code like '%'+@orgCode+'%' ";
                    param.Add("@orgCode", orgCode);
                }

                if (orgName != "" && orgName != null)
                {
                    strWhere += "and parent.org_name like '%'+@orgName+'%' ";
                    param.Add("@orgName", orgName);
                }

                if (orgType != "" && orgType != null)
                {
                    strWhere += "and parent.description=@orgType ";
                    param.Add("@orgType", orgType);
                }

                if (userName != "" && userName != null)
                {
                    strWhere += "and U.username like '%'+@userName+'%' ";
                    param.Add("@userName", userName);
                }

                // Keeps strWhere from being empty when no filter is set. Every other branch of the
                // query text also begins with "and", so the string appended after the fixed WHERE
                // condition always forms valid SQL.
                if (strWhere == "")
                {
                    strWhere = "and 1=1 ";
                }
                int cnt = 0;
                // The row aliased "child" is joined on parent.parent_id = child.id, so it is the
                // selected row's parent. That is why its code and name come back as parentorg_code
                // and parentorg_name. A top-level row, or one whose parent id matches no row, gets
                // nulls there. The lm_user column holds the user name found through TUser, not the
                // stored user code.
                string sql = @"select 
                            parent.id,
                            parent.org_code,
                            parent.org_name,
                            parent.description as description,
                            parent.parent_id,
                            child.org_code as parentorg_code, 
                            child.org_name as parentorg_name,
                            U.username as lm_user,
                            parent.lm_date
                            from TOrganization as parent 
                            left join TOrganization as child on parent.parent_id=child.id 
                            left join TUser U on parent.lm_user=U.usercode
                            where parent.is_delete<>1 " + strWhere;
                // Sorting by prop and order and slicing by startNum and endNum are left to
                // GetPageList. It reports the unpaged total through cnt, which becomes mes.count
                // so the client can size its pager.
                var list = DapperHelper.GetPageList<dynamic>(sql, param, prop, order, startNum, endNum, out cnt);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list.ToList();
            }
            catch (Exception s)
            {
                // Any exception in the block is turned into a "300" reply that carries the
                // exception text and no data. The same catch shape closes every method in this
                // class, so callers never see a thrown exception.
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Returns the organizations that can be chosen as parent for a unit of the given type
        /// code. The switch maps each code to the description of the level directly above it. Any
        /// other code falls through to the same empty description that "F" uses.
        /// </summary>
        public static ToMessage PrentOrganization(string orgcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                // Chain of levels: L→K, K→W, W→D, D→F, and F or anything else →"". For example,
                // passing "W" rebinds orgcode to "D", so the query returns rows whose description
                // is "D". Passing "F" returns rows whose description is the empty string.
                switch (orgcode)
                {
                    case "F":
                        orgcode = "";
                        strWhere += "and description=@orgcode ";
                        param.Add("@orgcode", orgcode);
                        break;
                    case "D":
                        orgcode = "F";
                        strWhere += "and description=@orgcode ";
                        param.Add("@orgcode", orgcode);
                        break;
                    case "W":
                        orgcode = "D";
                        strWhere += "and description=@orgcode ";
                        param.Add("@orgcode", orgcode);
                        break;
                    case "K":
                        orgcode = "W";
                        strWhere += "and description=@orgcode ";
                        param.Add("@orgcode", orgcode);
                        break;
                    case "L":
                        orgcode = "K";
                        strWhere += "and description=@orgcode ";
                        param.Add("@orgcode", orgcode);
                        break;
                    default:
                        orgcode = "";
                        strWhere += "and description=@orgcode ";
                        param.Add("@orgcode", orgcode);
                        break;
                }
                   
                
                // is_delete is compared with the string '1' here but with the number 1 in
                // OrganizationSearch. Both leave out soft-deleted rows as long as the column holds
                // 1.
                sql = @"select id,org_code,org_name 
                            from TOrganization 
                            where  is_delete<>'1' " + strWhere;
                DataTable list = DapperHelper.selectdata(sql, param);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = list;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Single entry point for creating or editing an organization, chosen by operType. "Add"
        /// inserts a new row after checking the code is unused. "Update" rewrites the row that has
        /// the given code. Any other operType skips both branches and returns the ToMessage with
        /// none of its fields set here. supUnit becomes parent_id and organType becomes
        /// description.
        /// </summary>
        public static ToMessage AddUpdateOrganization(string organType,string organCode, string organName, string Operator,int supUnit,string RightCode,string numvalue, string operType)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                if (operType == "Add")
                {
                    // The duplicate check has no is_delete filter, so the code of a soft-deleted
                    // organization still counts as taken, and "Add" rejects it.
                    sql = "select *  from TOrganization where org_code=@organCode";
                    param.Add("@organCode", organCode);
                    DataTable dt = DapperHelper.selectdata(sql, param);
                    if (dt.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }

                    sql = @"insert into TOrganization(parent_id,org_code,org_name,lm_user,lm_date,description) 
                            values(@supUnit,@organCode,@organName,@Operator,@CreateDate,@organType)";
                    // Each queued item is an anonymous object. Its sql text is paired with a
                    // parameters object whose property names match the @ placeholders, so
                    // CreateDate must keep that exact name. The timestamp is DateTime.Now
                    // formatted by the current culture's ToString.
                    list.Add(new { sql = sql, parameters = new { supUnit, organCode, organName, Operator, CreateDate = DateTime.Now.ToString(), organType } });
                    var res = DapperHelper.DoTransaction(list);
                    if (res)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "新增操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败!";
                        mes.data = null;
                    }
                }
                // Update matches on org_code, so the code itself cannot be changed here, only
                // type, name, parent, operator and timestamp. res is the affected row count: 0
                // means no row had that code, and the reply is then a "300" failure.
                if (operType == "Update")
                {
                    sql = "update TOrganization set description=@organType,org_name=@organName,parent_id=@supUnit,lm_user=@Operator,lm_date=@CreateDate where org_code=@organCode";
                    // Dapper strips a leading @ when it stores a parameter name, so "organCode"
                    // without the prefix still binds to @organCode in the statement.
                    param.Add("organCode", organCode);
                    param.Add("@supUnit", supUnit);
                    param.Add("@organName", organName);
                    param.Add("@Operator", Operator);
                    param.Add("@CreateDate", DateTime.Now.ToString());
                    param.Add("@organType", organType);
                    int res = DapperHelper.SQL(sql, param);
                    if (res > 0)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Soft-deletes an organization, but only when it has no live children. The check runs
        /// first, and the update is issued only when the child count is zero.
        /// </summary>
        public static ToMessage DeleteOrganization(int  orgid)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            int cnt = 0;
            DynamicParameters param = new DynamicParameters();
            try
            {
                // Counts non-deleted rows that name this id as their parent. Any positive count
                // blocks the delete with a message asking to remove the lower-level organizations
                // first.
                sql = "select * from  TOrganization  where parent_id=@orgid and is_delete<>'1'";
                param.Add("orgid", orgid);
                cnt=DapperHelper.selectcount(sql, param);
                if (cnt > 0)
                {
                    mes.code = "300";
                    mes.Message = "当前组织有下级关联,请先删除下级组织!";
                }
                else
                {
                    // Sets is_delete instead of removing the row. Search and tree queries filter
                    // on that flag, and TUser rows that point at this org_code keep their value.
                    // The second Add under the same name replaces the first entry, so orgid is
                    // bound once.
                    sql = "update TOrganization set is_delete='1'  where id=@orgid";
                    param.Add("orgid", orgid);
                    cnt = DapperHelper.SQL(sql, param);
                    if (cnt > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "删除操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "删除操作失败!";
                        mes.data = null;
                    }
                }

            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// Pages ordinary users (userclassid '0') that are not deleted. It uses the same
        /// filter-building pattern as OrganizationSearch. StuOrg, wagetype and Enable must match
        /// exactly, while user code and user name use contains matching.
        /// </summary>
        public static ToMessage UserSearch(string UserCode, string UserName, string StuOrg,string wagetype, string Enable,int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                if (UserCode != "" && UserCode != null)
                {
                    strWhere += "and u.usercode like '%'+@UserCode+'%' ";
                    param.Add("@UserCode", UserCode);
                }

                if (UserName != "" && UserName != null)
                {
                    strWhere += "and u.username like '%'+@UserName+'%' ";
                    param.Add("@UserName", UserName);
                }

                if (StuOrg != "" && StuOrg != null)
                {
                    strWhere += "and u.stu_torgcode=@StuOrg ";
                    param.Add("@StuOrg", StuOrg);
                }

                if (wagetype != "" && wagetype != null)
                {
                    strWhere += "and u.wagetype=@wagetype ";
                    param.Add("@wagetype", wagetype);
                }

                if (Enable != "" && Enable != null)
                {
                    strWhere += "and u.enable=@Enable ";
                    param.Add("@Enable", Enable);
                }

                if (strWhere == "")
                {
                    strWhere = "and 1=1 ";
                }
                int cnt = 0;
                // Three left joins add the user's organization name, group name and the name of
                // the last modifier (aliased S). A user whose org, group or modifier code matches
                // nothing still appears, with nulls in those columns.
                string sql = @"select u.id,u.usercode,u.username,g.group_code,g.group_name,u.stu_torgcode,t.org_name,u.password,u.mobile,u.email,u.wagetype,u.enable,S.username as lm_user,u.lm_date,u.is_role  
                            from TUser u
                            left join TOrganization t on u.stu_torgcode=t.org_code 
                            left join TGroup g on u.usergroup_code=g.group_code
                            left join TUser S on u.lm_user=S.usercode
                            where u.is_delete='0' and u.userclassid='0' " + strWhere;
                var list = DapperHelper.GetPageList<dynamic>(sql, param, prop, order, startNum, endNum, out cnt);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list.ToList();
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Builds the organization tree for pickers. It loads every non-deleted organization once,
        /// makes a root TreeDG for each row without a parent, then lets digui attach descendants
        /// from the same DataTable. The query runs only once, and the tree is assembled in memory.
        /// </summary>
        public static ToMessage UserOrganization()
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {

                List<TreeDG> tree = new List<TreeDG> { };
                strWhere = @"select id,parent_id,org_code,org_name,description  
                      FROM TOrganization where is_delete<>'1'";
                DataTable dt = DapperHelper.selectdata(strWhere,param);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A row counts as a root when PARENT_ID is null, empty or "0". DataTable
                    // column lookup falls back to a case-insensitive match, so "PARENT_ID" finds
                    // the lower-case parent_id column selected above.
                    if (string.IsNullOrEmpty(dt.Rows[i]["PARENT_ID"].ToString()) || dt.Rows[i]["PARENT_ID"].ToString() == "0")
                    {
                        TreeDG dgTreeNode = new TreeDG();
                        dgTreeNode.id = dt.Rows[i]["ID"].ToString();
                        dgTreeNode.code = dt.Rows[i]["ORG_CODE"].ToString();
                        dgTreeNode.name= dt.Rows[i]["ORG_NAME"].ToString();
                        tree.Add(dgTreeNode);
                    }
                }
                // Roots must exist before this call. digui only looks for rows whose parent id
                // equals an id already present in the list it is given.
                digui(dt, tree);
                mes.code = "200";
                mes.Message = "加载完成";
                mes.data = tree;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Lists all non-deleted user groups as code and name pairs for a dropdown. cnt is never
        /// changed, so mes.count is always 0 here even when groups are returned.
        /// </summary>
        public static ToMessage UserGroup()
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            try
            {
                int cnt = 0;
                string sql = @"select group_code,group_name 
                            from TGroup 
                            where  is_delete<>'1' ";
                var list = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        //递归
        public static void digui(DataTable dt, List<TreeDG> tree)
        {
            // digui, the recursive tree builder. For each node in the list, it scans every row of
            // dt and attaches, as a child, each row whose PARENT_ID string equals the node's id.
            // It then descends into that child list. Cost grows with nodes times rows, since each
            // level rescans the whole table. Example: rows (1,0), (2,1), (3,2) give root 1, then
            // child 2 under it, then 3 under 2.
            for (int a = 0; a < tree.Count; a++)
            {
                tree[a].children = new List<TreeDG>();     //如果不清楚子节点对象的话，会重复显示出相同的子级结构
                for (int y = 0; y < dt.Rows.Count; y++)
                {
                    // The second test skips a row whose ID equals its own PARENT_ID. Without it,
                    // such a row would become its own child, and the recursion would never reach a
                    // leaf.
                    if (tree[a].id == dt.Rows[y]["PARENT_ID"].ToString()&& dt.Rows[y]["ID"].ToString()!= dt.Rows[y]["PARENT_ID"].ToString())
                    {
                        TreeDG dgTreeNode = new TreeDG();
                        dgTreeNode.id= dt.Rows[y]["ID"].ToString();
                        dgTreeNode.code = dt.Rows[y]["ORG_CODE"].ToString();
                        dgTreeNode.name = dt.Rows[y]["ORG_NAME"].ToString();
                        tree[a].children.Add(dgTreeNode);
                    }
                }
                for (int k = 0; k < tree[a].children.Count; k++)
                {
                    // Recursion stops when a list's nodes have no matching rows. Their children
                    // lists are then empty, so this inner loop does not run. A cycle between two
                    // different rows, such as 5→6→5, is not guarded against.
                    digui(dt, tree[a].children);//通过递归反复判断每个子级是否存在父子，存在继续调用方法进行查找
                }
            }
        }



        /// <summary>
        /// Creates or edits a user, depending on OperType. "Add" rejects a user code that already
        /// exists and then inserts. "Update" rewrites every editable column of the row with the
        /// given id. Any other OperType returns an unset ToMessage.
        /// </summary>
        public static ToMessage AddUpdateUser(string UserId, string UserCode, string UserName, string Password,string Enable,string StuOrg,string groupcode,string wagetype, string Mobile,string Email,string Operator, string OperType)
        {
            ToMessage mes = new ToMessage();
         
            DynamicParameters param = new DynamicParameters();
            try
            {
                if (OperType == "Add")
                {
                    // The lookup has no is_delete filter, so the code of a soft-deleted user still
                    // blocks a new user with the same code.
                    string sql = "select *  from TUser where usercode=@UserCode";
                    param.Add("@UserCode", UserCode);
                    DataTable dt = DapperHelper.selectdata(sql, param);
                    if (dt.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }

                    sql = @"insert into TUser(usercode,username,password,enable,mobile,lm_date,email,lm_user,stu_torgcode,wagetype,usergroup_code) 
                            values(@UserCode,@UserName,@password,@Enable,@Mobile,@CreateDate,@Email,@Operator,@StuOrg,@wagetype,@groupcode)";
                    // @UserCode was already added for the duplicate check. DynamicParameters keeps
                    // one entry per name, and adding it again replaces the earlier entry with the
                    // same value. The insert then reuses the whole parameter set.
                    param.Add("@UserCode", UserCode);
                    param.Add("@UserName", UserName);
                    param.Add("@password", Password);
                    param.Add("@Enable", Enable);
                    param.Add("@Mobile", Mobile);
                    param.Add("@CreateDate", DateTime.Now.ToString());
                    param.Add("@Email", Email);
                    param.Add("@Operator", Operator);
                    param.Add("@StuOrg", StuOrg);
                    param.Add("@wagetype", wagetype);
                    param.Add("@groupcode", groupcode);
                    int res = DapperHelper.SQL(sql, param);
                    if (res > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "新增操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败!";
                        mes.data = null;
                    }
                }
                if (OperType == "Update")
                {
                    // Matches on id, so usercode is never changed by an update. password is always
                    // overwritten with the value passed in, so a caller that sends an empty
                    // password stores an empty password.
                    string sql = "update TUser set username=@UserName,password=@password,enable=@Enable,mobile=@Mobile,lm_user=@Operator,email=@Email,stu_torgcode=@StuOrg,wagetype=@wagetype,usergroup_code=@groupcode,lm_date=@CreateDate where id=@UserId";
                    param.Add("@UserId", UserId);
                    param.Add("@UserName", UserName);
                    param.Add("@password", Password);
                    param.Add("@Enable", Enable);
                    param.Add("@Mobile", Mobile);
                    param.Add("@CreateDate", DateTime.Now.ToString());
                    param.Add("@Email", Email);
                    param.Add("@Operator", Operator);
                    param.Add("@StuOrg", StuOrg);
                    param.Add("@wagetype", wagetype);
                    param.Add("@groupcode", groupcode);
                    int res = DapperHelper.SQL(sql, param);
                    if (res > 0)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }
        /// <summary>
        /// Removes a user in two steps submitted together: first the user's role links are deleted,
        /// then the user row is flagged is_delete='1'. The user code is read first because
        /// TUserRoleRelation is keyed by user_code, not by id.
        /// </summary>
        public static ToMessage DeleteUser(int userid)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                sql = "select usercode from  TUser  where id=@userid";
                param.Add("@userid", userid);
                DataTable dt = DapperHelper.selectdata(sql, param);
                sql = "delete TUserRoleRelation  where user_code=@usercode";
                // dt.Rows[0] assumes the id exists. For an unknown id the indexer throws, and the
                // catch returns "300" with that exception's message, without queuing anything.
                list.Add(new { sql = sql, parameters = new { usercode = dt.Rows[0]["USERCODE"].ToString() } });

                // The user row itself is only soft-deleted, so its usercode stays taken for the
                // duplicate check in AddUpdateUser.
                sql = "update TUser set is_delete='1'  where id=@userid";
                list.Add(new { sql = sql, parameters = new { userid } });

                var res = DapperHelper.DoTransaction(list);
                if (res)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除用户成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除用户失败!";
                    mes.data = null;
                }
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// Builds a two-level tree of role types and their roles for one user. Each node carries
        /// flag "Y" when the user holds it and "N" otherwise. One query per role type fills the
        /// children, so N role types cost N+1 queries.
        /// </summary>
        public static ToMessage UserAssociationRole(string usercode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            List<TreeObejct> tree = new List<TreeObejct> { };
            try
            {
                // The derived table lists the distinct role types in which the user holds at least
                // one role. A type is flagged "Y" when it appears there, even if the user holds
                // only one of its roles.
                sql = @"select A.roletype_code as code,A.roletype_name as name,(case when B.roletype_code is null then 'N' else 'Y' end) flag  from TRoleType A 
                        left join (
                        select distinct B.roletype_code from TRole B 
                        inner join TUserRoleRelation C on B.role_code=C.role_code
                        where C.user_code=@usercode 
                        ) B
                        on A.roletype_code=B.roletype_code 
                        where  A.is_delete='0'";
                param.Add("@usercode", usercode);
                List<TreeObejct> menuPage = DapperHelper.select<TreeObejct>(sql, param);

                //子菜单
                for (int m = 0; m < menuPage.Count; m++)
                {
                    sql = @"select B.role_code as code,B.role_name as name,(case when C.role_code is null then 'N' else 'Y' end) flag from TRole B 
                             left join(select role_code  from TUserRoleRelation where user_code=@usercode) C on B.role_code=C.role_code
                             where B.roletype_code=@roletype_code  and B.is_delete='0' and B.is_system='0'";
                    // Children list only non-system, non-deleted roles of the current type. The
                    // same param object is reused across iterations, and Add replaces
                    // @roletype_code and @usercode on each pass instead of piling them up.
                    param.Add("@roletype_code", menuPage[m].code);
                    param.Add("@usercode", usercode);
                    List<TreeObejctCn> Tmenu = DapperHelper.select<TreeObejctCn>(sql, param);
                    menuPage[m].children = Tmenu;
                }
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = menuPage;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// Replaces a user's full set of roles. The old links are always deleted first, then one
        /// row is inserted per role code in each json item's Data list. The user's is_role flag is
        /// set to match. Everything goes to DoTransaction as one list, in that order.
        /// </summary>
        public static ToMessage SaveUserAssoctRole(string usercode,List<RoleUserSubmit> json)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                // A null or empty list clears every role link and marks the user is_role='N'. A
                // non-empty list whose Data lists are all empty also clears the links, but still
                // sets is_role='Y'.
                if (json == null || json.Count <= 0)
                {
                    sql = "delete TUserRoleRelation where user_code=@usercode";
                    list.Add(new { sql = sql, parameters = new { usercode } });

                    sql = "update TUser set is_role='N' where usercode=@usercode";
                    list.Add(new { sql = sql, parameters = new { usercode } });
                }
                else
                {
                    sql = "delete TUserRoleRelation where user_code=@usercode";
                    list.Add(new { sql = sql, parameters = new { usercode } });

                    // json items are grouped, typically one per role type. Only the codes inside
                    // each Data list are stored, and the grouping itself is not written.
                    for (int i= 0; i< json.Count; i++)
                    {
                        for(int j = 0; j < json[i].Data.Count; j++)
                        {
                            sql = @"insert into TUserRoleRelation(user_code,role_code) values(@usercode,@role_code)";
                            list.Add(new { sql = sql, parameters = new { usercode, role_code = json[i].Data[j] } });
                        }
                    }

                    sql = "update TUser set is_role='Y' where usercode=@usercode";
                    list.Add(new { sql = sql, parameters = new { usercode } });
                }

                var res = DapperHelper.DoTransaction(list);
                if (res)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Bulk-creates users from an uploaded spreadsheet that NPOIHelper reads into a DataTable.
        /// Rows are mapped by column position, and all inserts are submitted in one DoTransaction
        /// call. Unlike AddUpdateUser, codes are not checked against existing users before
        /// inserting.
        /// </summary>
        public static ToMessage ImportUserExcel(string username,string filesName)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DataTable dt = new DataTable();
            try
            {
                // An empty sheet returns "300" with an "Excel has no data" message, and the
                // database is not touched.
                dt = NPOIHelper.GetExcelDatatable(filesName);
                int sum = dt.Rows.Count;
                if (sum == 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "Excel表格为空,无数据！";
                    mes.data = null;
                }
                else
                {
                    list.Clear();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Column 1 holds the user code, and rows where it is empty are skipped.
                        // Column 0 is never read. The null comparison follows ToString, which does
                        // not return null for these cells.
                        if (dt.Rows[i][1].ToString() != "" && dt.Rows[i][1].ToString() != null)
                        {
                            sql = @"insert into TUser(usercode,username,enable,password,mobile,email,lm_user,lm_date,wagetype,stu_torgcode)
                                    values(@usercode,@username,@enable,@password,@mobile,@email,@lm_user,@lm_date,@wagetype,@stu_torgcode)";
                            // Column layout: 1 code, 2 name, 3 enable, 4 password, 5 mobile, 6
                            // email, 7 wagetype, 8 organization code. A row with fewer than nine
                            // columns makes the indexer throw, and the catch then returns "300"
                            // before anything is submitted. lm_user is the importing user's name.
                            list.Add(new { sql = sql, parameters = new {usercode = dt.Rows[i][1].ToString(),
                                username = dt.Rows[i][2].ToString(),
                                enable = dt.Rows[i][3].ToString(),
                                password = dt.Rows[i][4].ToString(),
                                mobile = dt.Rows[i][5].ToString(),
                                email = dt.Rows[i][6].ToString(),
                                lm_user = username,
                                lm_date = DateTime.Now.ToString(),
                                wagetype = dt.Rows[i][7].ToString(),
                                stu_torgcode = dt.Rows[i][8].ToString() } });
                        }
                    }
                    // Only the boolean from DoTransaction decides between "导入成功" and "导入失败". No
                    // per-row result is reported back.
                    var result = DapperHelper.DoTransaction(list);
                    if (result)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "导入成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "导入失败!";
                        mes.data = null;
                    }
                }
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Pages all non-deleted user groups. It has no filter parameters, so the DynamicParameters
        /// object passed to GetPageList is empty.
        /// </summary>
        public static ToMessage UserGroupSearch(int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            try
            {
                int cnt = 0;
                string sql = @"select group_code,group_name,description
                            from TGroup 
                            where  is_delete<>'1' ";
                var list = DapperHelper.GetPageList<dynamic>(sql, param, prop, order, startNum, endNum, out cnt);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list.ToList();
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Inserts a batch of user groups taken from StepDefect items: code becomes group_code,
        /// name becomes group_name, and flag becomes description. Each code is checked against the
        /// table before its insert is queued. The first clash returns "300" and nothing is
        /// submitted.
        /// </summary>
        public static ToMessage UserGroupAdd(List<StepDefect> json, string username)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                for (int i = 0; i < json.Count; i++)
                {
                    // The check only sees rows already in the database. Two items with the same
                    // code in one batch both pass and are both queued. A null json throws inside
                    // the loop and is reported through the catch.
                    sql = "select *  from TGroup where group_code=@group_code";
                    param.Add("@group_code", json[i].code);
                    DataTable dt = DapperHelper.selectdata(sql, param);
                    if (dt.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }
                    sql = "insert into TGroup(group_code,group_name,description,lm_user,lm_date) values(@groupcode,@groupename,@description,@lm_user,@lm_date)";
                    // The parameter is named groupename and must match the @groupename placeholder
                    // exactly. All rows in a batch share the same username, but each gets its own
                    // DateTime.Now string.
                    list.Add(new { sql = sql, parameters = new {groupcode= json[i].code, groupename= json[i].name, description= json[i].flag, lm_user= username, lm_date= DateTime.Now.ToString() } });
                }
                var result = DapperHelper.DoTransaction(list);
                if (result)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// Hard-deletes a user group. The delete runs only when no live user still has that group
        /// code.
        /// </summary>
        public static ToMessage UserGroupDelete(string UserGrupCode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                // Only users with is_delete other than '1' block the delete. Soft-deleted users
                // may keep the code after the group row is gone.
                sql = "select *  from TUser where is_delete<>'1' and usergroup_code=@UserGrupCode";
                param.Add("@UserGrupCode", UserGrupCode);
                DataTable dt = DapperHelper.selectdata(sql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "该用户组下有关联的用户,不允许删除!";
                    mes.data = null;
                    return mes;
                }

                sql = "delete TGroup where group_code=@UserGrupCode";
                list.Add(new { sql = sql, parameters = new { UserGrupCode } });

                var result = DapperHelper.DoTransaction(list);
                if (result)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// Pages all non-deleted role types. Same shape as UserGroupSearch: no filters, and the
        /// total count comes back through cnt.
        /// </summary>
        public static ToMessage RoleTypeSearch(int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            try
            {
                int cnt = 0;
                string sql = @"select roletype_code,roletype_name 
                            from TRoleType 
                            where  is_delete<>'1' ";
                var list = DapperHelper.GetPageList<dynamic>(sql, param, prop, order, startNum, endNum, out cnt);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list.ToList();
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Inserts a batch of role types from ObjectData code and name pairs. Like UserGroupAdd, it
        /// stops at the first code already in the table and submits nothing. Codes repeated inside
        /// one batch are not compared with each other.
        /// </summary>
        public static ToMessage RoleTypeAdd(List<ObjectData> json)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                for (int i = 0; i < json.Count; i++)
                {
                    sql = "select *  from TRoleType where roletype_code=@roletype_code";
                    param.Add("@roletype_code", json[i].code);
                    DataTable dt = DapperHelper.selectdata(sql, param);
                    if (dt.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }
                    sql = "insert into TRoleType(roletype_code,roletype_name) values(@roletypecode,@roletypename)";
                    list.Add(new { sql = sql, parameters = new { roletypecode = json[i].code, roletypename=json[i].name} });
                }
                var result = DapperHelper.DoTransaction(list);
                if (result)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Hard-deletes a role type together with every TRole row of that type, as two statements
        /// submitted in one call. User-role and role-right links that point at those roles are not
        /// touched here.
        /// </summary>
        public static ToMessage RoleTypeDelete(string roleTypeCode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                sql = "delete TRoleType where roletype_code=@roletypecode";
                list.Add(new { sql = sql, parameters = new { roletypecode = roleTypeCode } });

                sql = "delete TRole where roletype_code=@roletypecode";
                list.Add(new { sql = sql, parameters = new { roletypecode = roleTypeCode } });

                var result = DapperHelper.DoTransaction(list);
                if (result)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Unpaged list of non-deleted role types for dropdowns. It returns selecttable's result
        /// directly, and mes.count is left unset.
        /// </summary>
        public static ToMessage RoleTypeSelect()
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            try
            {
                sql = "select roletype_code,roletype_name from TRoleType where is_delete<>'1' ";
                var result = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = result;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Pages non-system, non-deleted roles with their type name and the name of the last
        /// modifier. Role code, role name and creator use contains matching. RoleTypeCode must
        /// match exactly. is_user and is_right are the Y/N flags kept by SaveRoleAssoctUser and
        /// SaveUserAssoctRight.
        /// </summary>
        public static ToMessage RoleSearch(string RoleCode, string RoleName,string RoleTypeCode, string CreateUser, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                if (RoleCode != "" && RoleCode != null)
                {
                    strWhere += "and A.role_code like '%'+@RoleCode+'%' ";
                    param.Add("@RoleCode", RoleCode);
                }

                if (RoleName != "" && RoleName != null)
                {
                    strWhere += "and A.role_name like '%'+@RoleName+'%' ";
                    param.Add("@RoleName", RoleName);
                }

                if (RoleTypeCode != "" && RoleTypeCode != null)
                {
                    strWhere += "and A.roletype_code=@RoleTypeCode ";
                    param.Add("@RoleTypeCode", RoleTypeCode);
                }

                if (CreateUser != "" && CreateUser != null)
                {
                    strWhere += "and T.username like '%'+@CreateUser+'%' ";
                    param.Add("@CreateUser", CreateUser);
                }

                if (strWhere == "")
                {
                    strWhere = "and 1=1 ";
                }
                int cnt = 0;
                // The select uses both b.roletype_code and B.roletype_name. Alias matching is
                // case-insensitive under the usual SQL Server collations, so both refer to the
                // joined TRoleType row.
                string sql = @"select A.id,A.role_code,A.role_name,b.roletype_code,B.roletype_name,A.description,T.username as lm_user,A.lm_date,A.is_user,A.is_right  
                            from TRole A
                            left join TRoleType  B on A.roletype_code=B.roletype_code
                            left join TUser T on A.lm_user=T.usercode
                            where  A.is_delete='0' and A.is_system='0' " + strWhere;
                var list = DapperHelper.GetPageList<dynamic>(sql, param, prop, order, startNum, endNum, out cnt);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list.ToList();
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Creates or edits a role, depending on OperType. "Add" checks role_code for duplicates,
        /// with no is_delete filter, before inserting. "Update" changes name, type, description and
        /// audit fields of the row with RoleId. Any other value returns an unset ToMessage.
        /// </summary>
        public static ToMessage AddUpdateRole(string RoleId, string RoleCode, string RoleName, string RoleTypeCode, string description, string Usercode, string OperType)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            try
            {
                if (OperType == "Add")
                {
                    string sql = "select *  from TRole where role_code=@role_code";
                    param.Add("@role_code", RoleCode);
                    DataTable dt = DapperHelper.selectdata(sql, param);
                    if (dt.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }

                    sql = @"insert into TRole(role_code,role_name,lm_user,lm_date,roletype_code,description) 
                            values(@RoleCode,@RoleName,@Usercode,@CreateDate,@RoleTypeCode,@description)";
                    param.Add("@RoleCode", RoleCode);
                    param.Add("@RoleName", RoleName);
                    param.Add("@Usercode", Usercode);
                    param.Add("@CreateDate", DateTime.Now.ToString());
                    param.Add("@RoleTypeCode", RoleTypeCode);
                    param.Add("@description", description);
                    int res = DapperHelper.SQL(sql, param);
                    if (res > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "新增操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败!";
                        mes.data = null;
                    }
                }
                // role_code is not among the updated columns, so user and right links keyed by
                // role_code stay valid after an edit.
                if (OperType == "Update")
                {
                    string sql = "update TRole set role_name=@RoleName,lm_user=@Usercode,lm_date=@CreateDate,roletype_code=@RoleTypeCode,description=@description where id=@RoleId";
                    param.Add("@RoleId", RoleId);
                    param.Add("@RoleName", RoleName);
                    param.Add("@Usercode", Usercode);
                    param.Add("@CreateDate", DateTime.Now.ToString());
                    param.Add("@RoleTypeCode", RoleTypeCode);
                    param.Add("@description", description);
                    int res = DapperHelper.SQL(sql, param);
                    if (res > 0)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Retires a role with three statements sent to DoTransaction together. The role is
        /// soft-deleted and its is_user and is_right flags are cleared. Its user links are
        /// hard-deleted. Its right links are only flagged is_delete='1'.
        /// </summary>
        public static ToMessage DeleteRole(string RoleCode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            try
            {
                sql = "update TRole set is_user='N',is_right='N',is_delete='1'  where role_code=@RoleCode";
                list.Add(new { sql = sql, parameters = new { RoleCode } });
                sql = "delete TUserRoleRelation  where role_code=@RoleCode";
                list.Add(new { sql = sql, parameters = new { RoleCode } });
                sql = "update TRoleRightRelation set is_delete='1'  where role_code=@RoleCode";
                list.Add(new { sql = sql, parameters = new { RoleCode } });
                var result = DapperHelper.DoTransaction(list);
                if (result)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "删除用户成功!";
                    mes.data = null;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "删除用户失败!";
                    mes.data = null;
                }
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// Pages ordinary users with a Y/N flag that shows whether each one holds the given role.
        /// isrole "Y" keeps only holders. Any other non-empty value keeps only non-holders.
        /// </summary>
        public static ToMessage RoleAssociationUser(string rolecode,string usercode,string username,string orgcode,string isrole, int startNum, int endNum, string prop, string order)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                if (usercode != "" && usercode != null)
                {
                    strWhere += "and A.usercode like '%'+@usercode+'%' ";
                    param.Add("@usercode", usercode);
                }

                if (username != "" && username != null)
                {
                    strWhere += "and A.username like '%'+@username+'%' ";
                    param.Add("@username", username);
                }

                if (orgcode != "" && orgcode != null)
                {
                    strWhere += "and B.org_code=@orgcode ";
                    param.Add("@orgcode", orgcode);
                }
                // This filter tests the joined subquery C, so it depends on @rolecode. No
                // parameter is added here because none is needed beyond the role code bound below.
                if (isrole != "" && isrole != null)
                {
                    if (isrole == "Y")
                    {
                        strWhere += "and C.user_code is not null ";
                    }
                    else
                    {
                        strWhere += "and C.user_code is null ";
                    }
                }
                if (strWhere == "")
                {
                    strWhere = " and 1=1 ";
                }
                int cnt = 0;
                string sql = @"select A.usercode,A.username,B.org_code,B.org_name,(case when C.user_code is not null  then 'Y' else 'N' end) as flag
                             from TUser A
                             left join TOrganization B on A.stu_torgcode=B.org_code
                             left join (
                                select distinct user_code  from TUserRoleRelation where role_code=@rolecode
                             ) C on A.usercode=C.user_code where A.is_delete='0' and A.userclassid='0' " + strWhere;
                // Bound after the filters and unconditionally, because the subquery always
                // references @rolecode whether or not any filter was chosen.
                param.Add("@rolecode", rolecode);
                var list = DapperHelper.GetPageList<dynamic>(sql, param, prop, order, startNum, endNum, out cnt);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list.ToList();
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        public static ToMessage RoleAssociationUserTwo(string rolecode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            List<TreeObejct> tree = new List<TreeObejct> { };
            try
            {
                param.Add("@role_code", rolecode);
                DataTable dt = DapperHelper.selectProcedure("h_p_T_RoleAssociationUserDisplay", param);

                mes.code = "200";
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// Replaces the full user list of one role. The same pattern as SaveUserAssoctRole, seen
        /// from the role side. The role's links are deleted, one link is inserted per ObjectData
        /// code, and TRole.is_user is set to 'Y', or to 'N' when the list is null or empty.
        /// </summary>
        public static ToMessage SaveRoleAssoctUser(string rolecode, List<ObjectData> json)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            string strWhere = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                if (json == null || json.Count <= 0)
                {
                    sql = "delete TUserRoleRelation where role_code=@rolecode";
                    list.Add(new { sql = sql, parameters = new { rolecode } });

                    sql = "update TRole set is_user='N' where role_code=@rolecode";
                    list.Add(new { sql = sql, parameters = new { rolecode} });
                }
                else
                {
                    sql = "delete TUserRoleRelation where role_code=@rolecode";
                    list.Add(new { sql = sql, parameters = new { rolecode } });

                    for (int i = 0; i < json.Count; i++)
                    {
                        sql = @"insert into TUserRoleRelation(user_code,role_code) values(@usercode,@role_code)";
                        list.Add(new { sql = sql, parameters = new { usercode = json[i].code, role_code = rolecode } });
                    }

                    sql = "update TRole set is_user='Y' where role_code=@rolecode";
                    list.Add(new { sql = sql, parameters = new { rolecode} });
                }

                var res = DapperHelper.DoTransaction(list);
                if (res)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Collects the right tree of a role through SeachEncode.RightLocation. A null or empty
        /// type yields two entries, PC then APP, so mes.count is 2. Any other type yields one entry
        /// built for that exact type string, so mes.count is 1.
        /// </summary>
        public static ToMessage RoleAssociationRight(string rolecode, string type)
        {
            ToMessage mes = new ToMessage();
            List<object> list = new List<object>();
            try
            {
                // The "APP" branch and the else branch make the same call. Any value other than
                // empty or null, "PC" or otherwise, is passed through as is.
                if (type == ""|| type==null)
                {
                    list.Add(SeachEncode.RightLocation(rolecode, "PC"));//添加权限PC
                    list.Add(SeachEncode.RightLocation(rolecode, "APP"));//添加权限app
                }
                else if(type== "APP")
                {
                    list.Add(SeachEncode.RightLocation(rolecode, type));//添加权限app
                }
                else
                {
                    list.Add(SeachEncode.RightLocation(rolecode, type));//添加权限PC
                }

                mes.code = "200";
                mes.count = list.Count;
                mes.Message = "查询成功!";
                mes.data = list;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Replaces the full right set of one role. Rights arrive as a three-level TreeDM tree, and
        /// only codes at the third level are stored. The first two levels only group them. The
        /// role's old rights are deleted first, and is_right is set to 'Y', or to 'N' for a null or
        /// empty list.
        /// </summary>
        public static ToMessage SaveUserAssoctRight(string rolecode,string usercode,List<TreeDM> json)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                if (json == null || json.Count <= 0)
                {
                    sql = "delete TRoleRightRelation where role_code=@rolecode";
                    list.Add(new { sql = sql, parameters = new { rolecode } });

                    sql = "update TRole set is_right='N' where role_code=@rolecode";
                    list.Add(new { sql = sql, parameters = new { rolecode } });
                }
                else
                {
                    sql = "delete TRoleRightRelation where role_code=@rolecode";
                    list.Add(new { sql = sql, parameters = new { rolecode } });

                    // Example: one top node with two second-level nodes, holding 3 and 2 leaves,
                    // queues 5 inserts between the delete and the flag update. A node whose
                    // children list is null throws, and the catch reports it.
                    for (int i = 0; i < json.Count; i++)
                    {
                        for (int j = 0; j < json[i].children.Count; j++)
                        {
                            for (int k = 0; k < json[i].children[j].children.Count; k++)
                            {
                                sql = @"insert into TRoleRightRelation(role_code,right_code,lm_user,lm_date) values(@role_code,@right_code,@lm_user,@lm_date)";
                                list.Add(new { sql = sql, parameters = new { role_code = rolecode, right_code = json[i].children[j].children[k].code, lm_user = usercode, lm_date = DateTime.Now.ToString() } });
                            }
                        }
                    }

                    sql = "update TRole set is_right='Y' where role_code=@rolecode";
                    list.Add(new { sql = sql, parameters = new { rolecode } });
                }

                var res = DapperHelper.DoTransaction(list);
                if (res)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Pages non-deleted customer units with the name of the last modifier. Code, name and
        /// creator use contains matching. unitAttr picks which type column is compared, as shown by
        /// the switch below.
        /// </summary>
        public static ToMessage CurrentUnitSearch(string cuntUnitCode, string cuntUnitName, string unitAttr, string createUser, int startNum, int endNum, string prop, string order) {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            string strWhere = "";
            try
            {
                if (cuntUnitCode != "" && cuntUnitCode != null)
                {
                    strWhere += "and A.code like '%'+@cuntUnitCode+'%' ";
                    param.Add("@cuntUnitCode", cuntUnitCode);
                }

                if (cuntUnitName != "" && cuntUnitName!= null)
                {
                    strWhere += "and A.name like '%'+@cuntUnitName+'%' ";
                    param.Add("@cuntUnitName", cuntUnitName);
                }

                if (unitAttr != "" && unitAttr != null)
                {
                    // The attribute value is both the selector and the compared value. "WG"
                    // requires mtype='WG', "WX" requires btype='WX', and any other value X
                    // requires htype=X.
                    switch(unitAttr)
                    {
                        case "WG":
                            strWhere += "and A.mtype=@unitAttr ";
                            param.Add("@unitAttr", unitAttr);
                            break;
                        case "WX":
                            strWhere += "and A.btype=@unitAttr ";
                            param.Add("@unitAttr", unitAttr);
                            break;
                        default:
                            strWhere += "and A.htype=@unitAttr ";
                            param.Add("@unitAttr", unitAttr);
                            break;
                    }
                    
                }

                if (createUser != "" && createUser != null)
                {
                    strWhere += "and T.username like '%'+@createUser+'%' ";
                    param.Add("@createUser", createUser);
                }

                if (strWhere == "")
                {
                    strWhere = "and 1=1 ";
                }
                int cnt = 0;
                string sql = @"select A.id,A.code,A.name,A.mtype,A.btype,A.htype,A.conttacts,A.conttphone,A.addr,T.username as lm_user,A.lm_date from TCustomer A
                            left join TUser T on A.lm_user=T.usercode
                            where  A.is_delete<>'1' " + strWhere;
                var list = DapperHelper.GetPageList<dynamic>(sql, param, prop, order, startNum, endNum, out cnt);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list.ToList();
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Creates or edits a customer unit, depending on OperType. "Add" rejects a code already in
        /// TCustomer, then inserts. "Update" rewrites the row with unitid. person maps to
        /// conttacts, contact maps to conttphone, and description is stored in addr.
        /// </summary>
        public static ToMessage AddUpdateCurrentUnit(string unitid, string unitcode, string unitname, string mtypecode, string btypecode, string htypecode, string person, string contact,string description, string usercode, string OperType)
        {
            ToMessage mes = new ToMessage();
            DynamicParameters param = new DynamicParameters();
            try
            {
                if (OperType == "Add")
                {
                    string sql = "select *  from TCustomer where code=@unitcode";
                    param.Add("@unitcode", unitcode);
                    DataTable dt = DapperHelper.selectdata(sql, param);
                    if (dt.Rows.Count > 0)
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "操作失败,编码重复!";
                        mes.data = null;
                        return mes;
                    }

                    // The column list and the values list are matched by position: conttacts takes
                    // @person, conttphone takes @contact, and addr takes @description. Keep both
                    // lists in the same order when editing.
                    sql = @"insert into TCustomer(code,name,mtype,btype,htype,conttacts,conttphone,addr,lm_user,lm_date) 
                            values(@unitcode,@unitname,@mtypecode,@btypecode,@htypecode,@person,@contact,@description,@usercode,@CreateDate)";
                    param.Add("@unitcode", unitcode);
                    param.Add("@unitname", unitname);
                    param.Add("@mtypecode", mtypecode);
                    param.Add("@btypecode", btypecode);
                    param.Add("@htypecode", htypecode);
                    param.Add("@person", person);
                    param.Add("@contact", contact);
                    param.Add("@description", description);
                    param.Add("@usercode", usercode);
                    param.Add("@CreateDate", DateTime.Now.ToString());
                    int res = DapperHelper.SQL(sql, param);
                    if (res > 0)
                    {
                        mes.code = "200";
                        mes.count = 0;
                        mes.Message = "新增操作成功!";
                        mes.data = null;
                    }
                    else
                    {
                        mes.code = "300";
                        mes.count = 0;
                        mes.Message = "新增操作失败!";
                        mes.data = null;
                    }
                }
                if (OperType == "Update")
                {
                    // The code is not updated, only the descriptive and audit columns, so
                    // references that use eqp_code keep pointing at the same unit.
                    string sql = "update TCustomer set name=@unitname,mtype=@mtypecode,btype=@btypecode,htype=@htypecode,conttacts=@person,conttphone=@contact,addr=@description,lm_user=@usercode,lm_date=@CreateDate where id=@unitid";
                    param.Add("@unitid", unitid);
                    param.Add("@unitname", unitname);
                    param.Add("@mtypecode", mtypecode);
                    param.Add("@btypecode", btypecode);
                    param.Add("@htypecode", htypecode);
                    param.Add("@person", person);
                    param.Add("@contact", contact);
                    param.Add("@description", description);
                    param.Add("@usercode", usercode);
                    param.Add("@CreateDate", DateTime.Now.ToString());
                    int res = DapperHelper.SQL(sql, param);
                    if (res > 0)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Hard-deletes a customer unit unless a TFlw_Rteqp row still uses its code as eqp_code. In
        /// that case it returns "300" and leaves the row in place.
        /// </summary>
        public static ToMessage DeleteCurrentUnit(string  unitcode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                // The lookup has no is_delete filter, so any TFlw_Rteqp row with this code,
                // whatever its delete flag, blocks the delete.
                sql = "select *  from TFlw_Rteqp where eqp_code=@unitcode";
                param.Add("@unitcode", unitcode);
                DataTable dt = DapperHelper.selectdata(sql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "外协供方已关联外协工序,不允许删除!";
                    mes.data = null;
                    return mes;
                }

                sql = "delete TCustomer   where code=@unitcode";
                list.Add(new { sql = sql, parameters = new { unitcode } });

                var result = DapperHelper.DoTransaction(list);
                if (result)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Lists all non-deleted andon call types with id, code and name. cnt stays 0, so mes.count
        /// is always 0.
        /// </summary>
        public static ToMessage AnDengTypeSearch()
        {
            ToMessage mes = new ToMessage();
            try
            {
                int cnt = 0;
                string sql = @"select id, code,name 
                            from TAnDonType 
                            where  is_delete<>'1' ";
                var list = DapperHelper.selecttable(sql);
                mes.code = "200";
                mes.Message = "查询成功!";
                mes.count = cnt;
                mes.data = list;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }


        /// <summary>
        /// Despite its name, only inserts: one TAnDonType row per ObjectData item, all submitted in
        /// one call. No duplicate-code check is made, so any clash surfaces only through
        /// DoTransaction's result.
        /// </summary>
        public static ToMessage AddUpdateAnDengType(List<ObjectData> json,string username)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                for (int i = 0; i < json.Count; i++)
                {
                    sql = "insert into TAnDonType(code,name,lm_user,lm_date) values(@code,@name,@username,@createdate)";
                    list.Add(new { sql = sql, parameters = new { code = json[i].code, name = json[i].name, username, createdate= DateTime.Now.ToString() } });
                }
                var result = DapperHelper.DoTransaction(list);
                if (result)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Hard-deletes an andon call type only when no live TAnDon_Roul_ConFig row refers to it.
        /// When one does, the reply is "300" and nothing is queued.
        /// </summary>
        public static ToMessage DeleteAnDengType(string andengtypecode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                sql = "select *  from TAnDon_Roul_ConFig where andotype_code=@andengtypecode and is_delete<>'1'";
                param.Add("@andengtypecode", andengtypecode);
                DataTable dt = DapperHelper.selectdata(sql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "当前呼叫类型已关联呼叫配置,不允许删除!";
                    mes.data = null;
                }
                else
                {
                    sql = "delete TAnDonType where code=@andengtypecode";
                    list.Add(new { sql = sql, parameters = new { andengtypecode } });

                    var result = DapperHelper.DoTransaction(list);
                    if (result)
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
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Returns the responder rows configured for one workshop and call type. Each row carries
        /// the link row id and its config id, which AnDengResponUserDeleteSeave takes back. An
        /// empty result is still "200".
        /// </summary>
        public static ToMessage AnDengResponUserSearch(string wkshopcode,string calltypecode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                sql = @"select B.id,B.ando_cogfigid,U.usercode,U.username,A.enable  from TAnDon_Roul_ConFig A
                        inner join TAnDon_Roul_ConFigUser B on A.id=B.ando_cogfigid
                        left  join TUser U on B.usercode=U.usercode
                        where A.wkshp_code=@wkshopcode and A.andotype_code=@calltypecode";
                param.Add("@wkshopcode", wkshopcode);
                param.Add("@calltypecode", calltypecode);
                DataTable dt = DapperHelper.selectdata(sql, param);

                mes.code = "200";
                mes.count = 0;
                mes.Message = "查询成功!";
                mes.data = dt;
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Lists every ordinary user, each flagged "Y" if already a responder for this workshop and
        /// call type, for a selection dialog. An empty user table returns "300" with a "no
        /// responders" message instead of an empty list.
        /// </summary>
        public static ToMessage AnDengDialogResponUserSearch(string wkshopcode, string calltypecode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            DynamicParameters param = new DynamicParameters();
            try
            {
                // The comparison B.usercode<>'' is not true when B.usercode is null, that is, when
                // the user has no link. CASE then falls to 'N', so only linked users with a
                // non-empty code get 'Y'.
                sql = @"select A.usercode,A.username,(case when B.usercode<>'' then 'Y' else 'N' end) as flag   
                        from TUser A
                        left join (
                        select B.usercode   from  TAnDon_Roul_ConFig A
                        inner join TAnDon_Roul_ConFigUser B on A.id=B.ando_cogfigid
                        where A.wkshp_code=@wkshopcode and A.andotype_code=@calltypecode
                        ) B  on A.usercode=B.usercode
                        where A.userclassid='0'";
                param.Add("@wkshopcode", wkshopcode);
                param.Add("@calltypecode", calltypecode);
                DataTable dt = DapperHelper.selectdata(sql, param);
                if (dt.Rows.Count > 0)
                {
                    mes.code = "200";
                    mes.count = 0;
                    mes.Message = "查询成功!";
                    mes.data = dt;
                }
                else
                {
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "暂无响应人员!";
                    mes.data = null;
                }
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Saves the responder list for one workshop and call type. If a live config exists, its
        /// user links are deleted. If not, a new config row is queued first. Then one link per json
        /// row is inserted with config id mid. The json DataTable must have a CODE column.
        /// </summary>
        public static ToMessage AnDengDigoResponUserSeave(string wkshopcode, string calltypecode, string enable,string usercode, DataTable json)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            int mid = 0;
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                // Only the first matching live config is used. Its id becomes mid for both the
                // delete and the new links.
                sql = "select isnull(id,0) id  from TAnDon_Roul_ConFig where wkshp_code=@wkshopcode and  andotype_code=@calltypecode and is_delete<>'1'";
                param.Add("@wkshopcode", wkshopcode);
                param.Add("@calltypecode", calltypecode);
                DataTable dt = DapperHelper.selectdata(sql, param);
                if (dt.Rows.Count > 0)
                {
                    // On this path, the enable argument is not written. The existing config keeps
                    // its current enable value, and only its user list is replaced.
                    mid=Convert.ToInt32(dt.Rows[0]["ID"].ToString());
                    sql = "delete TAnDon_Roul_ConFigUser  where ando_cogfigid=@mid";
                    list.Add(new { sql = sql, parameters = new { mid } });
                }
                else
                {
                    // For a new config, the id is predicted before inserting: the table's current
                    // identity value plus one, or 1 when IDENT_CURRENT gives null. The link rows
                    // queued below use this predicted value, so they are only correct if the
                    // insert receives exactly that identity.
                    sql = "select ISNULL(IDENT_CURRENT('TAnDon_Roul_ConFig')+1,1) as id";
                    DataTable dtdata = DapperHelper.selecttable(sql);
                    mid = Convert.ToInt32(dtdata.Rows[0]["ID"].ToString());
                    sql = "insert into TAnDon_Roul_ConFig(wkshp_code,andotype_code,lm_user,lm_date,enable) values(@wkshp_code,@andotype_code,@lm_user,@lm_date,@enable)";
                    list.Add(new { sql = sql, parameters = new { wkshp_code = wkshopcode, andotype_code = calltypecode,lm_user=usercode, lm_date = DateTime.Now.ToString(),enable } });
                }

                // Rows are inserted in json order after the config delete or insert that was
                // queued above. An empty json with an existing config leaves it with no
                // responders. With no config, it creates one that has no users.
                for (int i=0;i<json.Rows.Count;i++)
                {
                    sql = "insert into TAnDon_Roul_ConFigUser(ando_cogfigid,usercode) values(@ando_cogfigid,@role_code)";
                    list.Add(new { sql = sql, parameters = new { ando_cogfigid = mid, role_code = json.Rows[i]["CODE"].ToString() } });
                }

                var result = DapperHelper.DoTransaction(list);
                if (result)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Turns a workshop/call-type config on or off by writing enable and audit fields. The
        /// update matches on workshop and type only, so it also affects a row flagged
        /// is_delete='1'.
        /// </summary>
        public static ToMessage AnDengResponUserCloseSeave(string wkshopcode, string calltypecode, string enable, string usercode)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            try
            {
                list.Clear();
                sql = "update TAnDon_Roul_ConFig set enable=@enable,lm_user=@lm_user,lm_date=@lm_date  where wkshp_code=@wkshp_code and andotype_code=@andengtypecode";
                list.Add(new { sql = sql, parameters = new { wkshp_code = wkshopcode, andengtypecode = calltypecode, lm_user=usercode,lm_date= DateTime.Now.ToString(),enable } });

                var result = DapperHelper.DoTransaction(list);
                if (result)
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
                    mes.Message = "删除失败!";
                    mes.data = null;
                }
            }
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

        /// <summary>
        /// Removes one responder link. When it is the last link of its config, the config row is
        /// deleted too, so a config is not left without responders.
        /// </summary>
        public static ToMessage AnDengResponUserDeleteSeave(string id,string ando_cogfigid)
        {
            ToMessage mes = new ToMessage();
            string sql = "";
            List<object> list = new List<object>();
            DynamicParameters param = new DynamicParameters();
            try
            {
                list.Clear();
                sql = "select id  from TAnDon_Roul_ConFigUser where ando_cogfigid=@ando_cogfigid";
                param.Add("@ando_cogfigid", ando_cogfigid);
                DataTable dt = DapperHelper.selectdata(sql, param);
                // Example: a config with 3 links takes the first branch and only link id is
                // removed. A config with 1 link, or with 0 because the id was already gone, takes
                // the else branch and also deletes TAnDon_Roul_ConFig row ando_cogfigid.
                if (dt.Rows.Count>1)
                {
                    sql = "delete TAnDon_Roul_ConFigUser   where id=@id";
                    list.Add(new { sql = sql, parameters = new { id } });
                }
                else
                {
                    sql = "delete TAnDon_Roul_ConFigUser   where id=@id";
                    list.Add(new { sql = sql, parameters = new { id } });
                    sql = "delete TAnDon_Roul_ConFig   where id=@id";
                    list.Add(new { sql = sql, parameters = new { id=ando_cogfigid } });
                }

                var result = DapperHelper.DoTransaction(list);
                if (result)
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
            catch (Exception s)
            {
                mes.code = "300";
                mes.count = 0;
                mes.Message = s.Message;
                mes.data = null;
            }
            return mes;
        }

    }
}
