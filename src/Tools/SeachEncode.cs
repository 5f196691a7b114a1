/*
 * Generates sequential codes from a rule table and builds role permission trees. EncodingSeach
 * reads one T_CodeRules row by rightcode and increments its stored counter. It pads the counter
 * back to its old width and puts the rule's prefix and a date stamp in front. It then writes the
 * new counter, plus a wider incbit when the counter gains a digit, through a single DapperHelper
 * transaction before returning the code. A static lock makes calls in this process take turns on
 * that read, increment and write. RightLocation queries the root, the first level and each
 * first-level node's children to build a three-level TreeDM tree with Y/N flags for a role.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using VueWebApi.Models;

namespace VueWebApi.Tools
{
    public class SeachEncode
    {
        #region 动态编码
        /// <summary>
        /// Shared by every call. Without it, two requests in this process could read the same
        /// counter and hand out the same code. A C# lock only orders threads inside one process.
        /// </summary>
        private static readonly object encodeLock = new object();
        /// <summary>
        /// Returns a ToMessage. On success the code is "200" and data is a two-item list: the full
        /// code, then the new counter string. On failure the code is "300", data is null and the
        /// message explains why. A filingdate matching no case leaves every field at its default.
        /// </summary>
        public static ToMessage EncodingSeach(string rightcode)
        {
            ToMessage mes = new ToMessage();
            // The lock covers both the read and the transactional write, so the next caller reads
            // the value this call stored.
            lock (encodeLock)
            {
            try
            {
                string sqlone, year, month, day, each, digit, newbit, data;
                int olddigit, newdigit, newisbit, yixiangnum;
                bool sucessceb;
                // Collects the statements that DapperHelper.DoTransaction runs together: one
                // update normally, two when the counter widens.
                List<object> ObjectData = new List<object>();
                // Becomes the success payload: index 0 is the full code, index 1 the counter part
                // alone.
                List<string> yzmbit = new List<string>();
                // One parameters object is shared by the select and every queued update, so each
                // statement carries all the names added up to that point.
                DynamicParameters parameters = new DynamicParameters();
                sqlone = @"select prefix,filingdate,incbit,value from  T_CodeRules  where rightcode=@rightcode";
                parameters.Add("@rightcode", rightcode);
                DataTable dtone = DapperHelper.selectdata(sqlone, parameters);
                // No row for rightcode means no rule is configured, and the else branch reports
                // exactly that.
                if (dtone.Rows.Count > 0)
                {
                    // The columns are read in upper case while the select names them in lower
                    // case; DataRow lookup falls back to a case-insensitive match.
                    string prefix = dtone.Rows[0]["PREFIX"].ToString();
                    string filingdate = dtone.Rows[0]["FILINGDATE"].ToString();
                    // incbit and value must parse as integers. A non-numeric value throws
                    // FormatException, which the catch turns into a "300" reply carrying the
                    // exception text.
                    int incbit = int.Parse(dtone.Rows[0]["INCBIT"].ToString());
                    string value = dtone.Rows[0]["VALUE"].ToString();
                    // Both arms of this test run the same steps, so a positive counter and a zero
                    // counter are incremented alike.
                    if (int.Parse(value) > 0)
                    {
                        // If filingdate matches none of the three labels, no case runs and an
                        // empty response is returned.
                        switch (filingdate)
                        {
                            // Stamp is yyMMdd: the last two digits of the four-digit year, then
                            // the zero-padded month and day, all from the server's local clock.
                            case "年月日":
                                year = System.DateTime.Now.Year.ToString().Substring(2, 2);
                                month = System.DateTime.Now.Month.ToString().PadLeft(2, '0');
                                day = System.DateTime.Now.Day.ToString().PadLeft(2, '0');
                                each = year + month + day;
                                // The width is taken from the stored string including its leading
                                // zeros, so a counter keeps its width until it runs out of digits.
                                olddigit = value.Length;
                                newdigit = int.Parse(value) + 1;
                                newisbit = newdigit.ToString().Length;
                                // yixiangnum is the number of zeros to pad. Example: value "0009"
                                // gives olddigit 4, newdigit 10, newisbit 2 and yixiangnum 2, so
                                // digit becomes "0010".
                                yixiangnum = olddigit - newisbit;
                                newbit = "";
                                // Negative only when the increment adds a digit. Example: "99"
                                // gives newdigit 100, newisbit 3 and yixiangnum -1, so digit is
                                // "100" unpadded and incbit is set to 3.
                                if (yixiangnum < 0)
                                {
                                    digit = newdigit.ToString();
                                    sqlone = @"update T_CodeRules set incbit=@incbit  where rightcode=@rightcode";
                                    parameters.Add("@incbit", newisbit);
                                    parameters.Add("@rightcode", rightcode);
                                    // Queued ahead of the value update so both changes run in the
                                    // same transaction.
                                    ObjectData.Add(new { query = sqlone, parameter = parameters });
                                }
                                else
                                {
                                    // The loop runs zero times when the widths match, e.g. "5"
                                    // becomes "6".
                                    for (int i = 1; i <= yixiangnum; i++)
                                    {

                                        newbit = newbit + "0";
                                    }
                                    digit = newbit + newdigit.ToString();
                                }
                                // Full code is prefix + six date digits + digit, e.g. prefix
                                // followed by the date and "0010".
                                data = prefix + each + digit;
                                sqlone = @"update T_CodeRules set value=@cunm2  where rightcode=@rightcode";
                                // The padded string is stored, so its length carries the width
                                // forward to the next call.
                                parameters.Add("@cunm2", digit);
                                parameters.Add("@rightcode", rightcode);
                                ObjectData.Add(new { query = sqlone, parameter = parameters });
                                // A code is handed back only when DoTransaction reports success.
                                sucessceb = DapperHelper.DoTransaction(ObjectData);
                                if (sucessceb)
                                {

                                    // Success payload order is fixed: the full code first, the
                                    // bare counter second.
                                    yzmbit.Add(data);
                                    yzmbit.Add(digit);
                                    mes.code = "200";
                                    mes.Message = "成功!";
                                    mes.data = yzmbit;
                                }
                                else
                                {
                                    // mes.count is set only on failure, so a success keeps the
                                    // default count.
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "失败!";
                                    mes.data = null;
                                }
                                break;
                            case "年月":
                                // Same counter steps as the previous case, but the stamp is yyMM,
                                // four digits long.
                                year = System.DateTime.Now.Year.ToString().Substring(2, 2);
                                month = System.DateTime.Now.Month.ToString().PadLeft(2, '0');
                                each = year + month;
                                olddigit = value.Length;
                                newdigit = int.Parse(value) + 1;
                                newisbit = newdigit.ToString().Length;
                                // Example: "000" gives newdigit 1 and yixiangnum 2, so digit is
                                // "001".
                                yixiangnum = olddigit - newisbit;
                                newbit = "";
                                // Example: "999" becomes "1000" with no padding, and incbit is set
                                // to 4 in the same transaction.
                                if (yixiangnum < 0)
                                {
                                    digit = newdigit.ToString();
                                    sqlone = @"update T_CodeRules set incbit=@incbit  where rightcode=@rightcode";
                                    parameters.Add("@incbit", newisbit);
                                    parameters.Add("@rightcode", rightcode);
                                    ObjectData.Add(new { query = sqlone, parameter = parameters });
                                }
                                else
                                {
                                    for (int i = 1; i <= yixiangnum; i++)
                                    {

                                        newbit = newbit + "0";
                                    }
                                    digit = newbit + newdigit.ToString();
                                }
                                // Code is prefix + yyMM + digit.
                                data = prefix + each + digit;
                                sqlone = @"update T_CodeRules set value=@cunm2  where rightcode=@rightcode";
                                parameters.Add("@cunm2", digit);
                                parameters.Add("@rightcode", rightcode);
                                ObjectData.Add(new { query = sqlone, parameter = parameters });
                                // On a failed transaction the reply is "300" with null data.
                                sucessceb = DapperHelper.DoTransaction(ObjectData);
                                if (sucessceb)
                                {

                                    yzmbit.Add(data);
                                    yzmbit.Add(digit);
                                    mes.code = "200";
                                    mes.Message = "成功!";
                                    mes.data = yzmbit;
                                }
                                else
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "失败!";
                                    mes.data = null;
                                }
                                break;
                            case "年":
                                // Stamp is only the two-digit year, so the counter follows right
                                // after the prefix and year.
                                year = System.DateTime.Now.Year.ToString().Substring(2, 2);
                                each = year;
                                olddigit = value.Length;
                                newdigit = int.Parse(value) + 1;
                                newisbit = newdigit.ToString().Length;
                                // Example: "0" gives newdigit 1, width 1 and no padding, so digit
                                // is "1".
                                yixiangnum = olddigit - newisbit;
                                newbit = "";
                                // Example: "9" gives "10" and sets incbit to 2.
                                if (yixiangnum < 0)
                                {
                                    digit = newdigit.ToString();
                                    sqlone = @"update T_CodeRules set incbit=@incbit  where rightcode=@rightcode";
                                    parameters.Add("@incbit", newisbit);
                                    parameters.Add("@rightcode", rightcode);
                                    ObjectData.Add(new { query = sqlone, parameter = parameters });
                                }
                                else
                                {
                                    for (int i = 1; i <= yixiangnum; i++)
                                    {

                                        newbit = newbit + "0";
                                    }
                                    digit = newbit + newdigit.ToString();
                                }
                                // Code is prefix + yy + digit.
                                data = prefix + each + digit;
                                sqlone = @"update T_CodeRules set value=@cunm2  where rightcode=@rightcode";
                                parameters.Add("@cunm2", digit);
                                parameters.Add("@rightcode", rightcode);
                                ObjectData.Add(new { query = sqlone, parameter = parameters });
                                sucessceb = DapperHelper.DoTransaction(ObjectData);
                                if (sucessceb)
                                {

                                    yzmbit.Add(data);
                                    yzmbit.Add(digit);
                                    mes.code = "200";
                                    mes.Message = "成功!";
                                    mes.data = yzmbit;
                                }
                                else
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "失败!";
                                    mes.data = null;
                                }
                                break;
                        }

                    }
                    else
                    {
                        // Reached when value is 0 or less. Example: a stored "0000" gives newdigit
                        // 1 and three zeros of padding, so the counter becomes "0001".
                        switch (filingdate)
                        {
                            case "年月日":
                                year = System.DateTime.Now.Year.ToString().Substring(2, 2);
                                month = System.DateTime.Now.Month.ToString().PadLeft(2, '0');
                                day = System.DateTime.Now.Day.ToString().PadLeft(2, '0');
                                // yyMMdd stamp, built the same way as in the positive branch.
                                each = year + month + day;
                                olddigit = value.Length;
                                newdigit = int.Parse(value) + 1;
                                newisbit = newdigit.ToString().Length;
                                // Example: "0000" gives olddigit 4 and newisbit 1, so yixiangnum
                                // is 3.
                                yixiangnum = olddigit - newisbit;
                                newbit = "";
                                // Widening here also queues the incbit update ahead of the value
                                // update.
                                if (yixiangnum < 0)
                                {
                                    digit = newdigit.ToString();
                                    sqlone = @"update T_CodeRules set incbit=@incbit  where rightcode=@rightcode";
                                    parameters.Add("@incbit", newisbit);
                                    parameters.Add("@rightcode", rightcode);
                                    ObjectData.Add(new { query = sqlone, parameter = parameters });
                                }
                                else
                                {
                                    for (int i = 1; i <= yixiangnum; i++)
                                    {

                                        newbit = newbit + "0";
                                    }
                                    digit = newbit + newdigit.ToString();
                                }
                                // Full code is prefix + yyMMdd + padded counter.
                                data = prefix + each + digit;
                                sqlone = @"update T_CodeRules set value=@cunm2  where rightcode=@rightcode";
                                parameters.Add("@cunm2", digit);
                                parameters.Add("@rightcode", rightcode);
                                ObjectData.Add(new { query = sqlone, parameter = parameters });
                                // Both queued statements share one parameters object, so each
                                // receives @incbit, @cunm2 and @rightcode when present.
                                sucessceb = DapperHelper.DoTransaction(ObjectData);
                                if (sucessceb)
                                {

                                    yzmbit.Add(data);
                                    yzmbit.Add(digit);
                                    mes.code = "200";
                                    mes.Message = "成功!";
                                    mes.data = yzmbit;
                                }
                                else
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "失败!";
                                    mes.data = null;
                                }
                                break;
                            case "年月":
                                year = System.DateTime.Now.Year.ToString().Substring(2, 2);
                                month = System.DateTime.Now.Month.ToString().PadLeft(2, '0');
                                // Four-digit yyMM stamp for the zero-counter path.
                                each = year + month;
                                olddigit = value.Length;
                                newdigit = int.Parse(value) + 1;
                                newisbit = newdigit.ToString().Length;
                                yixiangnum = olddigit - newisbit;
                                newbit = "";
                                if (yixiangnum < 0)
                                {
                                    digit = newdigit.ToString();
                                    sqlone = @"update T_CodeRules set incbit=@incbit  where rightcode=@rightcode";
                                    parameters.Add("@incbit", newisbit);
                                    parameters.Add("@rightcode", rightcode);
                                    ObjectData.Add(new { query = sqlone, parameter = parameters });
                                }
                                else
                                {
                                    for (int i = 1; i <= yixiangnum; i++)
                                    {

                                        newbit = newbit + "0";
                                    }
                                    digit = newbit + newdigit.ToString();
                                }
                                // Full code is prefix + yyMM + padded counter.
                                data = prefix + each + digit;
                                sqlone = @"update T_CodeRules set value=@cunm2  where rightcode=@rightcode";
                                parameters.Add("@cunm2", digit);
                                parameters.Add("@rightcode", rightcode);
                                ObjectData.Add(new { query = sqlone, parameter = parameters });
                                // A failed transaction gives a "300" reply and no code.
                                sucessceb = DapperHelper.DoTransaction(ObjectData);
                                if (sucessceb)
                                {

                                    yzmbit.Add(data);
                                    yzmbit.Add(digit);
                                    mes.code = "200";
                                    mes.Message = "成功!";
                                    mes.data = yzmbit;
                                }
                                else
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "失败!";
                                    mes.data = null;
                                }
                                break;
                            case "年":
                                year = System.DateTime.Now.Year.ToString().Substring(2, 2);
                                // Year-only stamp for the zero-counter path.
                                each = year;
                                olddigit = value.Length;
                                newdigit = int.Parse(value) + 1;
                                newisbit = newdigit.ToString().Length;
                                yixiangnum = olddigit - newisbit;
                                newbit = "";
                                if (yixiangnum < 0)
                                {
                                    digit = newdigit.ToString();
                                    sqlone = @"update T_CodeRules set incbit=@incbit  where rightcode=@rightcode";
                                    parameters.Add("@incbit", newisbit);
                                    parameters.Add("@rightcode", rightcode);
                                    ObjectData.Add(new { query = sqlone, parameter = parameters });
                                }
                                else
                                {
                                    for (int i = 1; i <= yixiangnum; i++)
                                    {

                                        newbit = newbit + "0";
                                    }
                                    digit = newbit + newdigit.ToString();
                                }
                                // Full code is prefix + yy + padded counter.
                                data = prefix + each + digit;
                                sqlone = @"update T_CodeRules set value=@cunm2  where rightcode=@rightcode";
                                parameters.Add("@cunm2", digit);
                                parameters.Add("@rightcode", rightcode);
                                ObjectData.Add(new { query = sqlone, parameter = parameters });
                                // Success returns the same two-item payload as every other case.
                                sucessceb = DapperHelper.DoTransaction(ObjectData);
                                if (sucessceb)
                                {

                                    yzmbit.Add(data);
                                    yzmbit.Add(digit);
                                    mes.code = "200";
                                    mes.Message = "成功!";
                                    mes.data = yzmbit;
                                }
                                else
                                {
                                    mes.code = "300";
                                    mes.count = 0;
                                    mes.Message = "失败!";
                                    mes.data = null;
                                }
                                break;
                        }
                    }
                }
                else
                {
                    // No rule row for rightcode, so no statements run and the caller receives a
                    // "300" reply.
                    mes.code = "300";
                    mes.count = 0;
                    mes.Message = "未设置编码规则,生成编码失败!";
                    mes.data = null;
                }
            }
            catch (Exception e)
            {
                // Parse errors and exceptions thrown by the helper calls land here, and leaving
                // the lock block releases the lock either way.
                mes.code = "300";
                mes.count = 0;
                mes.Message = e.Message;
                mes.data = null;
            }
            }
            return mes;
        }
        #endregion


        #region 权限位置
        /// <summary>
        /// Builds a permission tree for rolecode: one root named after type, the first-level rights
        /// of that type (parent_id '0'), and their direct children, each flagged Y or N. Only "PC"
        /// and "APP" are handled; any other type returns an empty list.
        /// </summary>
        public static List<TreeDM> RightLocation(string rolecode, string type)
        {
            string sql = "";
            DynamicParameters parameters = new DynamicParameters();
            List<TreeDM> TreeLayer = new List<TreeDM>();
            switch (type)
            {
                case "PC":
                    // Distinct parent ids of PC rights granted to the role; any row at all marks
                    // the root Y.
                    sql = @"select distinct A.parent_id from TRight A
                        inner join  TRoleRightRelation B on A.right_code=B.right_code 
                        where B.role_code=@rolecode and A.Type='PC' ";
                    parameters.Add("@rolecode", rolecode);
                    // This query's text names no @type; the value rides along on the shared
                    // parameters object into the next query.
                    parameters.Add("@type", type);
                    DataTable pc_one = DapperHelper.selectdata(sql, parameters);
                    TreeDM parent_pc = new TreeDM();
                    if (pc_one.Rows.Count > 0)
                    {
                        parent_pc.code = "PC";
                        parent_pc.name = "PC";
                        parent_pc.flag = "Y";
                        parent_pc.is_delete = "0";
                    }
                    else
                    {
                        parent_pc.code = "PC";
                        parent_pc.name = "PC";
                        parent_pc.flag = "N";
                        parent_pc.is_delete = "0";
                    }
                    parent_pc.children = new List<TreeDMOne>();
                    // Lists PC rights whose parent_id is '0'. Each is flagged Y when some right
                    // granted to the role has that right's code as its parent_id.
                    sql = @"select A.right_code,A.right_name,(case when C.parent_id is null then 'N' else 'Y' end) flag,A.is_delete
                                 from TRight A
                                 left join (
                                  select distinct A.parent_id from TRight A
                                  inner join  TRoleRightRelation B on A.right_code=B.right_code where B.role_code=@rolecode
                                 ) C on A.right_code=C.parent_id
                                 where A.Type=@type and A.parent_id='0'";
                    // Same names and values again on the shared object, so the inputs do not
                    // change.
                    parameters.Add("@rolecode", rolecode);
                    parameters.Add("@type", type);
                    DataTable pc_two = DapperHelper.selectdata(sql, parameters);
                    for (int i = 0; i < pc_two.Rows.Count; i++)
                    {
                        TreeDMOne children = new TreeDMOne();
                        children.code = pc_two.Rows[i]["RIGHT_CODE"].ToString();
                        children.name = pc_two.Rows[i]["RIGHT_NAME"].ToString();
                        children.flag = pc_two.Rows[i]["FLAG"].ToString();
                        children.is_delete = pc_two.Rows[i]["IS_DELETE"].ToString();
                        parent_pc.children.Add(children);


                        // Created before the query, so a first-level node with no children still
                        // gets an empty list rather than null.
                        children.children = new List<TreeDMTwo>();
                        // Second level: every child of this first-level right, flagged Y when the
                        // role is granted that child itself.
                        sql = @"select A.right_code,A.right_name,(case when C.right_code is null then 'N' else 'Y' end) flag,A.is_delete
                                     from TRight A
                                     left join (
                                      select  B.right_code from TRight A
                                      inner join  TRoleRightRelation B on A.right_code=B.right_code where A.parent_id=@right_code and B.role_code=@rolecode
                                     ) C on A.right_code=C.right_code
                                     where A.parent_id=@right_code";
                        // Adding an existing name to DynamicParameters replaces its value, so each
                        // pass queries the current node's code.
                        parameters.Add("@right_code", pc_two.Rows[i]["RIGHT_CODE"].ToString());
                        parameters.Add("@rolecode", rolecode);
                        // This runs once per first-level node, so the query count grows with the
                        // number of first-level rights.
                        DataTable dt5 = DapperHelper.selectdata(sql, parameters);
                        for (int j = 0; j < dt5.Rows.Count; j++)
                        {
                            TreeDMTwo children2 = new TreeDMTwo();
                            children2.code = dt5.Rows[j]["RIGHT_CODE"].ToString();
                            children2.name = dt5.Rows[j]["RIGHT_NAME"].ToString();
                            children2.flag = dt5.Rows[j]["FLAG"].ToString();
                            children2.is_delete = dt5.Rows[j]["IS_DELETE"].ToString();
                            children.children.Add(children2);
                        }
                    }
                    // The root is added only after all of its children are filled, giving the list
                    // exactly one element.
                    TreeLayer.Add(parent_pc);
                    break;
                case "APP":
                    // APP mirror of the PC path: any granted APP right marks the root Y.
                    sql = @"select distinct A.parent_id from TRight A
                        inner join  TRoleRightRelation B on A.right_code=B.right_code 
                        where B.role_code=@rolecode and A.Type='APP' ";
                    parameters.Add("@rolecode", rolecode);
                    parameters.Add("@type", type);
                    DataTable APP_one = DapperHelper.selectdata(sql, parameters);
                    TreeDM parent_app = new TreeDM();
                    if (APP_one.Rows.Count > 0)
                    {
                        parent_app.code = "APP";
                        parent_app.name = "APP";
                        parent_app.flag = "Y";
                        parent_app.is_delete = "0";
                    }
                    else
                    {
                        parent_app.code = "APP";
                        parent_app.name = "APP";
                        parent_app.flag = "N";
                        parent_app.is_delete = "0";
                    }
                    parent_app.children = new List<TreeDMOne>();
                    // First-level APP rights, flagged Y when a granted right points to them as its
                    // parent.
                    sql = @"select A.right_code,A.right_name,(case when C.parent_id is null then 'N' else 'Y' end) flag,A.is_delete
                                 from TRight A
                                 left join (
                                  select distinct A.parent_id from TRight A
                                  inner join  TRoleRightRelation B on A.right_code=B.right_code where B.role_code=@rolecode
                                 ) C on A.right_code=C.parent_id
                                 where A.Type=@type and A.parent_id='0'";
                    parameters.Add("@rolecode", rolecode);
                    parameters.Add("@type", type);
                    DataTable APP_two = DapperHelper.selectdata(sql, parameters);
                    for (int i = 0; i < APP_two.Rows.Count; i++)
                    {
                        TreeDMOne children = new TreeDMOne();
                        children.code = APP_two.Rows[i]["RIGHT_CODE"].ToString();
                        children.name = APP_two.Rows[i]["RIGHT_NAME"].ToString();
                        children.flag = APP_two.Rows[i]["FLAG"].ToString();
                        children.is_delete = APP_two.Rows[i]["IS_DELETE"].ToString();
                        parent_app.children.Add(children);

                        // Created empty up front, so leaf nodes serialize with an empty children
                        // list.
                        children.children = new List<TreeDMTwo>();
                        sql = @"select A.right_code,A.right_name,(case when C.right_code is null then 'N' else 'Y' end) flag,A.is_delete
                                     from TRight A
                                     left join (
                                      select  B.right_code from TRight A
                                      inner join  TRoleRightRelation B on A.right_code=B.right_code where A.parent_id=@right_code and B.role_code=@rolecode
                                     ) C on A.right_code=C.right_code
                                     where A.parent_id=@right_code";
                        // Replaces @right_code with the current node's code for this pass.
                        parameters.Add("@right_code", APP_two.Rows[i]["RIGHT_CODE"].ToString());
                        parameters.Add("@rolecode", rolecode);
                        DataTable dt5 = DapperHelper.selectdata(sql, parameters);
                        for (int j = 0; j < dt5.Rows.Count; j++)
                        {
                            TreeDMTwo children2 = new TreeDMTwo();
                            children2.code = dt5.Rows[j]["RIGHT_CODE"].ToString();
                            children2.name = dt5.Rows[j]["RIGHT_NAME"].ToString();
                            children2.flag = dt5.Rows[j]["FLAG"].ToString();
                            children2.is_delete = dt5.Rows[j]["IS_DELETE"].ToString();
                            children.children.Add(children2);
                        }
                    }
                    // One root per call, here the APP tree.
                    TreeLayer.Add(parent_app);
                    break;
            }
            // Empty for any type other than "PC" or "APP".
            return TreeLayer;
        }
        #endregion


    }

}
