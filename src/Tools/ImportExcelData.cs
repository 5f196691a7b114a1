/*
 * Checks and imports spreadsheet uploads of master and planning data. Each kind of upload has up
 * to three static steps over the same FileCode. A template check (Two, One, Three and so on)
 * compares sheet counts, column counts and exact header texts, then sets code to "300" or "200". A
 * data check (…Data) queries the database through DapperHelper, cross-checks the sheets, and
 * returns ExcelErro entries with StuCode "301" or "200". A submit step (…Submit) queues insert or
 * update statements and passes them to DapperHelper.DoTransaction in one call. Each step rereads
 * the file through ImportExcel and finds cells by position, so it relies on the layout the
 * template check enforces.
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
    public class ImportExcelData
    {
        #region 导入前数据验证
        /// <summary>
        /// Checks the layout of a workbook whose first table lists user groups and whose second
        /// lists users, before any row is read. It stops at the first mismatch, sets code to "300"
        /// and returns a message that names the sheet and the expected header. When every check
        /// passes it sets "200". The order is fixed: sheet count, then the column counts of the two
        /// tables, then each header from left to right. Only one problem is reported per call, so a
        /// file with three wrong headers needs three rounds to fix.
        /// </summary>
        public static String Two(string FileCode, out string code)
        {
            string message = "";
            // code starts empty and every return path below assigns it first, so callers always
            // get "200" or "300" back.
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            // Index 0 and index 1 of the returned list are treated as the group table and the user
            // table. Only their column names are read in this method, never their rows.
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            // Exactly four tables are required although only the first two are inspected. A
            // workbook with three or five sheets fails here even when both checked sheets are
            // correct.
            if (excelTable.Count != 4)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            // Column counts are checked before any Columns[n] lookup, so the header checks below
            // never index past the end. A group sheet with three columns stops here instead of
            // throwing on Columns[3].
            if (excelTable[0].Columns.Count != 4)
            {
                code = "300";
                message = "用户班组模板不符合规范,请检查列名字段数";
                return message;
            }
            // The user table must have exactly ten columns. An extra trailing column fails this
            // check even when the first ten headers are right.
            if (excelTable[1].Columns.Count != 10)
            {
                code = "300";
                message = "用户清单模板不符合规范,请检查列名字段数";
                return message;
            }


            // Header names are compared with C# string inequality, which is ordinal and exact. A
            // trailing space, a full-width bracket such as （唯一） in place of (唯一), or any other
            // different character makes the check fail.
            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "用户班组模板：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // The group code header carries the (唯一) marker. TwoData later reads this column by
            // position 1 and also by this exact name in its cross-sheet query, so the text here
            // and there must agree.
            if (excelTable[0].Columns[1].ColumnName != "班组编号(唯一)")
            {
                code = "300";
                message = "用户班组模板：表头信息不符合规范,第2列应为{班组编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "班组名称")
            {
                code = "300";
                message = "用户班组模板：表头信息不符合规范,第3列应为{班组名称}";
                return message;
            }
            if (excelTable[0].Columns[3].ColumnName != "班组描述")
            {
                code = "300";
                message = "用户班组模板：表头信息不符合规范,第4列应为{班组描述}";
                return message;
            }

            // From here the user table's ten headers are checked in order. Each message gives the
            // 1-based column number, so index 0 is reported as 第1列.
            if (excelTable[1].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            if (excelTable[1].Columns[1].ColumnName != "用户编号(唯一)")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第2列应为{用户编号(唯一)}";
                return message;
            }
            if (excelTable[1].Columns[2].ColumnName != "用户姓名")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第3列应为{用户姓名}";
                return message;
            }
            // 在职状态 becomes the enable flag in TwoSubmit, which stores Y only for the exact text 在职
            // and N for anything else, blank included.
            if (excelTable[1].Columns[3].ColumnName != "在职状态")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第4列应为{在职状态}";
                return message;
            }
            if (excelTable[1].Columns[4].ColumnName != "密码")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第5列应为{密码}";
                return message;
            }
            if (excelTable[1].Columns[5].ColumnName != "手机号")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第6列应为{手机号}";
                return message;
            }
            if (excelTable[1].Columns[6].ColumnName != "邮箱")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第7列应为{邮箱}";
                return message;
            }
            // 组织编码 is looked up in TOrganization by org_code in TwoData, so this column holds an
            // organization code, not a name.
            if (excelTable[1].Columns[7].ColumnName != "组织编码")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第8列应为{组织编码}";
                return message;
            }
            // 工资类型 is translated by TwoSubmit: 计件制 becomes "2" and 计时制 becomes "1".
            if (excelTable[1].Columns[8].ColumnName != "工资类型")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第9列应为{工资类型}";
                return message;
            }
            // 用户组编码 is read by this exact header name in TwoData when users are matched to the
            // group table, so renaming it here without changing that query would break the match.
            if (excelTable[1].Columns[9].ColumnName != "用户组编码")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第10列应为{用户组编码}";
                return message;
            }

            // Reached only when the sheet count, both column counts and all fourteen headers have
            // passed.
            code = "200";
            message = "模板检验通过";
            return message;
        }
        /// <summary>
        /// 用户角色类型
        /// </summary>
        public static String One(string FileCode, out string code)
        {
            // Checks a role workbook whose first table holds role types (3 columns) and whose
            // second holds roles (5 columns). Like Two, it requires four tables, inspects only the
            // first two, and returns "300" at the first mismatch. It sets "200" only after every
            // header matches. OneData and OneSubmit later read these two tables by position.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            // The sheet count is checked first so that excelTable[0] and excelTable[1] below are
            // always present.
            if (excelTable.Count != 4)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            // The column counts are exact, so a role-type sheet with a fourth column is rejected
            // here before any header is looked at.
            if (excelTable[0].Columns.Count != 3)
            {
                code = "300";
                message = "角色类型模板不符合规范,请检查列名字段数";
                return message;
            }
            if (excelTable[1].Columns.Count != 5)
            {
                code = "300";
                message = "模板角色清单不符合规范,请检查列名字段数";
                return message;
            }


            // The role-type headers are compared exactly and in order. Messages for this table
            // name it as the role-type template.
            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "角色类型模板：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // 角色类型编号(唯一) is read by this exact name in OneData when roles are matched to role
            // types.
            if (excelTable[0].Columns[1].ColumnName != "角色类型编号(唯一)")
            {
                code = "300";
                message = "角色类型模板：表头信息不符合规范,第2列应为{角色类型编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "角色类型名称")
            {
                code = "300";
                message = "角色类型模板：表头信息不符合规范,第3列应为{角色类型名称}";
                return message;
            }


            if (excelTable[1].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "角色清单模板：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // Column 1 of the role table is the role code. OneData rejects it when TRole already
            // holds the same code.
            if (excelTable[1].Columns[1].ColumnName != "角色编号(唯一)")
            {
                code = "300";
                message = "角色清单模板：表头信息不符合规范,第2列应为{角色编号(唯一)}";
                return message;
            }
            if (excelTable[1].Columns[2].ColumnName != "角色姓名")
            {
                code = "300";
                message = "角色清单模板：表头信息不符合规范,第3列应为{角色姓名}";
                return message;
            }
            // 角色类型编码 must hold a value from the first table's 角色类型编号(唯一) column. OneData compares
            // the two by header name, so both header texts must match these literals exactly.
            if (excelTable[1].Columns[3].ColumnName != "角色类型编码")
            {
                code = "300";
                message = "角色清单模板：表头信息不符合规范,第4列应为{角色类型编码}";
                return message;
            }
            if (excelTable[1].Columns[4].ColumnName != "角色描述")
            {
                code = "300";
                message = "角色清单模板：表头信息不符合规范,第5列应为{角色描述}";
                return message;
            }

            // All sheet, column-count and header checks above have passed.
            code = "200";
            message = "模板检验通过";
            return message;
        }


        /// <summary>
        /// 工位清单
        /// </summary>
        public static String Three(string FileCode, out string code)
        {
            // Checks a single-table station template with nine fixed headers. It reads one
            // DataTable through ExcelToTable and uses nested if/else instead of early returns, so
            // every path falls to the single return at the end. Every failure gives the same
            // generic message, so the caller learns only that some column is wrong, not which one.
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

            // The column count is tested first and all the header checks sit in its else branch,
            // so Columns[8] is read only when nine columns exist.
            if (excelTable.Columns.Count != 9)
            {
                code = "300";
                message = "模板不符合规范,请检查列名";
            }
            else
            {
                if (excelTable.Columns[0].ColumnName != "序号")
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名";
                }
                else
                {
                    // 工位编号(唯一) uses ASCII brackets while the next header uses full-width ones.
                    // Both must be typed exactly as written here.
                    if (excelTable.Columns[1].ColumnName != "工位编号(唯一)")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
                        // 工位名称（唯一） with full-width brackets. ThreeData requires this name to be
                        // new in TStation and unrepeated within the file.
                        if (excelTable.Columns[2].ColumnName != "工位名称（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
                            if (excelTable.Columns[3].ColumnName != "工位类型")
                            {
                                code = "300";
                                message = "模板不符合规范,请检查列名";
                            }
                            else
                            {
                                // 所属车间 holds a workshop name that ThreeData and ThreeSubmit look
                                // up by org_name, not by code.
                                if (excelTable.Columns[4].ColumnName != "所属车间")
                                {
                                    code = "300";
                                    message = "模板不符合规范,请检查列名";
                                }
                                else
                                {
                                    if (excelTable.Columns[5].ColumnName != "所属产线")
                                    {
                                        code = "300";
                                        message = "模板不符合规范,请检查列名";
                                    }
                                    else
                                    {
                                        if (excelTable.Columns[6].ColumnName != "使用状态")
                                        {
                                            code = "300";
                                            message = "模板不符合规范,请检查列名";
                                        }
                                        else
                                        {
                                            // 数采标识1 and 数采标识2 are stored unchanged as datamark1
                                            // and datamark2 by ThreeSubmit.
                                            if (excelTable.Columns[7].ColumnName != "数采标识1")
                                            {
                                                code = "300";
                                                message = "模板不符合规范,请检查列名";
                                            }
                                            else
                                            {
                                                if (excelTable.Columns[8].ColumnName != "数采标识2")
                                                {
                                                    code = "300";
                                                    message = "模板不符合规范,请检查列名";
                                                }
                                                else
                                                {
                                                    // The only place where code becomes "200": the
                                                    // innermost branch, reached after all nine headers
                                                    // have matched.
                                                    code = "200";
                                                    message = "模板检验通过";
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            // The single exit. message and code were set by whichever branch ran.
            return message;
        }
        #endregion

        #region SAP导入准备工作
        /// <summary>
        /// Checks a trading-partner workbook. There must be exactly two tables, and the first must
        /// have seven columns with fixed headers. The second table is counted but never inspected.
        /// FourData and FourSubmit read the rows through ExcelToTable rather than from this list.
        /// </summary>
        public static String Four(string FileCode, out string code)
        {
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            // Two tables are required here, not four as in the user and role templates.
            if (excelTable.Count != 2)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            if (excelTable[0].Columns.Count != 7)
            {
                code = "300";
                message = "往来单位模板不符合规范,请检查列名字段数";
                return message;
            }

            // Headers are compared exactly and in order, and the first mismatch returns.
            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "往来单位模板不符合规范：表头信息不符合规范,第1列应为{序号}";
                return message;
            }

            if (excelTable[0].Columns[1].ColumnName != "往来单位编号(唯一)")
            {
                code = "300";
                message = "往来单位模板不符合规范：表头信息不符合规范,第2列应为{往来单位编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "往来单位名称")
            {
                code = "300";
                message = "往来单位模板不符合规范：表头信息不符合规范,第3列应为{往来单位名称}";
                return message;
            }
            // 往来单位属性 is translated by FourSubmit. Only 外购供方, 外协供方 and 客户 produce a code; any other
            // text leaves the partner without one.
            if (excelTable[0].Columns[3].ColumnName != "往来单位属性")
            {
                code = "300";
                message = "往来单位模板不符合规范：表头信息不符合规范,第4列应为{往来单位属性}";
                return message;
            }
            if (excelTable[0].Columns[4].ColumnName != "联系人")
            {
                code = "300";
                message = "往来单位模板不符合规范：表头信息不符合规范,第5列应为{联系人}";
                return message;
            }
            if (excelTable[0].Columns[5].ColumnName != "联系方式")
            {
                code = "300";
                message = "往来单位模板不符合规范：表头信息不符合规范,第6列应为{联系方式}";
                return message;
            }
            if (excelTable[0].Columns[6].ColumnName != "地址")
            {
                code = "300";
                message = "往来单位模板不符合规范：表头信息不符合规范,第7列应为{地址}";
                return message;
            }
            // Every header has matched.
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String SixOne(string FileCode, out string code)
        {
            // Checks a warehouse workbook with four tables. The first (warehouses, 4 columns) and
            // the second (storage locations, 5 columns) are inspected; the rest are only counted.
            // It stops at the first mismatch with "300".
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            if (excelTable.Count != 4)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            if (excelTable[0].Columns.Count != 4)
            {
                code = "300";
                message = "仓库清单模板不符合规范,请检查列名字段数";
                return message;
            }

            // The location table must have exactly five columns.
            if (excelTable[1].Columns.Count != 5)
            {
                code = "300";
                message = "库位清单模板不符合规范,请检查列名字段数";
                return message;
            }

            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "用户班组模板：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // 仓库编号(唯一) is read by this exact name in SixOneData when locations are matched to
            // warehouses.
            if (excelTable[0].Columns[1].ColumnName != "仓库编号(唯一)")
            {
                code = "300";
                message = "仓库清单模板：表头信息不符合规范,第2列应为{仓库编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "仓库名称")
            {
                code = "300";
                message = "仓库清单模板：表头信息不符合规范,第3列应为{仓库名称}";
                return message;
            }
            if (excelTable[0].Columns[3].ColumnName != "仓库描述")
            {
                code = "300";
                message = "仓库清单模板：表头信息不符合规范,第4列应为{仓库描述}";
                return message;
            }


            if (excelTable[1].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "库位清单模板：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // Column 1 of the location table is the location code. SixOneData rejects it when
            // T_Sec_Loca already holds the same code.
            if (excelTable[1].Columns[1].ColumnName != "库位编号(唯一)")
            {
                code = "300";
                message = "库位清单模板：表头信息不符合规范,第2列应为{库位编号(唯一)}";
                return message;
            }
            if (excelTable[1].Columns[2].ColumnName != "库位姓名")
            {
                code = "300";
                message = "库位清单模板：表头信息不符合规范,第3列应为{库位姓名}";
                return message;
            }
            // 所属仓库编码 is also read by exact name in SixOneData, and SixOneSubmit stores it as
            // stock_code.
            if (excelTable[1].Columns[3].ColumnName != "所属仓库编码")
            {
                code = "300";
                message = "库位清单模板：表头信息不符合规范,第4列应为{所属仓库编码}";
                return message;
            }
            if (excelTable[1].Columns[4].ColumnName != "库位描述")
            {
                code = "300";
                message = "库位清单模板：表头信息不符合规范,第5列应为{库位描述}";
                return message;
            }
            // Both inspected tables match the template.
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String Seven(string FileCode, out string code)
        {
            // Checks a single-table container template with five fixed headers. It is nested like
            // Three: one generic failure message and one exit at the end.
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

            // The column count is tested first, and the header checks run only inside its else
            // branch.
            if (excelTable.Columns.Count != 5)
            {
                code = "300";
                message = "模板不符合规范,请检查列名";
            }
            else
            {
                if (excelTable.Columns[0].ColumnName != "序号")
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名";
                }
                else
                {
                    if (excelTable.Columns[1].ColumnName != "容器编码(唯一)")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
                        // 容器名称（唯一） uses full-width brackets. SevenData checks this column for
                        // uniqueness both in TContainer and within the file.
                        if (excelTable.Columns[2].ColumnName != "容器名称（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
                            // 容器自重（KG） also uses full-width brackets. SevenSubmit stores this cell
                            // as weight text without converting it.
                            if (excelTable.Columns[3].ColumnName != "容器自重（KG）")
                            {
                                code = "300";
                                message = "模板不符合规范,请检查列名";
                            }
                            else
                            {
                                if (excelTable.Columns[4].ColumnName != "容器类型")
                                {
                                    code = "300";
                                    message = "模板不符合规范,请检查列名";
                                }
                                else
                                {
                                    // Only the innermost branch reports success.
                                    code = "200";
                                    message = "模板检验通过";
                                }
                            }
                        }
                    }
                }
            }

            // The single exit for every outcome.
            return message;
        }

        public static String Eight(string FileCode, out string code)
        {
            // Checks a single-table material template with eleven fixed headers. It is nested as
            // in Three and Seven, with one generic failure message and one exit.
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

            // Exactly eleven columns, checked before any header.
            if (excelTable.Columns.Count != 11)
            {
                code = "300";
                message = "模板不符合规范,请检查列名";
            }
            else
            {
                if (excelTable.Columns[0].ColumnName != "序号")
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名";
                }
                else
                {
                    // 物料编码(唯一) must be new in TMateriel_Info, which EightData checks.
                    if (excelTable.Columns[1].ColumnName != "物料编码(唯一)")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
                        if (excelTable.Columns[2].ColumnName != "物料名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
                            if (excelTable.Columns[3].ColumnName != "物料规格")
                            {
                                code = "300";
                                message = "模板不符合规范,请检查列名";
                            }
                            else
                            {
                                // 主单位 holds a unit name that EightData and EightSubmit look up in
                                // TUom by name, not by code.
                                if (excelTable.Columns[4].ColumnName != "主单位")
                                {
                                    code = "300";
                                    message = "模板不符合规范,请检查列名";
                                }
                                else
                                {
                                    if (excelTable.Columns[5].ColumnName != "辅单位")
                                    {
                                        code = "300";
                                        message = "模板不符合规范,请检查列名";
                                    }
                                    else
                                    {
                                        // The header text is literally 辅/主, with a slash.
                                        if (excelTable.Columns[6].ColumnName != "辅/主")
                                        {
                                            code = "300";
                                            message = "模板不符合规范,请检查列名";
                                        }
                                        else
                                        {
                                            // 物料类别 holds a material-type name that is looked up in
                                            // TMateriel_Type. EightSubmit takes both its code and
                                            // its dict_code from that row.
                                            if (excelTable.Columns[7].ColumnName != "物料类别")
                                            {
                                                code = "300";
                                                message = "模板不符合规范,请检查列名";
                                            }
                                            else
                                            {
                                                // 仓库名称 holds a warehouse name, not a code. It is
                                                // resolved through T_Sec_Stck by name.
                                                if (excelTable.Columns[8].ColumnName != "仓库名称")
                                                {
                                                    code = "300";
                                                    message = "模板不符合规范,请检查列名";
                                                }
                                                else
                                                {
                                                    // 库存下限 (column 9) becomes minqty and 库存上限 (column
                                                    // 10) becomes maxqty in EightSubmit.
                                                    if (excelTable.Columns[9].ColumnName != "库存下限")
                                                    {
                                                        code = "300";
                                                        message = "模板不符合规范,请检查列名";
                                                    }
                                                    else
                                                    {
                                                        if (excelTable.Columns[10].ColumnName != "库存上限")
                                                        {
                                                            code = "300";
                                                            message = "模板不符合规范,请检查列名";
                                                        }
                                                        else
                                                        {
                                                            // All eleven headers have matched.
                                                            code = "200";
                                                            message = "模板检验通过";
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            return message;
        }
        #endregion

        #region 基础数据之设备管理
        public static String Nine(string FileCode, out string code)
        {
            // Checks a device workbook read through ExcelToThreeTableList. Six tables are
            // required; the first three are inspected, for device types (4 columns), device groups
            // (5) and devices (9). The checks are deeply nested if/else without early returns, so
            // the first failing check sets the message and control falls through to the single
            // return.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            // This reader differs from ExcelToTableList. NineData and NineSubmit use the same one,
            // so the table indexes agree across the three steps.
            excelTable = ImportExcel.ExcelToThreeTableList(FileCode);

            // Six tables exactly. Tables 3 to 5 are never opened by this method.
            if (excelTable.Count != 6)
            {
                code = "300";
                message = "导入模板不符合规范,请检查Sheet数";
            }
            else
            {
                // The column counts of all three sheets are checked before any header, so the
                // header checks never index past a table's end.
                if (excelTable[0].Columns.Count != 4)
                {
                    code = "300";
                    message = "设备清单模板(设备类型)不符合规范,请检查列名字段数";
                }
                else
                {
                    if (excelTable[1].Columns.Count != 5)
                    {
                        code = "300";
                        message = "设备清单模板(设备组)不符合规范,请检查列名字段数";
                    }
                    else
                    {
                        if (excelTable[2].Columns.Count != 9)
                        {
                            code = "300";
                            message = "设备清单模板(设备清单)不符合规范,请检查列名字段数";
                        }
                        else
                        {
                            #region TEqpType 第一部分 设备类型
                            // Type table headers, checked in order.
                            if (excelTable[0].Columns[0].ColumnName != "序号")
                            {
                                code = "300";
                                message = "设备清单模板(设备类型)：表头信息不符合规范,第1列应为{序号}";
                            }
                            else
                            {
                                if (excelTable[0].Columns[1].ColumnName != "设备类型编号(唯一)")
                                {
                                    code = "300";
                                    message = "设备清单模板(设备类型)：表头信息不符合规范,第2列应为{设备类型编号(唯一)}";
                                }
                                else
                                {
                                    if (excelTable[0].Columns[2].ColumnName != "设备类型名称")
                                    {
                                        code = "300";
                                        message = "设备清单模板(设备类型)：表头信息不符合规范,第3列应为{设备类型名称}";
                                    }
                                    else
                                    {
                                        if (excelTable[0].Columns[3].ColumnName != "设备类型描述")
                                        {
                                            code = "300";
                                            message = "设备清单模板(设备类型)：表头信息不符合规范,第4列应为{设备类型描述}";
                                        }
                                        else
                                        {
                                            #region TEqpGroup 第二部分 设备组
                                            // Group table headers. Its fourth column repeats the
                                            // type table's 设备类型编号(唯一) header.
                                            if (excelTable[1].Columns[0].ColumnName != "序号")
                                            {
                                                code = "300";
                                                message = "设备清单模板(设备组)：表头信息不符合规范,第1列应为{序号}";
                                            }
                                            else
                                            {
                                                if (excelTable[1].Columns[1].ColumnName != "设备组编号(唯一)")
                                                {
                                                    code = "300";
                                                    message = "设备清单模板(设备组)：表头信息不符合规范,第2列应为{设备组编号(唯一)}";
                                                }
                                                else
                                                {
                                                    if (excelTable[1].Columns[2].ColumnName != "设备组名称")
                                                    {
                                                        code = "300";
                                                        message = "设备清单模板(设备组)：表头信息不符合规范,第3列应为{设备组名称}";
                                                    }
                                                    else
                                                    {
                                                        // Same header text as the type table's key column.
                                                        // NineData reads both columns by this one name when
                                                        // it checks that every group's type exists in the
                                                        // type table.
                                                        if (excelTable[1].Columns[3].ColumnName != "设备类型编号(唯一)")
                                                        {
                                                            code = "300";
                                                            message = "设备清单模板(设备组)：表头信息不符合规范,第4列应为{设备类型编号(唯一)}";
                                                        }
                                                        else
                                                        {
                                                            if (excelTable[1].Columns[4].ColumnName != "设备组描述")
                                                            {
                                                                code = "300";
                                                                message = "设备清单模板(设备组)：表头信息不符合规范,第5列应为{设备组描述}";
                                                            }
                                                            else
                                                            {
                                                                #region TEqpInfo 第三部分 设备清单
                                                                // Device table headers, checked in order.
                                                                if (excelTable[2].Columns[0].ColumnName != "序号")
                                                                {
                                                                    code = "300";
                                                                    message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{序号}";
                                                                }
                                                                else
                                                                {
                                                                    if (excelTable[2].Columns[1].ColumnName != "设备编号(唯一)")
                                                                    {
                                                                        code = "300";
                                                                        message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{设备编号(唯一)}";
                                                                    }
                                                                    else
                                                                    {
                                                                        if (excelTable[2].Columns[2].ColumnName != "设备名称")
                                                                        {
                                                                            code = "300";
                                                                            message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{设备名称}";
                                                                        }
                                                                        else
                                                                        {
                                                                            // On a device row, 设备类型编号(唯一) and 设备组编号(唯一) must
                                                                            // together match one row of the group table, which
                                                                            // NineData checks.
                                                                            if (excelTable[2].Columns[3].ColumnName != "设备类型编号(唯一)")
                                                                            {
                                                                                code = "300";
                                                                                message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{设备类型编号(唯一)}";
                                                                            }
                                                                            else
                                                                            {
                                                                                if (excelTable[2].Columns[4].ColumnName != "设备组编号(唯一)")
                                                                                {
                                                                                    code = "300";
                                                                                    message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{设备组编号(唯一)}";
                                                                                }
                                                                                else
                                                                                {
                                                                                    // 投入日期 is stored as input_date text by NineSubmit.
                                                                                    if (excelTable[2].Columns[5].ColumnName != "投入日期")
                                                                                    {
                                                                                        code = "300";
                                                                                        message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{投入日期}";
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // 生产车间 holds a workshop name. It must exist in
                                                                                        // TOrganization with description 'W'.
                                                                                        if (excelTable[2].Columns[6].ColumnName != "生产车间")
                                                                                        {
                                                                                            code = "300";
                                                                                            message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{生产车间}";
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (excelTable[2].Columns[7].ColumnName != "使用状态")
                                                                                            {
                                                                                                code = "300";
                                                                                                message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{使用状态}";
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // 稼动率（%） uses full-width brackets. NineSubmit stores
                                                                                                // this cell as operation_ration.
                                                                                                if (excelTable[2].Columns[8].ColumnName != "稼动率（%）")
                                                                                                {
                                                                                                    code = "300";
                                                                                                    message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{稼动率（%）}";
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // Reached only when all three inspected tables match
                                                                                                    // the template.
                                                                                                    code = "200";
                                                                                                    message = "模板检验通过";
                                                                                                }
                                                                                            }
                                                                                        }

                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                #endregion

                                                            }

                                                        }

                                                    }
                                                }
                                            }
                                            #endregion


                                        }
                                    }
                                }

                            }
                            #endregion

                        }

                    }
                }
            }
            // The single exit for every outcome.
            return message;
        }

        public static String Ten(string FileCode, out string code)
        {
            // Checks a two-table device check-item workbook. Only the first table is inspected,
            // and it must have six columns with fixed headers.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            // Exactly two tables.
            if (excelTable.Count != 2)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            if (excelTable[0].Columns.Count != 6)
            {
                code = "300";
                message = "设备点检项目模板不符合规范,请检查列名字段数";
                return message;
            }

            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // 点检项目编号(唯一) must be absent from TEqpchk_Item, which TenData checks.
            if (excelTable[0].Columns[1].ColumnName != "点检项目编号(唯一)")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第2列应为{点检项目编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "点检项目名称")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第3列应为{点检项目名称}";
                return message;
            }
            // 点检周期 holds one of 年, 季, 月, 周 or 日. TenSubmit turns these into one-letter codes, and
            // any other text gives an empty cycle.
            if (excelTable[0].Columns[3].ColumnName != "点检周期")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第4列应为{点检周期}";
                return message;
            }
            // 是否扫码 takes 是 or 否 in TenSubmit; any other text leaves isscan empty.
            if (excelTable[0].Columns[4].ColumnName != "是否扫码")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第4列应为{是否扫码}";
                return message;
            }
            if (excelTable[0].Columns[5].ColumnName != "点检项目要求")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第4列应为{点检项目要求}";
                return message;
            }
            // All six headers have matched.
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String TwentyTwo(string FileCode, out string code)
        {
            // Runs the same checks as Ten on the first table only. TwentyTwoData and
            // TwentyTwoSubmit also read a second table of check standards. Its columns are neither
            // counted nor named here; those methods read columns 1 to 3 by position.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            // Two tables are required, so the second (standards) table exists for the later steps.
            if (excelTable.Count != 2)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            // The first table must have six columns. That table's rows are items that already
            // exist in TEqpchk_Item.
            if (excelTable[0].Columns.Count != 6)
            {
                code = "300";
                message = "设备点检项目模板不符合规范,请检查列名字段数";
                return message;
            }

            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            if (excelTable[0].Columns[1].ColumnName != "点检项目编号(唯一)")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第2列应为{点检项目编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "点检项目名称")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第3列应为{点检项目名称}";
                return message;
            }
            if (excelTable[0].Columns[3].ColumnName != "点检周期")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第4列应为{点检周期}";
                return message;
            }
            if (excelTable[0].Columns[4].ColumnName != "是否扫码")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第4列应为{是否扫码}";
                return message;
            }
            if (excelTable[0].Columns[5].ColumnName != "点检项目要求")
            {
                code = "300";
                message = "设备点检项目模板不符合规范：表头信息不符合规范,第4列应为{点检项目要求}";
                return message;
            }
            // The first table matches the template.
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String Eleven(string FileCode, out string code)
        {
            // Checks a two-table maintenance-item workbook. The first table must have five columns
            // with fixed headers; the second is only counted.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            if (excelTable.Count != 2)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            if (excelTable[0].Columns.Count != 5)
            {
                code = "300";
                message = "设备保养项目模板不符合规范,请检查列名字段数";
                return message;
            }

            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // 保养项目编号(唯一) must be absent from TEqpmai_Item, which ElevenData checks.
            if (excelTable[0].Columns[1].ColumnName != "保养项目编号(唯一)")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第2列应为{保养项目编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "保养项目名称")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第3列应为{保养项目名称}";
                return message;
            }
            // 是否扫码 is column 3 here, one place earlier than in the check-item template, because
            // this template has no cycle column.
            if (excelTable[0].Columns[3].ColumnName != "是否扫码")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第4列应为{是否扫码}";
                return message;
            }
            if (excelTable[0].Columns[4].ColumnName != "保养项目要求")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第4列应为{保养项目要求}";
                return message;
            }
            // All five headers have matched.
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String TwentyThree(string FileCode, out string code)
        {
            // Same checks as Eleven. TwentyThreeData and TwentyThreeSubmit additionally read a
            // second table of maintenance standards whose columns 1 to 4 are used by position and
            // not checked here.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            // Two tables, so the standards table is present for the later steps.
            if (excelTable.Count != 2)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            // The items in the first table must already exist in TEqpmai_Item, which
            // TwentyThreeData checks.
            if (excelTable[0].Columns.Count != 5)
            {
                code = "300";
                message = "设备保养项目模板不符合规范,请检查列名字段数";
                return message;
            }

            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            if (excelTable[0].Columns[1].ColumnName != "保养项目编号(唯一)")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第2列应为{保养项目编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "保养项目名称")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第3列应为{保养项目名称}";
                return message;
            }
            if (excelTable[0].Columns[3].ColumnName != "是否扫码")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第4列应为{是否扫码}";
                return message;
            }
            if (excelTable[0].Columns[4].ColumnName != "保养项目要求")
            {
                code = "300";
                message = "设备保养项目模板不符合规范：表头信息不符合规范,第4列应为{保养项目要求}";
                return message;
            }
            // The first table matches the template.
            code = "200";
            message = "模板检验通过";
            return message;
        }


        //模具管理
        public static String Twelve(string FileCode, out string code)
        {
            // Checks a single-table tooling template with seven fixed headers. It is nested like
            // Three, with one generic failure message and one exit.
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

            // Column count first; the headers are checked only inside the else branch.
            if (excelTable.Columns.Count != 7)
            {
                code = "300";
                message = "模板不符合规范,请检查列名";
            }
            else
            {
                if (excelTable.Columns[0].ColumnName != "序号")
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名";
                }
                else
                {
                    if (excelTable.Columns[1].ColumnName != "工装编号(唯一)")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
                        // 工装名称（唯一） uses full-width brackets. TwelveData requires the name to be
                        // new in TTool and unrepeated within the file.
                        if (excelTable.Columns[2].ColumnName != "工装名称（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
                            if (excelTable.Columns[3].ColumnName != "工装类型")
                            {
                                code = "300";
                                message = "模板不符合规范,请检查列名";
                            }
                            else
                            {
                                // 型腔数量 and 理论寿命（次） become cavity_qty and life_qty in TwelveSubmit,
                                // stored as the cell text.
                                if (excelTable.Columns[4].ColumnName != "型腔数量")
                                {
                                    code = "300";
                                    message = "模板不符合规范,请检查列名";
                                }
                                else
                                {
                                    if (excelTable.Columns[5].ColumnName != "理论寿命（次）")
                                    {
                                        code = "300";
                                        message = "模板不符合规范,请检查列名";
                                    }
                                    else
                                    {
                                        if (excelTable.Columns[6].ColumnName != "使用状态")
                                        {
                                            code = "300";
                                            message = "模板不符合规范,请检查列名";
                                        }
                                        else
                                        {
                                            // All seven headers have matched.
                                            code = "200";
                                            message = "模板检验通过";
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return message;
        }

        //点检计划
        public static String Thirteen(string FileCode, out string code)
        {
            // Checks a two-table tooling check-standard workbook with standards (3 columns) and
            // standard parts (8 columns). Sheet and column counts are tested in nested branches,
            // then the headers with early returns. Every failure uses one of two generic messages.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);

            // Exactly two tables. The message speaks of a missing sheet even when there are too
            // many.
            if (excelTable.Count != 2)
            {
                code = "300";
                message = "模板不符合规范,缺失的Sheet";
            }
            else
            {
                if (excelTable[0].Columns.Count != 3)
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名字段数";
                }
                else
                {
                    // The part table must have eight columns.
                    if (excelTable[1].Columns.Count != 8)
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名字段数";
                    }
                    else
                    {

                        #region 第一部分检验
                        if (excelTable[0].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 点检标准(唯一) here and 点检标准 in the second table are read by name in
                        // ThirteenData, to check that each part's standard is defined in the first
                        // table.
                        if (excelTable[0].Columns[1].ColumnName != "点检标准(唯一)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[2].ColumnName != "标准名称（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        #region 第二部分检验
                        if (excelTable[1].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[1].ColumnName != "点检标准")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[2].ColumnName != "标准名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // SEQ(部位顺序) is converted with Convert.ToInt32 in ThirteenSubmit. Beyond
                        // the header, the cells must hold whole numbers, or the whole submit ends
                        // in its catch block.
                        if (excelTable[1].Columns[3].ColumnName != "SEQ(部位顺序)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 部位条码（唯一） must be unique both in TToolchk_Deta and within this file.
                        if (excelTable[1].Columns[4].ColumnName != "部位条码（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[5].ColumnName != "部位名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[6].ColumnName != "点检要求")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[7].ColumnName != "点检周期")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        // Both tables match the template.
                        code = "200";
                        message = "模板检验通过";
                    }
                }
            }
            return message;
        }

        //保养计划
        public static String Fourteen(string FileCode, out string code)
        {
            // Same structure as Thirteen for tooling maintenance standards: standards (3 columns)
            // and standard parts (8 columns), with 保养 headers in place of 点检 ones.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);

            if (excelTable.Count != 2)
            {
                code = "300";
                message = "模板不符合规范,缺失的Sheet";
            }
            else
            {
                if (excelTable[0].Columns.Count != 3)
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名字段数";
                }
                else
                {
                    if (excelTable[1].Columns.Count != 8)
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名字段数";
                    }
                    else
                    {
                        #region 第一部分检验
                        if (excelTable[0].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 保养标准(唯一) and the second table's 保养标准 are matched by name in
                        // FourteenData.
                        if (excelTable[0].Columns[1].ColumnName != "保养标准(唯一)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[2].ColumnName != "标准名称（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        #region 第二部分检验
                        if (excelTable[1].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[1].ColumnName != "保养标准")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[2].ColumnName != "标准名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // SEQ(部位顺序) is converted to int in FourteenSubmit, so non-numeric cells
                        // make the submit fail.
                        if (excelTable[1].Columns[3].ColumnName != "SEQ(部位顺序)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 部位条码（唯一） must be new in TToolmai_Deta and unique within the file.
                        if (excelTable[1].Columns[4].ColumnName != "部位条码（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[5].ColumnName != "部位名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[6].ColumnName != "保养要求")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 保养等级 is stored as mai_grade by FourteenSubmit.
                        if (excelTable[1].Columns[7].ColumnName != "保养等级")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        // Both tables match the template.
                        code = "200";
                        message = "模板检验通过";
                    }
                }
            }
            return message;
        }

        //工序定义导入检验
        #region 生产组织 第一部分

        public static String Fifteen(string FileCode, out string code)
        {
            // Checks a single-table process-step template with four fixed headers. It is nested,
            // with one generic failure message.
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

            if (excelTable.Columns.Count != 4)
            {
                code = "300";
                message = "模板不符合规范,请检查列名";
            }
            else
            {
                if (excelTable.Columns[0].ColumnName != "序号")
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名";
                }
                else
                {
                    if (excelTable.Columns[1].ColumnName != "工序编码(唯一)")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
                        // 工序名称（唯一） uses full-width brackets. FifteenData requires the name to be
                        // new in TStep and unrepeated in the file.
                        if (excelTable.Columns[2].ColumnName != "工序名称（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
                            // 启用状态 becomes Y in FifteenSubmit only for the exact text 启用; any
                            // other value gives N.
                            if (excelTable.Columns[3].ColumnName != "启用状态")
                            {
                                code = "300";
                                message = "模板不符合规范,请检查列名";
                            }
                            else
                            {
                                // All four headers have matched.
                                code = "200";
                                message = "模板检验通过";
                            }
                        }
                    }
                }
            }
            return message;
        }

        public static String Sixteen(string FileCode, out string code)
        {
            // Checks a two-table routing workbook with routes (6 columns) and route steps (9
            // columns). Counts are tested in nested branches, then headers with early returns.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);

            if (excelTable.Count != 2)
            {
                code = "300";
                message = "模板不符合规范,缺失的Sheet";
            }
            else
            {
                if (excelTable[0].Columns.Count != 6)
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名字段数";
                }
                else
                {
                    if (excelTable[1].Columns.Count != 9)
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名字段数";
                    }
                    else
                    {
                        #region 第一部分检验
                        if (excelTable[0].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 工艺路线(唯一) and the step table's 工艺路线 are matched by name in SixteenData.
                        // SixteenSubmit matches step rows to routes by position 1 instead.
                        if (excelTable[0].Columns[1].ColumnName != "工艺路线(唯一)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 物料编码 links the route to a material. SixteenSubmit skips the link when
                        // this cell is empty.
                        if (excelTable[0].Columns[2].ColumnName != "物料编码")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[3].ColumnName != "物料名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[4].ColumnName != "生产周期（天）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[5].ColumnName != "结束装箱")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        #region 第二部分检验
                        if (excelTable[1].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 工艺路线 in the step table holds the parent route code text.
                        if (excelTable[1].Columns[1].ColumnName != "工艺路线")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // SEQ(排列顺序) is converted to int in SixteenSubmit, where it also decides
                        // the first-step and last-step flags.
                        if (excelTable[1].Columns[2].ColumnName != "SEQ(排列顺序)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 工序编码 must exist in TStep and not be marked deleted, which SixteenData
                        // checks.
                        if (excelTable[1].Columns[3].ColumnName != "工序编码")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[4].ColumnName != "工序名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[5].ColumnName != "工序检验")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[6].ColumnName != "初始节拍（秒）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[7].ColumnName != "初始型腔数")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[8].ColumnName != "初始工价（元）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        // Both tables match the template.
                        code = "200";
                        message = "模板检验通过";
                    }
                }
            }
            return message;
        }
        #endregion

        #region 生产组织 第二部分

        public static String TwentyFour(string FileCode, out string code)
        {
            // Checks a piece-rate and cycle-time workbook with two tables, the first having nine
            // fixed headers. Columns 1 to 4 carry names (product, route, step, device) that
            // TwentyFourData and TwentyFourSubmit resolve to codes by name. Columns 5 to 8 carry
            // the values.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            if (excelTable.Count != 2)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            // Nine columns exactly in the first table; the second is only counted.
            if (excelTable[0].Columns.Count != 9)
            {
                code = "300";
                message = "节拍工价模板不符合规范,请检查列名字段数";
                return message;
            }

            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "节拍工价模板不符合规范：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // Names, not codes, are expected from here to column 4.
            if (excelTable[0].Columns[1].ColumnName != "产品名称")
            {
                code = "300";
                message = "产品名称模板不符合规范：表头信息不符合规范,第2列应为{产品名称}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "工艺路线名称")
            {
                code = "300";
                message = "节拍工价模板不符合规范：表头信息不符合规范,第3列应为{工艺路线名称}";
                return message;
            }
            if (excelTable[0].Columns[3].ColumnName != "工序名称")
            {
                code = "300";
                message = "节拍工价模板不符合规范：表头信息不符合规范,第4列应为{工序名称}";
                return message;
            }
            if (excelTable[0].Columns[4].ColumnName != "设备名称")
            {
                code = "300";
                message = "节拍工价模板不符合规范：表头信息不符合规范,第4列应为{设备名称}";
                return message;
            }
            // 计件单价, 设备节拍, 生产节拍 and 型腔数 become unprice, eqp_value, stand_value and cavity_qty in
            // TwentyFourSubmit.
            if (excelTable[0].Columns[5].ColumnName != "计件单价")
            {
                code = "300";
                message = "节拍工价模板不符合规范：表头信息不符合规范,第4列应为{计件单价}";
                return message;
            }
            if (excelTable[0].Columns[6].ColumnName != "设备节拍")
            {
                code = "300";
                message = "节拍工价模板不符合规范：表头信息不符合规范,第4列应为{设备节拍}";
                return message;
            }
            if (excelTable[0].Columns[7].ColumnName != "生产节拍")
            {
                code = "300";
                message = "节拍工价模板不符合规范：表头信息不符合规范,第4列应为{生产节拍}";
                return message;
            }
            if (excelTable[0].Columns[8].ColumnName != "型腔数")
            {
                code = "300";
                message = "节拍工价模板不符合规范：表头信息不符合规范,第4列应为{型腔数}";
                return message;
            }
            // All nine headers have matched.
            code = "200";
            message = "模板检验通过";
            return message;
        }
        #endregion

        #region 生产组织 第三部分
        public static String Seventeen(string FileCode, out string code)
        {
            // Checks a two-table inspection-standard workbook with standards (8 columns) and their
            // items (9 columns). The structure is as in Thirteen: nested counts, then headers with
            // early returns.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);

            if (excelTable.Count != 2)
            {
                code = "300";
                message = "模板不符合规范,缺失的Sheet";
            }
            else
            {
                if (excelTable[0].Columns.Count != 8)
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名字段数";
                }
                else
                {
                    if (excelTable[1].Columns.Count != 9)
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名字段数";
                    }
                    else
                    {
                        #region 第一部分检验
                        if (excelTable[0].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 物料编码, 检验类型 and 工序编码 (columns 1, 3 and 5) together form the standard code
                        // built by SeventeenData and SeventeenSubmit.
                        if (excelTable[0].Columns[1].ColumnName != "物料编码")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[2].ColumnName != "物料名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[3].ColumnName != "检验类型")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 工艺路线 and 工序编码 are codes that must be linked in TFlw_Rtdt.
                        if (excelTable[0].Columns[4].ColumnName != "工艺路线")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[5].ColumnName != "工序编码")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[6].ColumnName != "工序名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[7].ColumnName != "流程管控")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        #region 第二部分检验
                        if (excelTable[1].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 主表序列号 links an item row to the standard row with the same 序号. The link
                        // is made by text in SeventeenData and SeventeenSubmit.
                        if (excelTable[1].Columns[1].ColumnName != "主表序列号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 排列顺序 is converted to int in SeventeenSubmit.
                        if (excelTable[1].Columns[2].ColumnName != "排列顺序")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 检验项目 holds a code that must exist in TStepCheckItem.
                        if (excelTable[1].Columns[3].ColumnName != "检验项目")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[4].ColumnName != "重要度")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[5].ColumnName != "检验工具")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[6].ColumnName != "标准要求")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[7].ColumnName != "下限值")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[8].ColumnName != "上限值")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        // Both tables match the template.
                        code = "200";
                        message = "模板检验通过";
                    }
                }
            }

            return message;
        }
        #endregion


        #region 缺陷定义导入检验
        public static String Eighteen(string FileCode, out string code)
        {
            // Checks a two-table defect workbook. Only the first table is inspected and must have
            // four columns. EighteenData and EighteenSubmit read it through ExcelToTable.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            if (excelTable.Count != 2)
            {
                code = "300";
                message = "导入模板不符合规范,请检查sheet数";
                return message;
            }

            if (excelTable[0].Columns.Count != 4)
            {
                code = "300";
                message = "缺陷定义模板不符合规范,请检查列名字段数";
                return message;
            }

            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "缺陷定义模板不符合规范：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
            // 缺陷编号(唯一) must be new in TDefect.
            if (excelTable[0].Columns[1].ColumnName != "缺陷编号(唯一)")
            {
                code = "300";
                message = "缺陷定义模板不符合规范：表头信息不符合规范,第2列应为{缺陷编号(唯一)}";
                return message;
            }
            if (excelTable[0].Columns[2].ColumnName != "缺陷名称")
            {
                code = "300";
                message = "缺陷定义模板不符合规范：表头信息不符合规范,第3列应为{缺陷名称}";
                return message;
            }
            if (excelTable[0].Columns[3].ColumnName != "缺陷描述")
            {
                code = "300";
                message = "缺陷描述模板不符合规范：表头信息不符合规范,第4列应为{缺陷描述}";
                return message;
            }
            // All four headers have matched.
            code = "200";
            message = "模板检验通过";
            return message;
        }
        #endregion

        #region 需求管理
        public static String Nineteen(string FileCode, out string code)
        {
            // Checks a single-table order template with seven fixed headers. It is nested, with
            // one generic failure message.
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

            if (excelTable.Columns.Count != 7)
            {
                code = "300";
                message = "模板不符合规范,请检查列名";
            }
            else
            {
                if (excelTable.Columns[0].ColumnName != "序号")
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名";
                }
                else
                {
                    // 产品编码 must exist in TMateriel_Info and not be marked deleted.
                    if (excelTable.Columns[1].ColumnName != "产品编码")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
                        if (excelTable.Columns[2].ColumnName != "产品名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
                            if (excelTable.Columns[3].ColumnName != "产品规格")
                            {
                                code = "300";
                                message = "模板不符合规范,请检查列名";
                            }
                            else
                            {
                                // 订单数量 and 要求交付时间 are stored as text in qty and planenddate by
                                // NineteenSubmit.
                                if (excelTable.Columns[4].ColumnName != "订单数量")
                                {
                                    code = "300";
                                    message = "模板不符合规范,请检查列名";
                                }
                                else
                                {
                                    if (excelTable.Columns[5].ColumnName != "要求交付时间")
                                    {
                                        code = "300";
                                        message = "模板不符合规范,请检查列名";
                                    }
                                    else
                                    {
                                        // ERP订单号 is required and unique according to NineteenData;
                                        // it becomes wo in TKimp_Ewo.
                                        if (excelTable.Columns[6].ColumnName != "ERP订单号")
                                        {
                                            code = "300";
                                            message = "模板不符合规范,请检查列名";
                                        }
                                        else
                                        {
                                            // All seven headers have matched.
                                            code = "200";
                                            message = "模板检验通过";
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            return message;
        }
        #endregion

        #region 库存
        public static String Twenty(string FileCode, out string code)
        {
            // Checks a single-table stock template with ten fixed headers. It is nested, with one
            // generic failure message.
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

            if (excelTable.Columns.Count != 10)
            {
                code = "300";
                message = "模板不符合规范,请检查列名";
            }
            else
            {
                if (excelTable.Columns[0].ColumnName != "序号")
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名";
                }
                else
                {
                    // 库位编码 is a location code checked against T_Sec_Loca.
                    if (excelTable.Columns[1].ColumnName != "库位编码")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
                        if (excelTable.Columns[2].ColumnName != "物料编码")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
                            if (excelTable.Columns[3].ColumnName != "物料名称")
                            {
                                code = "300";
                                message = "模板不符合规范,请检查列名";
                            }
                            else
                            {
                                if (excelTable.Columns[4].ColumnName != "流程卡号")
                                {
                                    code = "300";
                                    message = "模板不符合规范,请检查列名";
                                }
                                else
                                {
                                    // 容器编码 is checked in TwentyData against TContainer and against
                                    // the current stock of that container.
                                    if (excelTable.Columns[5].ColumnName != "容器编码")
                                    {
                                        code = "300";
                                        message = "模板不符合规范,请检查列名";
                                    }
                                    else
                                    {
                                        if (excelTable.Columns[6].ColumnName != "入厂条码")
                                        {
                                            code = "300";
                                            message = "模板不符合规范,请检查列名";
                                        }
                                        else
                                        {
                                            if (excelTable.Columns[7].ColumnName != "炉号批次")
                                            {
                                                code = "300";
                                                message = "模板不符合规范,请检查列名";
                                            }
                                            else
                                            {
                                                if (excelTable.Columns[8].ColumnName != "供方名称")
                                                {
                                                    code = "300";
                                                    message = "模板不符合规范,请检查列名";
                                                }
                                                else
                                                {
                                                    // 当前库存 becomes qty in TwentySubmit.
                                                    if (excelTable.Columns[9].ColumnName != "当前库存")
                                                    {
                                                        code = "300";
                                                        message = "模板不符合规范,请检查列名";
                                                    }
                                                    else
                                                    {
                                                        // All ten headers have matched.
                                                        code = "200";
                                                        message = "模板检验通过";
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return message;
        }
        #endregion

        #region BOM导入检验
        public static String TwentyOne(string FileCode, out string code)
        {
            // Checks a two-table BOM workbook with parents (6 columns) and components (8 columns).
            // Counts are tested in nested branches, headers with early returns.
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToTableList(FileCode);

            if (excelTable.Count != 2)
            {
                code = "300";
                message = "模板不符合规范,缺失的Sheet";
            }
            else
            {
                if (excelTable[0].Columns.Count != 6)
                {
                    code = "300";
                    message = "模板不符合规范,请检查列名字段数";
                }
                else
                {
                    if (excelTable[1].Columns.Count != 8)
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名字段数";
                    }
                    else
                    {
                        #region 第一部分检验
                        if (excelTable[0].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 母件编码 must exist in TMateriel_Info.
                        if (excelTable[0].Columns[1].ColumnName != "母件编码")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[2].ColumnName != "母件名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 基础数量 is stored as quantity text in TBom_Main.
                        if (excelTable[0].Columns[3].ColumnName != "基础数量")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[0].Columns[4].ColumnName != "启用状态")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 版本号 together with 母件编码 must not already exist in TBom_Main and must not
                        // repeat in the file.
                        if (excelTable[0].Columns[5].ColumnName != "版本号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        #region 第二部分检验
                        if (excelTable[1].Columns[0].ColumnName != "序号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 主表序列号 links a component to the parent row with the same 序号.
                        if (excelTable[1].Columns[1].ColumnName != "主表序列号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[2].ColumnName != "子件编码")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[3].ColumnName != "子件名称")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[4].ColumnName != "发料仓库")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        // 基本用量 and 损耗率(%) are converted to decimal in TwentyOneSubmit. The first
                        // must be a number; the second may be empty, which counts as 0.
                        if (excelTable[1].Columns[5].ColumnName != "基本用量")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[6].ColumnName != "损耗率(%)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[7].ColumnName != "属性")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

                        // Both tables match the template.
                        code = "200";
                        message = "模板检验通过";
                    }
                }
            }
            return message;
        }


        #endregion
        #endregion


        #region 组织导入数据规范性验证
        /// <summary>
        /// Checks the rows of a user-group and user workbook against the database and against each
        /// other, collecting every problem instead of stopping at the first. It starts from the
        /// entries ExcelToTableListErro returns for the same file. It then adds group codes already
        /// in TGroup, user codes already in TUser, organization codes missing from TOrganization,
        /// and one summary entry when a user's group code is absent from the group table. StuCode
        /// is "301" when the list is non-empty; otherwise it is "200" and count holds both tables'
        /// row totals.
        /// </summary>
        public static List<ExcelErro> TwoData(string FileCode, out string StuCode, out string message, out int count)
        {
            // Every out value gets a default first. count stays 0 unless every check passes.
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            // One DynamicParameters object is reused for every query. Adding a name that is
            // already present replaces its value, so each query binds the current row's value,
            // while names added for earlier queries remain in the object.
            DynamicParameters parameters1 = new DynamicParameters();
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            // Entries from the Erro helper come first in the returned list, and the numbering at
            // the end covers them too.
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            // The workbook is read a second time, as tables. Sheets 0 and 1 are indexed directly,
            // so the file needs at least two tables; the template check Two requires four.
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证班组编号
            // Column 1 of the group table is the group code.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                // ToString on a DBNull cell gives an empty string, so a blank cell fails the
                // second test and is neither looked up nor reported.
                if (excelTable[0].Rows[i][1].ToString().Trim() != null && excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TGroup where group_code=@group_code";
                    parameters1.Add("@group_code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    // Any existing TGroup row with this code is reported. RoeNumber "/" marks an
                    // error about database state rather than a sheet row.
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{班组编码(唯一)}";
                        exw.ErrorCont = "班组表:{班组编码(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }
            #endregion

            #region 验证用户编码
            // User rows: the user-code check and the organization check below run for each row
            // independently, so one row can add two entries.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                // Blank user codes are skipped, not reported.
                if (excelTable[1].Rows[k][1].ToString().Trim() != null && excelTable[1].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TUser where usercode=@usercode";
                    parameters1.Add("@usercode", excelTable[1].Rows[k][1].ToString().Trim());
                    // parameters1 still holds @group_code from the group loop; this query binds
                    // only @usercode.
                    dt = DapperHelper.selectdata(Sql, parameters1);

                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{用户编码(唯一)}";
                        exd.ErrorCont = "用户表:{用户编码(唯一)}字段" + excelTable[1].Rows[k][2].ToString().Trim() + "已存在";
                        Excel.Add(exd);
                    }
                }

                // Column 7 holds the organization code. Unlike the checks above, this one reports
                // an error when no row matches.
                if (excelTable[1].Rows[k][7].ToString().Trim() != null && excelTable[1].Rows[k][7].ToString().Trim() != "")
                {
                    //组织编码  
                    Sql = "select *  from TOrganization where org_code=@org_code";
                    parameters1.Add("@org_code", excelTable[1].Rows[k][7].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    // A null table is treated the same as an empty one: not found.
                    if (!(dt != null && dt.Rows.Count > 0))
                    {
                        ExcelErro exf = new ExcelErro();
                        exf.RoeNumber = "/";
                        exf.ErrorField = "{组织编码}";
                        exf.ErrorCont = "用户表:{组织编码}字段" + excelTable[1].Rows[k][2].ToString().Trim() + "不存在";
                        Excel.Add(exf);
                    }
                }

            }
            #endregion

            #region 验证班组
            // Selects user rows whose 用户组编码 value is absent from the group table's 班组编号(唯一)
            // column. Field<string> finds both columns by header name. The inner sequence is
            // rebuilt for every user row, so the work grows with users × groups.
            var EqpGroupdif = excelTable[1].AsEnumerable()
              .Where(r =>
                  !excelTable[0]
                      .AsEnumerable()
                      .Select(rr => rr.Field<string>("班组编号(唯一)"))
                      .Contains(r.Field<string>("用户组编码"))
              );
            List<DataRow> EqpGrouplist = EqpGroupdif.ToList();

            // Only one summary entry is added, however many user rows miss, and it names no row.
            if (EqpGrouplist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{用户组编码}";
                eie.ErrorCont = "用户表:{用户组编码}字段中有值在班组表:{班组编号(唯一)}中不存在";
                Excel.Add(eie);
            }
            #endregion

            // Seq is assigned 1, 2, 3 … in list order after all checks, so entries from the Erro
            // helper and from every check share one sequence. With three entries they get "1", "2"
            // and "3".
            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                // "301" means the list holds at least one entry, whichever source added it.
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of data rows in both tables; for example, 3 groups and 20
                // users give 23.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }
        /// <summary>
        /// Checks role-type and role rows against the database and each other. Role-type codes must
        /// be absent from TRoleType, role codes must be absent from TRole, and every role's 角色类型编码
        /// must appear among the first table's role-type codes. Problems are collected and
        /// numbered, and the method returns with StuCode "301", or with "200" and the row count of
        /// both tables.
        /// </summary>
        public static List<ExcelErro> OneData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DynamicParameters parameters1 = new DynamicParameters();
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            // The single list starts with the Erro helper's entries; the checks below append to
            // it.
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            // Tables 0 and 1 are indexed directly below; the template check One requires four.
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证角色类型编码
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                // Blank role-type codes are skipped.
                if (excelTable[0].Rows[i][1].ToString().Trim() != null && excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TRoleType where roletype_code=@roletype_code";
                    parameters1.Add("@roletype_code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    // Any TRoleType row with this code makes it a duplicate. RoeNumber "/" ties
                    // the entry to no sheet row.
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{角色类型编码(唯一)}";
                        exw.ErrorCont = "班组表:{角色类型编码(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }
            #endregion

            #region 验证角色编码
            // Role codes from column 1 of the second table.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][1].ToString().Trim() != null && excelTable[1].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TRole where role_code=@role_code";
                    parameters1.Add("@role_code", excelTable[1].Rows[k][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);

                    // The message shows the role name from column 2 of the row.
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{角色编号(唯一)}";
                        exd.ErrorCont = "角色表:{角色编号(唯一)}字段" + excelTable[1].Rows[k][2].ToString().Trim() + "已存在";
                        Excel.Add(exd);
                    }
                }
            }
            #endregion
            #region 验证角色类型编码
            // Role rows whose 角色类型编码 is absent from the first table's 角色类型编号(唯一) are gathered.
            // Both columns are found by header name through Field<string>.
            var EqpGroupdif = excelTable[1].AsEnumerable()
           .Where(r =>
               !excelTable[0]
                   .AsEnumerable()
                   .Select(rr => rr.Field<string>("角色类型编号(唯一)"))
                   .Contains(r.Field<string>("角色类型编码"))
           );
            List<DataRow> EqpGrouplist = EqpGroupdif.ToList();

            // One summary entry stands for all missing links.
            if (EqpGrouplist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{角色类型编码}";
                eie.ErrorCont = "角色表:{角色类型编码}字段中有值在角色类型表:{角色类型编号(唯一)}中不存在";
                Excel.Add(eie);
            }
            #endregion

            // Numbering runs over the whole list in order, starting at "1".
            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count covers role types plus roles; it is set only on success.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks station rows from one table. Codes and names must not already be in TStation,
        /// names must not repeat within the file, and each workshop name must match an organization
        /// row whose description is 'W'. Problems are collected; StuCode is "301" with entries
        /// numbered from 1, or "200" with count set to the row count.
        /// </summary>
        public static List<ExcelErro> ThreeData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            // Names seen in this file that are not already in TStation. HashSet.Add returns false
            // for a name seen before, which marks a duplicate in the file.
            HashSet<string> names = new HashSet<string>();
            // ExcelToTableErro is the single-table counterpart of the list reader's error helper,
            // and its entries come first.
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                // Blank station codes are skipped. A non-blank code that matches any TStation row
                // is reported once for each row that uses it.
                if (excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TStation where code=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{工位编号(唯一)}";
                        exw.ErrorCont = "工位表:{工位编号(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }

                #region 验证工位名称
                // A name already in TStation is reported as existing and is not added to names.
                // Otherwise names.Add fails on the name's second appearance. With names A, B, A,
                // none in the database, rows 0 and 1 pass and row 2 gives one 重复 entry with
                // RoeNumber 4.
                if (excelTable.Rows[i][2].ToString().Trim() != "")
                {
                    Sql = "select name  from TStation where name=@name";
                    parameters1.Add("@name", excelTable.Rows[i][2].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = "/";
                        exn.ErrorField = "{工位名称（唯一）}";
                        exn.ErrorCont = "工位表:{工位名称（唯一）}字段" + excelTable.Rows[i][2].ToString().Trim() + "已存在";
                        Excel.Add(exn);
                    }
                    else if (!names.Add(excelTable.Rows[i][2].ToString().Trim()))
                    {
                        ExcelErro exn = new ExcelErro();
                        // i is zero-based, so i + 2 is the sheet row when a single header row sits
                        // above the data: the first data row is reported as 2.
                        exn.RoeNumber = (i + 2).ToString();
                        exn.ErrorField = "{工位名称（唯一）}";
                        // The table name comes from the reader and tells the user which sheet the
                        // duplicate is in.
                        exn.ErrorCont = excelTable.TableName + ":{工位名称（唯一）}字段" + excelTable.Rows[i][2].ToString().Trim() + "重复";
                        Excel.Add(exn);
                    }
                }
                #endregion

                #region 验证所属车间只能是车间
                // Column 4 is matched against org_name, not org_code. ThreeSubmit later turns the
                // same name into org_code with a similar lookup.
                if (excelTable.Rows[i][4].ToString().Trim() != "")
                {
                    Sql = "select *  from TOrganization where org_name=@code and description='W'";
                    parameters1.Add("@code", excelTable.Rows[i][4].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    // No match means the name is not a known organization with description 'W',
                    // and it is reported.
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exs = new ExcelErro();
                        exs.RoeNumber = "/";
                        exs.ErrorField = "{所属车间}";
                        exs.ErrorCont = "工位表:{所属车间}字段" + excelTable.Rows[i][4].ToString().Trim() + "不存在";
                        Excel.Add(exs);
                    }
                }
                #endregion
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of station rows, set only on success.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks partner rows. The only rule applied is that each non-blank code in column 1 is
        /// absent from TCustomer. Problems are numbered; StuCode is "301", or "200" with the row
        /// count.
        /// </summary>
        public static List<ExcelErro> FourData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            // Error entries from the reader start the list.
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            // One query per row, binding column 1 as @code.
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                if (excelTable.Rows[i][1].ToString().Trim() != null && excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TCustomer where code=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    // An existing code is reported once per row that carries it.
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{往来单位编码(唯一)}";
                        exw.ErrorCont = "往来单位表:{往来单位编码(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of partner rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks warehouse and storage-location rows. Warehouse codes must be absent from
        /// T_Sec_Stck, location codes must be absent from T_Sec_Loca, and every location's 所属仓库编码
        /// must appear among the warehouse codes in the first table. Problems are collected and
        /// numbered; StuCode is "301", or "200" with both tables' row total.
        /// </summary>
        public static List<ExcelErro> SixOneData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DynamicParameters parameters1 = new DynamicParameters();
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证仓库编码
            // Warehouse codes, column 1 of the first table; blanks are skipped.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != null && excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select *  from T_Sec_Stck where code=@code";
                    parameters1.Add("@code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{仓库编号(唯一)}";
                        exw.ErrorCont = "仓库表:{仓库编号(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }
            #endregion

            #region 验证库位编码
            // Location codes must be absent from T_Sec_Loca. The message shows the location name
            // from column 2.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][1].ToString().Trim() != null && excelTable[1].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select *  from T_Sec_Loca where code=@code";
                    parameters1.Add("@code", excelTable[1].Rows[k][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);

                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{库位编号(唯一)}";
                        exd.ErrorCont = "库位表:{库位编号(唯一)}字段" + excelTable[1].Rows[k][2].ToString().Trim() + "已存在";
                        Excel.Add(exd);
                    }
                }
            }
            #endregion

            #region 验证所属仓库编码
            // Locations whose 所属仓库编码 is not among this file's 仓库编号(唯一) values. A warehouse that
            // exists only in the database does not satisfy this check.
            var EqpGroupdif = excelTable[1].AsEnumerable()
            .Where(r =>
                !excelTable[0]
                    .AsEnumerable()
                    .Select(rr => rr.Field<string>("仓库编号(唯一)"))
                    .Contains(r.Field<string>("所属仓库编码"))
            );
            List<DataRow> EqpGrouplist = EqpGroupdif.ToList();

            // One summary entry, without a row number, however many locations miss.
            if (EqpGrouplist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{所属仓库编码}";
                eie.ErrorCont = "库位表:{所属仓库编码}字段中有值在仓库表:{仓库编号(唯一)}中不存在";
                Excel.Add(eie);
            }
            #endregion

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds warehouse rows and location rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }



        /// <summary>
        /// Checks container rows. Codes and names must be new in TContainer, and names must not
        /// repeat within the file. Problems are collected and numbered; StuCode is "301", or "200"
        /// with the row count.
        /// </summary>
        public static List<ExcelErro> SevenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            // Container names seen in this file and not already in TContainer.
            HashSet<string> names = new HashSet<string>();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                // Blank codes are skipped; an existing code is reported with RoeNumber "/".
                if (excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TContainer where code=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{容器编码(唯一)}";
                        exw.ErrorCont = "容器表:{容器编码(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }

                #region 验证容器名称
                // A name found in TContainer is reported as existing and not recorded. Otherwise a
                // second appearance in the file fails names.Add and is reported with its sheet
                // row.
                if (excelTable.Rows[i][2].ToString().Trim() != "")
                {
                    Sql = "select name  from TContainer where name=@name";
                    parameters1.Add("@name", excelTable.Rows[i][2].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = "/";
                        exn.ErrorField = "{容器名称（唯一）}";
                        exn.ErrorCont = "容器表:{容器名称（唯一）}字段" + excelTable.Rows[i][2].ToString().Trim() + "已存在";
                        Excel.Add(exn);
                    }
                    else if (!names.Add(excelTable.Rows[i][2].ToString().Trim()))
                    {
                        ExcelErro exn = new ExcelErro();
                        // Zero-based i plus 2 gives the sheet row below one header row, so i = 0
                        // is row 2.
                        exn.RoeNumber = (i + 2).ToString();
                        exn.ErrorField = "{容器名称（唯一）}";
                        exn.ErrorCont = excelTable.TableName + ":{容器名称（唯一）}字段" + excelTable.Rows[i][2].ToString().Trim() + "重复";
                        Excel.Add(exn);
                    }
                }
                #endregion
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of container rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks material rows. Material codes must be new in TMateriel_Info. The unit name,
        /// material-type name and warehouse name must each match a row in TUom, TMateriel_Type or
        /// T_Sec_Stck whose is_delete is not '1'. Blank cells skip their check. Problems are
        /// collected and numbered; StuCode is "301", or "200" with the row count.
        /// </summary>
        public static List<ExcelErro> EightData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                // Column 1, the material code, must not exist yet.
                if (excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select partcode  from TMateriel_Info where partcode=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{物料编码(唯一)}";
                        exw.ErrorCont = "存货档案表:{物料编码(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }

                #region 验证主单位
                // Column 4 is the unit name. EightSubmit runs the same lookup, and a name that
                // fails here would leave uom_code empty there.
                if (excelTable.Rows[i][4].ToString().Trim() != "")
                {
                    Sql = "select code  from TUom where name=@name and is_delete<>'1'";
                    parameters1.Add("@name", excelTable.Rows[i][4].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exu = new ExcelErro();
                        exu.RoeNumber = "/";
                        exu.ErrorField = "{主单位}";
                        exu.ErrorCont = "存货档案表:{主单位}字段" + excelTable.Rows[i][4].ToString().Trim() + "不存在";
                        Excel.Add(exu);
                    }
                }
                #endregion

                #region 验证物料类别
                // Column 7 is the material-type name, looked up by name. Rows with is_delete '1'
                // do not count.
                if (excelTable.Rows[i][7].ToString().Trim() != "")
                {
                    Sql = "select code  from TMateriel_Type where name=@name and is_delete<>'1'";
                    parameters1.Add("@name", excelTable.Rows[i][7].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro ext = new ExcelErro();
                        ext.RoeNumber = "/";
                        ext.ErrorField = "{物料类别}";
                        ext.ErrorCont = "存货档案表:{物料类别}字段" + excelTable.Rows[i][7].ToString().Trim() + "不存在";
                        Excel.Add(ext);
                    }
                }
                #endregion

                #region 验证仓库名称
                // Column 8 is the warehouse name, looked up by name in T_Sec_Stck.
                if (excelTable.Rows[i][8].ToString().Trim() != "")
                {
                    Sql = "select code  from T_Sec_Stck where name=@name and is_delete<>'1'";
                    parameters1.Add("@name", excelTable.Rows[i][8].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exs = new ExcelErro();
                        exs.RoeNumber = "/";
                        exs.ErrorField = "{仓库名称}";
                        exs.ErrorCont = "存货档案表:{仓库名称}字段" + excelTable.Rows[i][8].ToString().Trim() + "不存在";
                        Excel.Add(exs);
                    }
                }
                #endregion
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of material rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }
        #endregion

        #region 基础数据
        /// <summary>
        /// Checks a device workbook across three tables. Type codes, group codes and device codes
        /// must each be new in their tables. Every group's type must be listed in the type table.
        /// Every device's type/group pair must match a group row. Every device's workshop name must
        /// match an organization with description 'W'. Problems are numbered; StuCode is "301", or
        /// "200" with all three tables' rows.
        /// </summary>
        public static List<ExcelErro> NineData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DynamicParameters parameters1 = new DynamicParameters();
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            // The three-table reader pair keeps these sheet indexes in step with Nine and
            // NineSubmit.
            Excel = ImportExcel.ExcelToThreeTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToThreeTableList(FileCode);
            #region 验证设备类型编码
            // Type codes from the first table; blanks are skipped.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != null && excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TEqpType where code=@code";
                    parameters1.Add("@code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{设备类型编号(唯一)}";
                        exw.ErrorCont = "设备类型表:{设备类型编号(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }
            #endregion

            #region 验证设备组编号
            // Group codes from the second table, checked against TEqpGroup.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][1].ToString().Trim() != null && excelTable[1].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TEqpGroup where code=@code";
                    parameters1.Add("@code", excelTable[1].Rows[k][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);

                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{设备组编号(唯一)}";
                        exd.ErrorCont = "设备组表:{设备组编号(唯一)}字段" + excelTable[1].Rows[k][1].ToString().Trim() + "已存在";
                        Excel.Add(exd);
                    }

                }
            }
            #endregion

            #region 验证设备组
            // Group rows whose 设备类型编号(唯一) does not appear in the type table. Both tables use the
            // same header name, so Field<string> reads the same-named column on each side.
            var EqpGroupdif = excelTable[1].AsEnumerable()
                .Where(r =>
                    !excelTable[0]
                        .AsEnumerable()
                        .Select(rr => rr.Field<string>("设备类型编号(唯一)"))
                        .Contains(r.Field<string>("设备类型编号(唯一)"))
                );
            List<DataRow> EqpGrouplist = EqpGroupdif.ToList();

            // One summary entry stands for every group with an unknown type.
            if (EqpGrouplist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{设备类型编号(唯一)}";
                eie.ErrorCont = "设备组信息:{设备类型编号(唯一)}字段中有值在设备类型信息:{设备类型编号(唯一)}中不存在";
                Excel.Add(eie);
            }
            #endregion

            #region 验证设备编码
            // Device codes from the third table. The pair check below runs only for rows with a
            // non-blank code.
            for (int k = 0; k < excelTable[2].Rows.Count; k++)
            {
                if (excelTable[2].Rows[k][1].ToString().Trim() != null && excelTable[2].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TEqpInfo where code=@code";
                    parameters1.Add("@code", excelTable[2].Rows[k][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{设备编号(唯一)}";
                        exd.ErrorCont = "设备表:{设备编号(唯一)}字段" + excelTable[2].Rows[k][1].ToString().Trim() + "已存在";
                        Excel.Add(exd);
                    }

                    // Looks for a group row with the same type code (device column 3) and group
                    // code (device column 4). The group columns are read by header name and the
                    // device cells by position. A group that exists only in the database does not
                    // count.
                    List<DataRow> datax = excelTable[1].AsEnumerable()
                    .Where(x => x.Field<string>("设备类型编号(唯一)") == excelTable[2].Rows[k][3].ToString().Trim() && x.Field<string>("设备组编号(唯一)") == excelTable[2].Rows[k][4].ToString().Trim())
                    .ToList();
                    // For example, a device with type T1 and group G2 passes only if the group
                    // table holds a row G2 whose type is T1.
                    if (!(datax.Count > 0))
                    {
                        ExcelErro exhs = new ExcelErro();
                        exhs.RoeNumber = "/";
                        exhs.ErrorField = "{设备类型编号(唯一)}/{设备组编号(唯一)}";
                        exhs.ErrorCont = "设备表:{设备编号(唯一)}字段" + excelTable[2].Rows[k][1].ToString().Trim() + "对应{设备类型编号(唯一)}:" + excelTable[2].Rows[k][3].ToString().Trim() + "/{设备组编号(唯一)}:" + excelTable[2].Rows[k][4].ToString().Trim() + "与设备组清单中设置对不上";
                        Excel.Add(exhs);
                    }
                }
            }
            #endregion

            #region 验证生产车间只能是车间
            // A separate pass over the device table for the workshop check; it is not limited to
            // rows with a code.
            for (int i = 0; i < excelTable[2].Rows.Count; i++)
            {
                if (excelTable[2].Rows[i][6].ToString().Trim() != null && excelTable[2].Rows[i][6].ToString().Trim() != "")
                {
                    // Workshop names are matched against org_name with description 'W'. NineSubmit
                    // looks the same name up to store org_code.
                    Sql = "select *  from TOrganization where org_name=@code and description='W'";
                    parameters1.Add("@code", excelTable[2].Rows[i][6].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{生产车间}";
                        exw.ErrorCont = "设备表:{生产车间}字段" + excelTable[2].Rows[i][6].ToString().Trim() + "不存在";
                        Excel.Add(exw);
                    }
                }
            }
            #endregion


            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds the type, group and device rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count + excelTable[2].Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks device check-item rows. The only rule is that each non-blank code in column 1 is
        /// absent from TEqpchk_Item. It reads one table through ExcelToTable, while the template
        /// check Ten requires two. Problems are numbered; StuCode is "301", or "200" with the row
        /// count.
        /// </summary>
        public static List<ExcelErro> TenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            // One lookup per row; an existing code is reported once per occurrence.
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                if (excelTable.Rows[i][1].ToString().Trim() != null && excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TEqpchk_Item where code=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{点检项目编号(唯一)}";
                        exw.ErrorCont = "设备点检项目表:{点检项目编号(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of item rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks a check-standard workbook in which the first table lists existing check items and
        /// the second lists new standards. Each item code must exist in TEqpchk_Item and not be
        /// marked deleted, because TwentyTwoSubmit copies every item into every standard. Each
        /// standard code must be absent from TEqpchk_Main. An empty standards table adds one entry.
        /// StuCode is "301", or "200" with both tables' rows.
        /// </summary>
        public static List<ExcelErro> TwentyTwoData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证点检项目:第一个sheet为标准的点检项目
            // Item rows from the first table; blank codes are skipped.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    // Here the item must exist and not have is_delete '1', the opposite of
                    // TenData, which rejects codes already present.
                    Sql = "select code  from TEqpchk_Item where code=@code and is_delete<>'1'";
                    parameters1.Add("@code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{点检项目编号(唯一)}";
                        exd.ErrorCont = "设备点检项目表:{点检项目编号(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "不存在";
                        Excel.Add(exd);
                    }
                }
            }
            #endregion

            #region 验证点检标准:第二个sheet为点检标准,每个标准都含第一个sheet的点检项目
            // With no standard rows nothing would be inserted, so an empty second table is
            // reported once. An empty first table is not reported.
            if (excelTable[1].Rows.Count == 0)
            {
                ExcelErro exe = new ExcelErro();
                exe.RoeNumber = "/";
                exe.ErrorField = "{点检标准编号(唯一)}";
                exe.ErrorCont = "点检标准:{点检标准编号(唯一)}字段不能为空";
                Excel.Add(exe);
            }
            // Standard codes from column 1 of the second table.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TEqpchk_Main where code=@code";
                    parameters1.Add("@code", excelTable[1].Rows[k][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    // Any TEqpchk_Main row with the code is reported, whatever its is_delete
                    // value.
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{点检标准编号(唯一)}";
                        exw.ErrorCont = "设备点检标准表:{点检标准编号(唯一)}字段" + excelTable[1].Rows[k][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }
            #endregion

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds item rows and standard rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks maintenance-item rows. The only rule is that each non-blank code in column 1 is
        /// absent from TEqpmai_Item. It reads one table through ExcelToTable. Problems are
        /// numbered; StuCode is "301", or "200" with the row count.
        /// </summary>
        public static List<ExcelErro> ElevenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            // One lookup per row; each existing code is reported once per occurrence.
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                if (excelTable.Rows[i][1].ToString().Trim() != null && excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TEqpmai_Item where code=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{保养项目编号(唯一)}";
                        exw.ErrorCont = "设备保养项目表:{点检保养编号(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of item rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks a maintenance-standard workbook. Items in the first table must exist in
        /// TEqpmai_Item and not be marked deleted, because TwentyThreeSubmit copies them into every
        /// standard. Standard codes in the second table must be absent from TEqpmai_Main. An empty
        /// standards table adds one entry. StuCode is "301", or "200" with both tables' rows.
        /// </summary>
        public static List<ExcelErro> TwentyThreeData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证保养项目:第一个sheet为标准的保养项目
            // Item codes must already exist; blanks are skipped.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TEqpmai_Item where code=@code and is_delete<>'1'";
                    parameters1.Add("@code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{保养项目编号(唯一)}";
                        exd.ErrorCont = "设备保养项目表:{保养项目编号(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "不存在";
                        Excel.Add(exd);
                    }
                }
            }
            #endregion

            #region 验证保养标准:第二个sheet为保养标准,每个标准都含第一个sheet的保养项目
            // An empty second table is reported once, because it would insert nothing.
            if (excelTable[1].Rows.Count == 0)
            {
                ExcelErro exe = new ExcelErro();
                exe.RoeNumber = "/";
                exe.ErrorField = "{保养标准编号(唯一)}";
                exe.ErrorCont = "保养标准:{保养标准编号(唯一)}字段不能为空";
                Excel.Add(exe);
            }
            // Each non-blank standard code is looked up in TEqpmai_Main.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TEqpmai_Main where code=@code";
                    parameters1.Add("@code", excelTable[1].Rows[k][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{保养标准编号(唯一)}";
                        exw.ErrorCont = "设备保养标准表:{保养标准编号(唯一)}字段" + excelTable[1].Rows[k][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }
            #endregion

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds item rows and standard rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks tooling rows. Codes and names must be new in TTool, and names must not repeat
        /// within the file. Problems are collected and numbered; StuCode is "301", or "200" with
        /// the row count.
        /// </summary>
        public static List<ExcelErro> TwelveData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            // Tool names seen in the file and not already in TTool.
            HashSet<string> names = new HashSet<string>();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                // Codes must be new; blanks are skipped.
                if (excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TTool where code=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{工装编号(唯一)}";
                        exw.ErrorCont = "工装表:{工装编号(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }

                #region 验证工装名称
                // A name in TTool is reported as existing. Otherwise its second appearance in the
                // file is reported as a duplicate.
                if (excelTable.Rows[i][2].ToString().Trim() != "")
                {
                    Sql = "select name  from TTool where name=@name";
                    parameters1.Add("@name", excelTable.Rows[i][2].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = "/";
                        exn.ErrorField = "{工装名称（唯一）}";
                        exn.ErrorCont = "工装表:{工装名称（唯一）}字段" + excelTable.Rows[i][2].ToString().Trim() + "已存在";
                        Excel.Add(exn);
                    }
                    else if (!names.Add(excelTable.Rows[i][2].ToString().Trim()))
                    {
                        ExcelErro exn = new ExcelErro();
                        // The sheet row is the zero-based index plus 2, so the first data row is
                        // 2.
                        exn.RoeNumber = (i + 2).ToString();
                        exn.ErrorField = "{工装名称（唯一）}";
                        exn.ErrorCont = excelTable.TableName + ":{工装名称（唯一）}字段" + excelTable.Rows[i][2].ToString().Trim() + "重复";
                        Excel.Add(exn);
                    }
                }
                #endregion
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of tool rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks a tooling check-standard workbook. Standard codes and names must be new in
        /// TToolchk_Main. Names must not repeat within the first table. Part barcodes must be new
        /// in TToolchk_Deta and unique within the second table. Every part's 点检标准 must be a
        /// standard code in the first table. Problems are numbered; StuCode is "301", or "200" with
        /// both tables' rows.
        /// </summary>
        public static List<ExcelErro> ThirteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            // names tracks standard names and barcodes tracks part barcodes; each HashSet is
            // separate, so a standard name and a barcode with the same text do not clash.
            HashSet<string> names = new HashSet<string>();
            HashSet<string> barcodes = new HashSet<string>();
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证点检标准
            // Standard rows: code in column 1, name in column 2.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TToolchk_Main where code=@code";
                    parameters1.Add("@code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{点检标准(唯一)}";
                        exw.ErrorCont = "工装点检标准表:{点检标准(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
                // A name already in TToolchk_Main is reported as existing; otherwise the second
                // use of the same name in the table is reported as a duplicate.
                if (excelTable[0].Rows[i][2].ToString().Trim() != "")
                {
                    Sql = "select name  from TToolchk_Main where name=@name";
                    parameters1.Add("@name", excelTable[0].Rows[i][2].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = "/";
                        exn.ErrorField = "{标准名称（唯一）}";
                        exn.ErrorCont = "工装点检标准表:{标准名称（唯一）}字段" + excelTable[0].Rows[i][2].ToString().Trim() + "已存在";
                        Excel.Add(exn);
                    }
                    else if (!names.Add(excelTable[0].Rows[i][2].ToString().Trim()))
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = (i + 2).ToString();
                        exn.ErrorField = "{标准名称（唯一）}";
                        exn.ErrorCont = excelTable[0].TableName + ":{标准名称（唯一）}字段" + excelTable[0].Rows[i][2].ToString().Trim() + "重复";
                        Excel.Add(exn);
                    }
                }
            }
            #endregion

            #region 验证部位条码
            // Part rows: the barcode is column 4, and blanks are skipped.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][4].ToString().Trim() != "")
                {
                    Sql = "select code  from TToolchk_Deta where code=@code";
                    parameters1.Add("@code", excelTable[1].Rows[k][4].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{部位条码（唯一）}";
                        exd.ErrorCont = "工装点检部位表:{部位条码（唯一）}字段" + excelTable[1].Rows[k][4].ToString().Trim() + "已存在";
                        Excel.Add(exd);
                    }
                    else if (!barcodes.Add(excelTable[1].Rows[k][4].ToString().Trim()))
                    {
                        // Duplicate barcodes in the file are reported with their sheet row, the
                        // zero-based k plus 2.
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = (k + 2).ToString();
                        exd.ErrorField = "{部位条码（唯一）}";
                        exd.ErrorCont = excelTable[1].TableName + ":{部位条码（唯一）}字段" + excelTable[1].Rows[k][4].ToString().Trim() + "重复";
                        Excel.Add(exd);
                    }
                }
            }
            #endregion

            #region 验证部位所属点检标准
            // Part rows whose 点检标准 is absent from the first table's 点检标准(唯一). A standard defined
            // only in the database does not satisfy this check.
            var Standarddif = excelTable[1].AsEnumerable()
            .Where(r =>
                !excelTable[0]
                    .AsEnumerable()
                    .Select(rr => rr.Field<string>("点检标准(唯一)"))
                    .Contains(r.Field<string>("点检标准"))
            );
            List<DataRow> Standardlist = Standarddif.ToList();

            // One summary entry stands for every unmatched part.
            if (Standardlist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{点检标准}";
                eie.ErrorCont = "点检部位表:{点检标准}字段中有值在点检标准表:{点检标准(唯一)}中不存在";
                Excel.Add(eie);
            }
            #endregion

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds standard rows and part rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks a tooling maintenance-standard workbook with the same rules as ThirteenData,
        /// against TToolmai_Main and TToolmai_Deta. Standard codes and names must be new, names
        /// unique in the file, part barcodes new and unique in the file, and every part's 保养标准 must
        /// appear among the first table's standard codes. StuCode is "301", or "200" with both
        /// tables' rows.
        /// </summary>
        public static List<ExcelErro> FourteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            // Separate sets for standard names and part barcodes.
            HashSet<string> names = new HashSet<string>();
            HashSet<string> barcodes = new HashSet<string>();
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证保养标准
            // Standard rows: code in column 1, name in column 2.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TToolmai_Main where code=@code";
                    parameters1.Add("@code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{保养标准(唯一)}";
                        exw.ErrorCont = "工装保养标准表:{保养标准(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
                // An existing name is reported as existing; otherwise a repeat within the table is
                // reported with its sheet row.
                if (excelTable[0].Rows[i][2].ToString().Trim() != "")
                {
                    Sql = "select name  from TToolmai_Main where name=@name";
                    parameters1.Add("@name", excelTable[0].Rows[i][2].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = "/";
                        exn.ErrorField = "{标准名称（唯一）}";
                        exn.ErrorCont = "工装保养标准表:{标准名称（唯一）}字段" + excelTable[0].Rows[i][2].ToString().Trim() + "已存在";
                        Excel.Add(exn);
                    }
                    else if (!names.Add(excelTable[0].Rows[i][2].ToString().Trim()))
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = (i + 2).ToString();
                        exn.ErrorField = "{标准名称（唯一）}";
                        exn.ErrorCont = excelTable[0].TableName + ":{标准名称（唯一）}字段" + excelTable[0].Rows[i][2].ToString().Trim() + "重复";
                        Excel.Add(exn);
                    }
                }
            }
            #endregion

            #region 验证部位条码
            // Part rows: barcode in column 4, blanks skipped.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][4].ToString().Trim() != "")
                {
                    Sql = "select code  from TToolmai_Deta where code=@code";
                    parameters1.Add("@code", excelTable[1].Rows[k][4].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = "/";
                        exd.ErrorField = "{部位条码（唯一）}";
                        exd.ErrorCont = "工装保养部位表:{部位条码（唯一）}字段" + excelTable[1].Rows[k][4].ToString().Trim() + "已存在";
                        Excel.Add(exd);
                    }
                    else if (!barcodes.Add(excelTable[1].Rows[k][4].ToString().Trim()))
                    {
                        // The sheet row is the zero-based k plus 2.
                        ExcelErro exd = new ExcelErro();
                        exd.RoeNumber = (k + 2).ToString();
                        exd.ErrorField = "{部位条码（唯一）}";
                        exd.ErrorCont = excelTable[1].TableName + ":{部位条码（唯一）}字段" + excelTable[1].Rows[k][4].ToString().Trim() + "重复";
                        Excel.Add(exd);
                    }
                }
            }
            #endregion

            #region 验证部位所属保养标准
            // Parts whose 保养标准 is absent from the first table's 保养标准(唯一) values.
            var Standarddif = excelTable[1].AsEnumerable()
            .Where(r =>
                !excelTable[0]
                    .AsEnumerable()
                    .Select(rr => rr.Field<string>("保养标准(唯一)"))
                    .Contains(r.Field<string>("保养标准"))
            );
            List<DataRow> Standardlist = Standarddif.ToList();

            if (Standardlist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{保养标准}";
                eie.ErrorCont = "保养部位表:{保养标准}字段中有值在保养标准表:{保养标准(唯一)}中不存在";
                Excel.Add(eie);
            }
            #endregion

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds standard rows and part rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks process-step rows. Step codes and names must be new in TStep, and names must not
        /// repeat within the file. Problems are collected and numbered; StuCode is "301", or "200"
        /// with the row count.
        /// </summary>
        public static List<ExcelErro> FifteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            // Step names seen in the file that are not already in TStep.
            HashSet<string> names = new HashSet<string>();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                // Column 1 is the step code, matched against stepcode; blanks are skipped.
                if (excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select stepcode  from TStep where stepcode=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{工序编码(唯一)}";
                        exw.ErrorCont = "工序表:{工序编码(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }

                #region 验证工序名称
                // Column 2 is the step name. An existing name is reported as existing; otherwise a
                // repeat in the file is reported with its sheet row.
                if (excelTable.Rows[i][2].ToString().Trim() != "")
                {
                    Sql = "select stepname  from TStep where stepname=@name";
                    parameters1.Add("@name", excelTable.Rows[i][2].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = "/";
                        exn.ErrorField = "{工序名称（唯一）}";
                        exn.ErrorCont = "工序表:{工序名称（唯一）}字段" + excelTable.Rows[i][2].ToString().Trim() + "已存在";
                        Excel.Add(exn);
                    }
                    else if (!names.Add(excelTable.Rows[i][2].ToString().Trim()))
                    {
                        ExcelErro exn = new ExcelErro();
                        exn.RoeNumber = (i + 2).ToString();
                        exn.ErrorField = "{工序名称（唯一）}";
                        exn.ErrorCont = excelTable.TableName + ":{工序名称（唯一）}字段" + excelTable.Rows[i][2].ToString().Trim() + "重复";
                        Excel.Add(exn);
                    }
                }
                #endregion
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of step rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks a routing workbook. Route codes must be new in TFlw_Rout, and any material code
        /// given must exist and not be deleted. Every step row's code must exist in TStep and not
        /// be deleted, and every step row's route must be a route code in the first table. Problems
        /// are numbered; StuCode is "301", or "200" with both tables' rows.
        /// </summary>
        public static List<ExcelErro> SixteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证工艺路线
            // Route rows: code in column 1, material code in column 2.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TFlw_Rout where code=@code";
                    parameters1.Add("@code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{工艺路线(唯一)}";
                        exw.ErrorCont = "工艺路线表:{工艺路线(唯一)}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
                // The material check runs only when the cell is non-blank, since SixteenSubmit
                // makes the material link optional.
                if (excelTable[0].Rows[i][2].ToString().Trim() != "")
                {
                    Sql = "select partcode  from TMateriel_Info where partcode=@partcode and is_delete<>'1'";
                    parameters1.Add("@partcode", excelTable[0].Rows[i][2].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exm = new ExcelErro();
                        exm.RoeNumber = "/";
                        exm.ErrorField = "{物料编码}";
                        exm.ErrorCont = "工艺路线表:{物料编码}字段" + excelTable[0].Rows[i][2].ToString().Trim() + "不存在";
                        Excel.Add(exm);
                    }
                }
            }
            #endregion

            #region 验证工序编码
            // Every step row is looked up, with no blank test, so a blank step code is reported as
            // missing unless TStep holds a blank stepcode.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                Sql = "select stepcode  from TStep where stepcode=@stepcode and is_delete<>'1'";
                parameters1.Add("@stepcode", excelTable[1].Rows[k][3].ToString().Trim());
                dt = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt.Rows.Count > 0))
                {
                    ExcelErro exd = new ExcelErro();
                    exd.RoeNumber = "/";
                    exd.ErrorField = "{工序编码}";
                    exd.ErrorCont = "工艺路线工序表:{工序编码}字段" + excelTable[1].Rows[k][3].ToString().Trim() + "不存在";
                    Excel.Add(exd);
                }
            }
            #endregion

            #region 验证工序所属工艺路线
            // Step rows whose 工艺路线 is absent from the first table's 工艺路线(唯一) values. A route that
            // exists only in the database does not count.
            var Routedif = excelTable[1].AsEnumerable()
            .Where(r =>
                !excelTable[0]
                    .AsEnumerable()
                    .Select(rr => rr.Field<string>("工艺路线(唯一)"))
                    .Contains(r.Field<string>("工艺路线"))
            );
            List<DataRow> Routelist = Routedif.ToList();

            // One summary entry for all unmatched step rows.
            if (Routelist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{工艺路线}";
                eie.ErrorCont = "工艺路线工序表:{工艺路线}字段中有值在工艺路线表:{工艺路线(唯一)}中不存在";
                Excel.Add(eie);
            }
            #endregion

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds route rows and step rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks rate and cycle-time rows, all by name. Each row's product, route, step and device
        /// name must exist, the product must be linked to the route, the route to the step, and the
        /// step to the device. Every check runs for every row with no blank test. Problems are
        /// numbered; StuCode is "301", or "200" with the row count.
        /// </summary>
        public static List<ExcelErro> TwentyFourData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            // Seven queries per row, so a file of 100 rows runs 700 lookups.
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                // Matching is by name, so any product row with this partname satisfies the check;
                // TwentyFourSubmit later uses the first row the same lookup returns.
                Sql = @"select partname from TMateriel_Info 
                        where partname=@partname";
                parameters1.Add("@partname", excelTable.Rows[i][1].ToString().Trim());
                DataTable dt1 = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt1.Rows.Count > 0))
                {
                    ExcelErro exw = new ExcelErro();
                    exw.RoeNumber = "/";
                    exw.ErrorField = "{产品名称}";
                    exw.ErrorCont = "存货档案:{产品名称}字段" + excelTable.Rows[i][1].ToString().Trim() + "不存在";
                    Excel.Add(exw);
                }

                // Route name, column 2, against TFlw_Rout.name.
                Sql = @"select name from TFlw_Rout 
                        where name=@routename";
                parameters1.Add("@routename", excelTable.Rows[i][2].ToString().Trim());
                DataTable dt2 = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt2.Rows.Count > 0))
                {
                    ExcelErro ue = new ExcelErro();
                    ue.RoeNumber = "/";
                    ue.ErrorField = "{工艺路线名称}";
                    ue.ErrorCont = "工艺路线:{工艺路线名称}字段" + excelTable.Rows[i][2].ToString().Trim() + "不存在";
                    Excel.Add(ue);
                }

                // Step name, column 3, against TStep.stepname.
                Sql = @"select stepname from TStep 
                        where stepname=@stepname";
                parameters1.Add("@stepname", excelTable.Rows[i][3].ToString().Trim());
                DataTable dt3 = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt3.Rows.Count > 0))
                {
                    ExcelErro ey = new ExcelErro();
                    ey.RoeNumber = "/";
                    ey.ErrorField = "{工序名称}";
                    ey.ErrorCont = "工序定义:{工序名称}字段" + excelTable.Rows[i][3].ToString().Trim() + "不存在";
                    Excel.Add(ey);
                }
                // Device name, column 4, against TEqpInfo.name.
                Sql = @"select name from TEqpInfo 
                        where name=@eqpname";
                parameters1.Add("@eqpname", excelTable.Rows[i][4].ToString().Trim());
                DataTable dt4 = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt4.Rows.Count > 0))
                {
                    ExcelErro er = new ExcelErro();
                    er.RoeNumber = "/";
                    er.ErrorField = "{设备名称}";
                    er.ErrorCont = "设备清单:{设备名称}字段" + excelTable.Rows[i][4].ToString().Trim() + "不存在";
                    Excel.Add(er);
                }

                #region 存货档案产品关联工艺路线表
                // Joins TMateriel_Route to the product and route by code and filters by both
                // names, so the pair passes only when such a link row exists.
                Sql = @"select M.partname,R.name  from TMateriel_Route A
                        inner join TMateriel_Info M on A.materiel_code=M.partcode
                        inner join TFlw_Rout R on A.route_code=R.code
                        where M.partname=@partname and R.name=@routename";
                // Adding @partname and @routename again replaces the values set by the earlier
                // lookups with the same text, so every query in this iteration sees this row's
                // values.
                parameters1.Add("@partname", excelTable.Rows[i][1].ToString().Trim());
                parameters1.Add("@routename", excelTable.Rows[i][2].ToString().Trim());
                DataTable dt5 = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt5.Rows.Count > 0))
                {
                    ExcelErro et = new ExcelErro();
                    et.RoeNumber = "/";
                    et.ErrorField = "{产品名称/工艺路线名称}";
                    et.ErrorCont = "产品关联工艺路线:{产品名称}字段:【" + excelTable.Rows[i][1].ToString().Trim() + "】对应工艺路线名称：【" + excelTable.Rows[i][2].ToString().Trim() + "】未关联";
                    Excel.Add(et);
                }
                #endregion

                #region 工艺路线详情表
                // The route–step link is looked for in TFlw_Rtdt through the route and step names.
                Sql = @"select R.name,S.stepname  from TFlw_Rtdt A
                        inner join TFlw_Rout R on A.rout_code=R.code
                        inner join TStep S on A.step_code=S.stepcode
                        where R.name=@routename and S.stepname=@stepname";
                parameters1.Add("@routename", excelTable.Rows[i][2].ToString().Trim());
                parameters1.Add("@stepname", excelTable.Rows[i][3].ToString().Trim());
                DataTable dt6 = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt6.Rows.Count > 0))
                {
                    ExcelErro eu = new ExcelErro();
                    eu.RoeNumber = "/";
                    eu.ErrorField = "{工艺路线名称/工序名称}";
                    eu.ErrorCont = "工艺路线关联工序:{工艺路线名称}字段:【" + excelTable.Rows[i][2].ToString().Trim() + "】对应工序名称：【" + excelTable.Rows[i][3].ToString().Trim() + "】未关联";
                    Excel.Add(eu);
                }
                #endregion

                #region 工序工艺路线的设备表
                // The step–device link in TFlw_Rteqp is filtered by step and device names only, so
                // a link recorded under any route satisfies it.
                Sql = @"select E.name,S.stepname  from TFlw_Rteqp A
                        inner join TStep S on A.step_code=S.stepcode
                        inner join TEqpInfo E on A.eqp_code=E.code
                        where S.stepname=@stepname and E.name=@eqpname";
                parameters1.Add("@stepname", excelTable.Rows[i][3].ToString().Trim());
                parameters1.Add("@eqpname", excelTable.Rows[i][4].ToString().Trim());
                DataTable dt7 = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt7.Rows.Count > 0))
                {
                    ExcelErro ype = new ExcelErro();
                    ype.RoeNumber = "/";
                    ype.ErrorField = "{工序名称/设备名称}";
                    ype.ErrorCont = "工序关联设备:{工序名称}字段:【" + excelTable.Rows[i][3].ToString().Trim() + "】对应设备名称：【" + excelTable.Rows[i][4].ToString().Trim() + "】未关联";
                    Excel.Add(ype);
                }
                #endregion
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks an inspection-standard workbook. Each standard code, built from material, step
        /// and inspection type, must be new in TStepCheckStandard and unique in the file. The
        /// material must exist, and the route and step must be linked in TFlw_Rtdt. Every item's
        /// code must exist in TStepCheckItem, and every item's 主表序列号 must match a standard's 序号.
        /// StuCode is "301", or "200" with both tables' rows.
        /// </summary>
        public static List<ExcelErro> SeventeenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            // Standard codes seen in the file that are not already in TStepCheckStandard.
            HashSet<string> codes = new HashSet<string>();
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证质检标准:物料编码_工序编码_检验类型为标准编码
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                // Columns 1, 5 and 3 are joined with underscores. For example, material P1, step
                // S2 and type T give "P1_S2_T", the same code SeventeenSubmit inserts.
                string code = excelTable[0].Rows[i][1].ToString().Trim() + "_" + excelTable[0].Rows[i][5].ToString().Trim() + "_" + excelTable[0].Rows[i][3].ToString().Trim();
                Sql = "select code  from TStepCheckStandard where code=@code";
                parameters1.Add("@code", code);
                dt = DapperHelper.selectdata(Sql, parameters1);
                // An existing code is reported as existing and is not recorded; otherwise its
                // second appearance in the file is reported with its sheet row.
                if (dt.Rows.Count > 0)
                {
                    ExcelErro exw = new ExcelErro();
                    exw.RoeNumber = "/";
                    exw.ErrorField = "{物料编码/工序编码/检验类型}";
                    exw.ErrorCont = "质检标准表:{物料编码/工序编码/检验类型}字段" + code + "已存在";
                    Excel.Add(exw);
                }
                else if (!codes.Add(code))
                {
                    ExcelErro exw = new ExcelErro();
                    exw.RoeNumber = (i + 2).ToString();
                    exw.ErrorField = "{物料编码/工序编码/检验类型}";
                    exw.ErrorCont = excelTable[0].TableName + ":{物料编码/工序编码/检验类型}字段" + code + "重复";
                    Excel.Add(exw);
                }

                // The material check has no blank test, so a blank material code is reported as
                // missing.
                Sql = "select partcode  from TMateriel_Info where partcode=@partcode and is_delete<>'1'";
                parameters1.Add("@partcode", excelTable[0].Rows[i][1].ToString().Trim());
                dt = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt.Rows.Count > 0))
                {
                    ExcelErro exm = new ExcelErro();
                    exm.RoeNumber = "/";
                    exm.ErrorField = "{物料编码}";
                    exm.ErrorCont = "质检标准表:{物料编码}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "不存在";
                    Excel.Add(exm);
                }

                #region 工艺路线详情表
                // Route code in column 4 and step code in column 5 must appear together in
                // TFlw_Rtdt. This uses codes, unlike the name-based joins in TwentyFourData.
                Sql = @"select step_code  from TFlw_Rtdt
                        where rout_code=@routecode and step_code=@stepcode";
                parameters1.Add("@routecode", excelTable[0].Rows[i][4].ToString().Trim());
                parameters1.Add("@stepcode", excelTable[0].Rows[i][5].ToString().Trim());
                dt = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt.Rows.Count > 0))
                {
                    ExcelErro eu = new ExcelErro();
                    eu.RoeNumber = "/";
                    eu.ErrorField = "{工艺路线/工序编码}";
                    eu.ErrorCont = "工艺路线关联工序:{工艺路线}字段:【" + excelTable[0].Rows[i][4].ToString().Trim() + "】对应工序编码：【" + excelTable[0].Rows[i][5].ToString().Trim() + "】未关联";
                    Excel.Add(eu);
                }
                #endregion
            }
            #endregion

            #region 验证检验项目
            // Item rows: the code in column 3 must exist and not be deleted; there is no blank
            // test.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                Sql = "select code  from TStepCheckItem where code=@code and is_delete<>'1'";
                parameters1.Add("@code", excelTable[1].Rows[k][3].ToString().Trim());
                dt = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt.Rows.Count > 0))
                {
                    ExcelErro exd = new ExcelErro();
                    exd.RoeNumber = "/";
                    exd.ErrorField = "{检验项目}";
                    exd.ErrorCont = "检验项目表:{检验项目}字段" + excelTable[1].Rows[k][3].ToString().Trim() + "不存在";
                    Excel.Add(exd);
                }
            }
            #endregion

            #region 验证主表序列号
            // Item rows whose 主表序列号 matches no 序号 of the first table. The comparison is on text,
            // so the two cells must be written identically.
            var Standarddif = excelTable[1].AsEnumerable()
            .Where(r =>
                !excelTable[0]
                    .AsEnumerable()
                    .Select(rr => rr.Field<string>("序号"))
                    .Contains(r.Field<string>("主表序列号"))
            );
            List<DataRow> Standardlist = Standarddif.ToList();

            // One summary entry for all unmatched items.
            if (Standardlist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{主表序列号}";
                eie.ErrorCont = "检验项目表:{主表序列号}字段中有值在质检标准表:{序号}中不存在";
                Excel.Add(eie);
            }
            #endregion

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds standard rows and item rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks defect rows. The only rule is that each non-blank code in column 1 is absent from
        /// TDefect. Problems are numbered; StuCode is "301", or "200" with the row count.
        /// </summary>
        public static List<ExcelErro> EighteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            // One lookup per row; each existing code is reported once per occurrence.
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                if (excelTable.Rows[i][1].ToString().Trim() != null && excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TDefect where code=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{缺陷定义编号(唯一)}";
                        exw.ErrorCont = "缺陷定义表:{缺陷定义编号(唯一)}字段" + excelTable.Rows[i][1].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of defect rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks order rows. Any product code given must exist and not be deleted. The ERP order
        /// number in column 6 must be present, must not repeat within the file, and must not
        /// already be in TKimp_Ewo. Problems are numbered; StuCode is "301", or "200" with the row
        /// count.
        /// </summary>
        public static List<ExcelErro> NineteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            // Order numbers seen so far in this file.
            HashSet<string> orders = new HashSet<string>();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                // The product check is skipped for a blank product code.
                if (excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select partcode  from TMateriel_Info where partcode=@partcode and is_delete<>'1'";
                    parameters1.Add("@partcode", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exm = new ExcelErro();
                        exm.RoeNumber = "/";
                        exm.ErrorField = "{产品编码}";
                        exm.ErrorCont = "生产订单表:{产品编码}字段" + excelTable.Rows[i][1].ToString().Trim() + "不存在";
                        Excel.Add(exm);
                    }
                }

                #region 验证ERP订单号
                // One entry object is prepared for each row and added at most once, only in the
                // branch that finds a problem. The branches are exclusive, so a number reaches the
                // database check only when it is present and seen for the first time. With orders
                // W1, W1, row 0 goes to the database check and row 1 is reported as a duplicate
                // with RoeNumber 3.
                ExcelErro exw = new ExcelErro();
                exw.ErrorField = "{ERP订单号}";
                // A blank order number is reported with its sheet row and never added to orders.
                if (excelTable.Rows[i][6].ToString().Trim() == "")
                {
                    exw.RoeNumber = (i + 2).ToString();
                    exw.ErrorCont = excelTable.TableName + ":{ERP订单号}字段不能为空";
                    Excel.Add(exw);
                }
                else if (!orders.Add(excelTable.Rows[i][6].ToString().Trim()))
                {
                    exw.RoeNumber = (i + 2).ToString();
                    exw.ErrorCont = excelTable.TableName + ":{ERP订单号}字段" + excelTable.Rows[i][6].ToString().Trim() + "重复";
                    Excel.Add(exw);
                }
                else
                {
                    // Only first occurrences are looked up in TKimp_Ewo; a hit is reported with
                    // RoeNumber "/".
                    Sql = "select wo  from TKimp_Ewo where wo=@wo";
                    parameters1.Add("@wo", excelTable.Rows[i][6].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (dt.Rows.Count > 0)
                    {
                        exw.RoeNumber = "/";
                        exw.ErrorCont = "生产订单表:{ERP订单号}字段" + excelTable.Rows[i][6].ToString().Trim() + "已存在";
                        Excel.Add(exw);
                    }
                }
                #endregion
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of order rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Checks stock rows. Any location code given must exist in T_Sec_Loca. The material code
        /// must exist in TMateriel_Info, checked for every row. Any container code given must exist
        /// in TContainer and must not already hold stock of a different material. Problems are
        /// numbered; StuCode is "301", or "200" with the row count.
        /// </summary>
        public static List<ExcelErro> TwentyData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            DataTable excelTable = new DataTable();
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                // Blank location codes are skipped; a non-blank one must exist and not be deleted.
                if (excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from T_Sec_Loca where code=@code and is_delete<>'1'";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{库位编码}";
                        exw.ErrorCont = "库存表:{库位编码}字段" + excelTable.Rows[i][1].ToString().Trim() + "不存在";
                        Excel.Add(exw);
                    }
                }

                // No blank test here, so a blank material code is reported as missing.
                Sql = "select partcode  from TMateriel_Info where partcode=@partcode and is_delete<>'1'";
                parameters1.Add("@partcode", excelTable.Rows[i][2].ToString().Trim());
                dt = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt.Rows.Count > 0))
                {
                    ExcelErro exm = new ExcelErro();
                    exm.RoeNumber = "/";
                    exm.ErrorField = "{物料编码}";
                    exm.ErrorCont = "库存表:{物料编码}字段" + excelTable.Rows[i][2].ToString().Trim() + "不存在";
                    Excel.Add(exm);
                }

                #region 验证容器:容器须已定义,容器中已有库存时物料须相同
                // The container is checked only when column 5 is non-blank. It is first tested for
                // existence, then, only if it exists, against the container's current stock.
                if (excelTable.Rows[i][5].ToString().Trim() != "")
                {
                    Sql = "select code  from TContainer where code=@tote";
                    parameters1.Add("@tote", excelTable.Rows[i][5].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro ext = new ExcelErro();
                        ext.RoeNumber = "/";
                        ext.ErrorField = "{容器编码}";
                        ext.ErrorCont = "库存表:{容器编码}字段" + excelTable.Rows[i][5].ToString().Trim() + "不存在";
                        Excel.Add(ext);
                    }
                    else if (!getSamePNofTote(excelTable.Rows[i][2].ToString().Trim(), excelTable.Rows[i][5].ToString().Trim()))
                    {
                        // getSamePNofTote returned false: the first stock row of the container
                        // with qty above 0 holds another part number.
                        ExcelErro ext = new ExcelErro();
                        ext.RoeNumber = "/";
                        ext.ErrorField = "{容器编码/物料编码}";
                        ext.ErrorCont = "库存表:{容器编码}字段" + excelTable.Rows[i][5].ToString().Trim() + "中已有其他物料的库存,不能放入物料" + excelTable.Rows[i][2].ToString().Trim();
                        Excel.Add(ext);
                    }
                }
                #endregion
            }

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count is the number of stock rows.
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        /// <summary>
        /// Tells whether part PN may go into container Tote_ID given current stock. It returns true
        /// when PN is empty, when mes_tk_wms_stock has no row for the container with qty &gt; 0, or
        /// when the first such row's part_number equals PN. Otherwise it returns false. Only
        /// database stock is consulted, not other rows of the same file. For example, a stock row
        /// (tote T1, part P1, qty 5) gives true for P1 and false for P2.
        /// </summary>
        public static Boolean getSamePNofTote(string PN, string Tote_ID)
        {
            Boolean flag = false;
            string sql = "";
            string PartNumber = "";
            DataTable dt = null;
            // An empty or null part number is accepted without any query.
            if (string.IsNullOrEmpty(PN))
            {
                flag = true;
            }
            else
            {
                // The container ID is put into the SQL text instead of being bound as a parameter.
                // Each single quote is doubled so the value stays inside the string literal, and a
                // null ID becomes an empty literal. Rows with qty 0 or below are ignored.
                sql = "select part_number from mes_tk_wms_stock where tote_id='" + (Tote_ID ?? "").Replace("'", "''") + "' and qty>0 ";
                // This goes through DBHelper.GetTable rather than DapperHelper, which the rest of
                // the class uses.
                dt = DBHelper.GetTable(sql);
                // Only the first returned row is compared, so a container holding several part
                // numbers is judged by whichever row comes back first.
                if (dt.Rows.Count > 0)
                {
                    PartNumber = dt.Rows[0]["part_number"].ToString();
                    // The comparison is ordinal and case-sensitive, so "p1" does not match "P1".
                    if (PN == PartNumber)
                    {
                        flag = true;
                    }
                }
                else
                {
                    // A container with no positive stock accepts any part.
                    flag = true;
                }
            }
            return flag;
        }
        #endregion

        #region 基础信息
        /// <summary>
        /// Checks a BOM workbook. Each parent code must exist. Each parent/version pair must be new
        /// in TBom_Main and unique in the file. Each component code must exist, and each
        /// component's 主表序列号 must match a parent's 序号. Problems are numbered; StuCode is "301", or
        /// "200" with both tables' rows.
        /// </summary>
        public static List<ExcelErro> TwentyOneData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            DynamicParameters parameters1 = new DynamicParameters();
            List<ExcelErro> Excel = new List<ExcelErro>();
            List<DataTable> excelTable = new List<DataTable>();
            // Parent/version keys seen in the file that are not already in TBom_Main.
            HashSet<string> boms = new HashSet<string>();
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证母件编码和版本号
            // Parent rows: code in column 1, version in column 5; blank codes skip both checks.
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select partcode  from TMateriel_Info where partcode=@partcode and is_delete<>'1'";
                    parameters1.Add("@partcode", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    if (!(dt.Rows.Count > 0))
                    {
                        ExcelErro exm = new ExcelErro();
                        exm.RoeNumber = "/";
                        exm.ErrorField = "{母件编码}";
                        exm.ErrorCont = "物料清单表:{母件编码}字段" + excelTable[0].Rows[i][1].ToString().Trim() + "不存在";
                        Excel.Add(exm);
                    }

                    // The key is code and version joined by a slash: parent P1 with version V2
                    // gives "P1/V2", and this text appears in the messages.
                    string bom = excelTable[0].Rows[i][1].ToString().Trim() + "/" + excelTable[0].Rows[i][5].ToString().Trim();
                    // Binds code and version separately, so the database match is exact on both
                    // columns.
                    Sql = "select id  from TBom_Main where materiel_code=@materiel_code and version=@version";
                    parameters1.Add("@materiel_code", excelTable[0].Rows[i][1].ToString().Trim());
                    parameters1.Add("@version", excelTable[0].Rows[i][5].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
                    // An existing pair is reported as existing; otherwise the pair's second
                    // appearance in the file is reported with its sheet row.
                    if (dt.Rows.Count > 0)
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = "/";
                        exw.ErrorField = "{母件编码/版本号}";
                        exw.ErrorCont = "物料清单表:{母件编码/版本号}字段" + bom + "已存在";
                        Excel.Add(exw);
                    }
                    else if (!boms.Add(bom))
                    {
                        ExcelErro exw = new ExcelErro();
                        exw.RoeNumber = (i + 2).ToString();
                        exw.ErrorField = "{母件编码/版本号}";
                        exw.ErrorCont = excelTable[0].TableName + ":{母件编码/版本号}字段" + bom + "重复";
                        Excel.Add(exw);
                    }
                }
            }
            #endregion

            #region 验证子件编码
            // Component rows: every code in column 2 is looked up, blank or not.
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                Sql = "select partcode  from TMateriel_Info where partcode=@partcode and is_delete<>'1'";
                parameters1.Add("@partcode", excelTable[1].Rows[k][2].ToString().Trim());
                dt = DapperHelper.selectdata(Sql, parameters1);
                if (!(dt.Rows.Count > 0))
                {
                    ExcelErro exd = new ExcelErro();
                    exd.RoeNumber = "/";
                    exd.ErrorField = "{子件编码}";
                    exd.ErrorCont = "子件表:{子件编码}字段" + excelTable[1].Rows[k][2].ToString().Trim() + "不存在";
                    Excel.Add(exd);
                }
            }
            #endregion

            #region 验证主表序列号
            // Components whose 主表序列号 matches no parent 序号, compared as text.
            var Bomdif = excelTable[1].AsEnumerable()
            .Where(r =>
                !excelTable[0]
                    .AsEnumerable()
                    .Select(rr => rr.Field<string>("序号"))
                    .Contains(r.Field<string>("主表序列号"))
            );
            List<DataRow> Bomlist = Bomdif.ToList();

            // One summary entry for all unmatched components.
            if (Bomlist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{主表序列号}";
                eie.ErrorCont = "子件表:{主表序列号}字段中有值在物料清单表:{序号}中不存在";
                Excel.Add(eie);
            }
            #endregion

            if (Excel.Count > 0)
            {
                int ikk = 0;
                foreach (ExcelErro eg in Excel)
                {
                    ikk++;
                    eg.Seq = ikk.ToString();
                }
                StuCode = "301";
                message = "数据验证失败";
            }
            else
            {
                StuCode = "200";
                message = "数据验证成功";
                // count adds parent rows and component rows.
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }
        #endregion

        #region 组织信息
        /// <summary>
        /// A single ToMessage instance; because the field is static, every caller of the class
        /// shares it.
        /// </summary>
        public static ToMessage mes = new ToMessage();
        /// <summary>
        /// Inserts the group table into TGroup and the user table into TUser as one batch. Each row
        /// becomes an entry holding an SQL text and an anonymous parameter object. The whole list
        /// goes to DapperHelper.DoTransaction in one call, whose boolean sets StuCode "200" or
        /// "300". No check from TwoData is repeated here. Rows are taken as the file holds them
        /// when this method runs.
        /// </summary>
        public static String TwoSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            string type = "";
            string atype = "";
            string btype = "";
            string gz = "";
            DataTable dt;
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                // The file is read again here, so the rows used are those present when the submit
                // runs.
                excelTable = ImportExcel.ExcelToTableList(FileCode);

                // Group rows are queued before user rows, and that is the order of the list handed
                // to DoTransaction.
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    Sql = @"insert into TGroup(group_code,group_name,description,lm_user,lm_date) 
                            values(@group_code,@group_name,@description,@Operator,@CreateDate)";
                    // Each batch item pairs the SQL text with an anonymous object whose property
                    // names match the @ placeholders in that text.
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            group_code = excelTable[0].Rows[i][1].ToString().Trim(),
                            group_name = excelTable[0].Rows[i][2].ToString().Trim(),
                            description = excelTable[0].Rows[i][3].ToString().Trim(),
                            CreateDate = DateTime.Now.ToString(),
                            Operator = User
                        }
                    });
                }

                for (int i = 0; i < excelTable[1].Rows.Count; i++)
                {

                    // Only the exact text 在职 gives Y; any other value, blank included, gives N.
                    if (excelTable[1].Rows[i][3].ToString().Trim() == "在职")
                    {
                        gz = "Y";
                    }
                    else
                    {
                        gz = "N";
                    }

                    // Wage type: 计件制 becomes "2" and 计时制 becomes "1".
                    switch (excelTable[1].Rows[i][8].ToString().Trim())
                    {
                        case "计件制":
                            btype = "2";
                            break;
                        case "计时制":
                            btype = "1";
                            break;
                        default:
                            break;
                    }

                    // The eleven columns follow the user table by position: 1 code, 2 name, 4
                    // password, 5 mobile, 6 email, 7 organization, 9 group.
                    Sql = @"insert into TUser(usercode,username,password,enable,mobile,lm_date,email,lm_user,stu_torgcode,wagetype,usergroup_code) 
                            values(@UserCode,@UserName,@password,@Enable,@Mobile,@CreateDate,@Email,@Operator,@StuOrg,@wagetype,@groupcode)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            UserCode = excelTable[1].Rows[i][1].ToString().Trim(),
                            UserName = excelTable[1].Rows[i][2].ToString().Trim(),
                            password = excelTable[1].Rows[i][4].ToString().Trim(),
                            Enable = gz,
                            Mobile = excelTable[1].Rows[i][5].ToString().Trim(),
                            CreateDate = DateTime.Now.ToString(),
                            Email = excelTable[1].Rows[i][6].ToString().Trim(),
                            Operator = User,
                            StuOrg = excelTable[1].Rows[i][7].ToString().Trim(),
                            wagetype = btype,
                            groupcode = excelTable[1].Rows[i][9].ToString().Trim()
                        }
                    });
                }

                // One call for the whole batch; its boolean alone decides the result code below.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }


        /// <summary>
        /// Inserts role types into TRoleType and roles into TRole as one batch passed to
        /// DapperHelper.DoTransaction. The result is "200" on success and "300" on failure or
        /// exception, with the exception's message returned in that case.
        /// </summary>
        public static String OneSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            string type = "";
            string atype = "";
            string btype = "";
            string gz = "";
            DataTable dt;
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                // Role-type rows are queued first, with code and name only; TRoleType receives no
                // lm_user or lm_date here.
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    Sql = @"insert into TRoleType(roletype_code,roletype_name) 
                            values(@roletype_code,@roletype_name)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            roletype_code = excelTable[0].Rows[i][1].ToString().Trim(),
                            roletype_name = excelTable[0].Rows[i][2].ToString().Trim(),
                        }
                    });
                }

                // Role rows follow: code, name, role-type code and description from columns 1 to
                // 4.
                for (int i = 0; i < excelTable[1].Rows.Count; i++)
                {

                    Sql = @"insert into TRole(role_code,role_name,roletype_code,description,lm_user,lm_date) 
                            values(@role_code,@role_name,@roletype_code,@description,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            role_code = excelTable[1].Rows[i][1].ToString().Trim(),
                            role_name = excelTable[1].Rows[i][2].ToString().Trim(),
                            roletype_code = excelTable[1].Rows[i][3].ToString().Trim(),
                            description = excelTable[1].Rows[i][4].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString(),
                        }
                    });
                }

                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                // An exception's message becomes the returned text.
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }


        /// <summary>
        /// Inserts station rows into TStation as one batch. For each row the workshop name in
        /// column 4 is first turned into an org_code through TOrganization. The batch goes to
        /// DoTransaction, and the result is reported as "200" or "300".
        /// </summary>
        public static String ThreeSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    #region 车间编码:车间编码需要关联车间信息表获取
                    // This lookup also excludes rows whose is_delete is '1'. When nothing matches,
                    // wksp_code is stored as an empty string.
                    string strSql = @"select org_code as code,org_name as name from TOrganization where org_name=@wkshp and description='W' and is_delete<>'1'";
                    // The shared parameters object receives @wkshp anew for each row, replacing
                    // the previous row's value.
                    parameters.Add("@wkshp", excelTable.Rows[i][4].ToString().Trim());
                    DataTable detedt = DapperHelper.selectdata(strSql, parameters);
                    #endregion

                    Sql = @"insert into TStation(code,name,stationtype,wksp_code,line_name,enable,datamark1,datamark2,lm_user,lm_date) 
                            values(@code,@name,@stationtype,@wksp_code,@line_name,@enable,@datamark1,@datamark2,@Operator,@CreateDate)";
                    // The lookups run while the batch is built, before any insert, so they see
                    // only what is already in the database.
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable.Rows[i][1].ToString().Trim(),
                            name = excelTable.Rows[i][2].ToString().Trim(),
                            stationtype = excelTable.Rows[i][3].ToString().Trim(),
                            wksp_code = detedt.Rows.Count > 0 ? detedt.Rows[0]["code"].ToString() : "",
                            line_name = excelTable.Rows[i][5].ToString().Trim(),
                            enable = excelTable.Rows[i][6].ToString().Trim(),
                            datamark1 = excelTable.Rows[i][7].ToString().Trim(),
                            datamark2 = excelTable.Rows[i][8].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // One call submits every station.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts trading partners into TCustomer as one batch. The partner-attribute text in
        /// column 3 selects a code, and the contact, phone and address come from columns 4 to 6.
        /// The result is "200" or "300" from DoTransaction, or the exception message.
        /// </summary>
        public static String FourSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            DataTable dt;
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    // The three code variables are declared inside the loop, so nothing carries
                    // over between rows.
                    string mtype = "";
                    string htype = "";
                    string btype = "";
                    // One of three codes is set from the attribute text: 外购供方 gives WG, 外协供方 gives
                    // WX, 客户 gives KH. Any other text leaves all three empty.
                    switch (excelTable.Rows[i][3].ToString().Trim())
                    {
                        case "外购供方":
                            mtype = "WG";
                            break;
                        case "外协供方":
                            htype = "WX";
                            break;
                        case "客户":
                            btype = "KH";
                            break;
                    }
                    Sql = @"insert into TCustomer(code,name,mtype,conttacts,conttphone,addr,lm_user,lm_date,btype,htype) 
                            values(@code,@name,@mtype,@conttacts,@conttphone,@addr,@Operator,@CreateDate,@btype,@htype)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable.Rows[i][1].ToString().Trim(),
                            name = excelTable.Rows[i][2].ToString().Trim(),
                            mtype = mtype,
                            conttacts = excelTable.Rows[i][4].ToString().Trim(),
                            conttphone = excelTable.Rows[i][5].ToString().Trim(),
                            addr = excelTable.Rows[i][6].ToString().Trim(),
                            CreateDate = DateTime.Now.ToString(),
                            Operator = User,
                            btype = htype,
                            htype = btype
                        }
                    });
                }

                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts warehouses into T_Sec_Stck and then storage locations into T_Sec_Loca as one
        /// batch. The result is "200" or "300" from DoTransaction, or the exception message.
        /// </summary>
        public static String SixOneSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                // Warehouse rows come first in the list, ahead of the locations that refer to
                // them.
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    Sql = @"insert into T_Sec_Stck(code,name,description,lm_user,lm_date) 
                            values(@code,@name,@description,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable[0].Rows[i][1].ToString().Trim(),
                            name = excelTable[0].Rows[i][2].ToString().Trim(),
                            description = excelTable[0].Rows[i][3].ToString().Trim(),
                            CreateDate = DateTime.Now.ToString(),
                            Operator = User
                        }
                    });
                }

                for (int i = 0; i < excelTable[1].Rows.Count; i++)
                {
                    // For locations, column 3 (所属仓库编码) becomes stock_code and column 4 becomes
                    // description.
                    Sql = @"insert into T_Sec_Loca(code,name,description,stock_code,lm_user,lm_date) 
                            values(@code,@name,@description,@stock_code,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable[1].Rows[i][1].ToString().Trim(),
                            name = excelTable[1].Rows[i][2].ToString().Trim(),
                            description = excelTable[1].Rows[i][4].ToString().Trim(),
                            stock_code = excelTable[1].Rows[i][3].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // One call for both tables.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts container rows into TContainer as one batch, with code, name, weight text and
        /// type from columns 1 to 4. The result is "200" or "300", or the exception message.
        /// </summary>
        public static String SevenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    // weight is passed as the trimmed cell text, with no numeric conversion here.
                    Sql = @"insert into TContainer(code,name,weight,containertype,lm_user,lm_date) 
                            values(@code,@name,@weight,@containertype,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable.Rows[i][1].ToString().Trim(),
                            name = excelTable.Rows[i][2].ToString().Trim(),
                            weight = excelTable.Rows[i][3].ToString().Trim(),
                            containertype = excelTable.Rows[i][4].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts material rows into TMateriel_Info as one batch. For each row the unit,
        /// material-type and warehouse names are first resolved to codes. The material type also
        /// supplies stocktype_code from its dict_code. Any name without a match is stored as an
        /// empty code. The result is "200" or "300", or the exception message.
        /// </summary>
        public static String EightSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    #region 主单位、物料类别(及其库存类型)、仓库的编码:按名称获取
                    // Each lookup adds or replaces its own parameter name in the shared parameters
                    // object, so each query binds this row's value.
                    Sql = @"select code from TUom where name=@uomname and is_delete<>'1'";
                    parameters.Add("@uomname", excelTable.Rows[i][4].ToString().Trim());
                    DataTable dt1 = DapperHelper.selectdata(Sql, parameters);

                    // One query returns both the type's code and its dict_code, and the insert
                    // uses both.
                    Sql = @"select code,dict_code from TMateriel_Type where name=@typename and is_delete<>'1'";
                    parameters.Add("@typename", excelTable.Rows[i][7].ToString().Trim());
                    DataTable dt2 = DapperHelper.selectdata(Sql, parameters);

                    Sql = @"select code from T_Sec_Stck where name=@stckname and is_delete<>'1'";
                    parameters.Add("@stckname", excelTable.Rows[i][8].ToString().Trim());
                    DataTable dt3 = DapperHelper.selectdata(Sql, parameters);
                    #endregion

                    // minqty takes column 9 (库存下限) and maxqty takes column 10 (库存上限).
                    Sql = @"insert into TMateriel_Info(partcode,partname,partspec,uom_code,stocktype_code,materieltype_code,stck_code,maxqty,minqty,lm_user,lm_date) 
                            values(@materialcode,@materialname,@materialspec,@uomcode,@stocktypecode,@materialtypecode,@warehousecode,@maxstockqty,@minstockqty,@username,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            materialcode = excelTable.Rows[i][1].ToString().Trim(),
                            materialname = excelTable.Rows[i][2].ToString().Trim(),
                            materialspec = excelTable.Rows[i][3].ToString().Trim(),
                            uomcode = dt1.Rows.Count > 0 ? dt1.Rows[0]["code"].ToString() : "",
                            stocktypecode = dt2.Rows.Count > 0 ? dt2.Rows[0]["dict_code"].ToString() : "",
                            materialtypecode = dt2.Rows.Count > 0 ? dt2.Rows[0]["code"].ToString() : "",
                            warehousecode = dt3.Rows.Count > 0 ? dt3.Rows[0]["code"].ToString() : "",
                            maxstockqty = excelTable.Rows[i][10].ToString().Trim(),
                            minstockqty = excelTable.Rows[i][9].ToString().Trim(),
                            username = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // One call for all materials.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }
        #endregion

        #region 基础数据
        /// <summary>
        /// Inserts device types, device groups and devices, in that order, as one batch. Each
        /// device's workshop name is resolved to org_code and its unit is fixed to 台. The result is
        /// "200" or "300" from DoTransaction, or the exception message.
        /// </summary>
        public static String NineSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            bool isSueecss;
            DataTable dt;
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                // Uses the three-table reader, as Nine and NineData do, so indexes 0 to 2 mean the
                // same sheets.
                excelTable = ImportExcel.ExcelToThreeTableList(FileCode);

                // Types first, then groups, then devices, so inside the batch a type precedes
                // groups of that type and a group precedes its devices.
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    Sql = @"insert into TEqpType(code,name,lm_user,lm_date,remark) 
                            values(@code,@name,@lm_user,@lm_date,@remark)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable[0].Rows[i][1].ToString().Trim(),
                            name = excelTable[0].Rows[i][2].ToString().Trim(),
                            lm_user = User,
                            lm_date = DateTime.Now.ToString(),
                            remark = excelTable[0].Rows[i][3].ToString().Trim()
                        }
                    });
                }

                for (int i = 0; i < excelTable[1].Rows.Count; i++)
                {
                    // Group rows: column 3 is the type code stored as eqptype_code and column 4
                    // the remark.
                    Sql = @"insert into TEqpGroup(code,name,lm_user,lm_date,remark,eqptype_code) 
                            values(@code,@name,@lm_user,@lm_date,@remark,@eqptype_code)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable[1].Rows[i][1].ToString().Trim(),
                            name = excelTable[1].Rows[i][2].ToString().Trim(),
                            lm_user = User,
                            lm_date = DateTime.Now.ToString(),
                            remark = excelTable[1].Rows[i][4].ToString().Trim(),
                            eqptype_code = excelTable[1].Rows[i][3].ToString().Trim()
                        }
                    });
                }

                for (int i = 0; i < excelTable[2].Rows.Count; i++)
                {

                    #region 车间编码:车间编码需要关联车间信息表获取
                    // Same workshop lookup as in ThreeSubmit. When it finds nothing, the device's
                    // wksp_code is stored empty.
                    string strSql = @"select org_code as code,org_name as name from TOrganization where org_name=@wkshp and description='W' and is_delete<>'1'";
                    parameters.Add("@wkshp", excelTable[2].Rows[i][6].ToString());
                    DataTable detedt = DapperHelper.selectdata(strSql, parameters);
                    #endregion

                    // Device columns: 1 code, 2 name, 3 type, 4 group, 5 input date, 7 status, 8
                    // operation ratio.
                    Sql = @"insert into TEqpInfo(code,name,eqptype_code,eqpgroup_code,wksp_code,input_date,operation_ration,enable,opc_uom,lm_user,lm_date) 
                            values(@devicecode,@devicename,@devicetype,@devicegroup,@workshop,@importdate,@ratio,@status,@uom,@lm_user,@lm_date)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            devicecode = excelTable[2].Rows[i][1].ToString().Trim(),
                            devicename = excelTable[2].Rows[i][2].ToString().Trim(),
                            devicetype = excelTable[2].Rows[i][3].ToString().Trim(),
                            devicegroup = excelTable[2].Rows[i][4].ToString().Trim(),
                            workshop = detedt.Rows.Count > 0 ? detedt.Rows[0]["code"].ToString() : "",
                            importdate = excelTable[2].Rows[i][5].ToString().Trim(),
                            ratio = excelTable[2].Rows[i][8].ToString().Trim(),
                            status = excelTable[2].Rows[i][7].ToString().Trim(),
                            uom = "台",
                            lm_user = User,
                            lm_date = DateTime.Now.ToString()
                        }
                    });
                }

                // One call for all three tables.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }


            return message;
        }

        /// <summary>
        /// Inserts device check items into TEqpchk_Item as one batch. The cycle text and the scan
        /// flag are turned into one-letter codes. The result is "200" or "300", or the exception
        /// message.
        /// </summary>
        public static String TenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    #region 点检周期
                    // cycle and isscan are reset for each row, so an unrecognised value gives an
                    // empty string instead of the previous row's value.
                    string cycle = "";
                    string isscan = "";
                    // Cycle mapping: 年 to Y, 季 to S, 月 to M, 周 to W, 日 to D; any other text leaves
                    // cycle empty.
                    switch (excelTable.Rows[i][3].ToString().Trim())
                    {
                        case "年":
                            cycle = "Y";
                            break;
                        case "季":
                            cycle = "S";
                            break;
                        case "月":
                            cycle = "M";
                            break;
                        case "周":
                            cycle = "W";
                            break;
                        case "日":
                            cycle = "D";
                            break;
                        default:

                            break;
                    }

                    // 是 gives Y, 否 gives N, anything else leaves isscan empty.
                    switch (excelTable.Rows[i][4].ToString().Trim())
                    {
                        case "是":
                            isscan = "Y";
                            break;
                        case "否":
                            isscan = "N";
                            break;
                        default:

                            break;
                    }
                    #endregion

                    // Column 5 (点检项目要求) becomes description.
                    Sql = @"insert into TEqpchk_Item(code,name,description,isscan,cycle,lm_user,lm_date) 
                            values(@code,@name,@descr,@isscan,@cycle,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable.Rows[i][1].ToString().Trim(),
                            name = excelTable.Rows[i][2].ToString().Trim(),
                            descr = excelTable.Rows[i][5].ToString().Trim(),
                            isscan = isscan,
                            cycle = cycle,
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }
                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts check standards from the second table into TEqpchk_Main. Under each standard it
        /// inserts one TEqpchk_Deta row for every check item in the first table. Two standards and
        /// three items give 2 main rows and 6 detail rows, 8 statements. The result is "200" or
        /// "300" from DoTransaction, or the exception message.
        /// </summary>
        public static String TwentyTwoSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                //第二个sheet的每个点检标准,都含第一个sheet的点检项目
                for (int k = 0; k < excelTable[1].Rows.Count; k++)
                {
                    // Each standard's main row is queued before its detail rows, so a standard's
                    // details follow it in the batch. iscontr is fixed to Y.
                    Sql = @"insert into TEqpchk_Main(code,name,description,iscontr,lm_user,lm_date) values(@code,@name,@descr,@iscontr,@lm_user,@lm_date)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable[1].Rows[k][1].ToString().Trim(),
                            name = excelTable[1].Rows[k][2].ToString().Trim(),
                            descr = excelTable[1].Rows[k][3].ToString().Trim(),
                            iscontr = "Y",
                            lm_user = User,
                            lm_date = DateTime.Now.ToString()
                        }
                    });

                    // The inner loop walks the whole item table again for every standard,
                    // repeating the same cycle and scan mapping each time.
                    for (int i = 0; i < excelTable[0].Rows.Count; i++)
                    {
                        #region 点检周期
                        string cycle = "";
                        string isscan = "";
                        // Same cycle mapping as in TenSubmit: 年 Y, 季 S, 月 M, 周 W, 日 D, anything
                        // else empty.
                        switch (excelTable[0].Rows[i][3].ToString().Trim())
                        {
                            case "年":
                                cycle = "Y";
                                break;
                            case "季":
                                cycle = "S";
                                break;
                            case "月":
                                cycle = "M";
                                break;
                            case "周":
                                cycle = "W";
                                break;
                            case "日":
                                cycle = "D";
                                break;
                            default:

                                break;
                        }

                        switch (excelTable[0].Rows[i][4].ToString().Trim())
                        {
                            case "是":
                                isscan = "Y";
                                break;
                            case "否":
                                isscan = "N";
                                break;
                            default:

                                break;
                        }
                        #endregion

                        Sql = @"insert TEqpchk_Deta (seq,code,name,eqpchk_main_code,cycle,chkdesc,isscan,lm_user,lm_date) 
                                values(@checkitem_seq,@checkitem_code,@checkitem_name,@code,@cycle,@chkdesc,@isscan,@lm_user,@lm_date)";
                        // checkitem_seq converts the item's 序号 with Convert.ToInt32. A blank or
                        // non-numeric cell throws, and the catch turns that into StuCode "300".
                        list.Add(new
                        {
                            sql = Sql,
                            parameters = new
                            {
                                checkitem_seq = Convert.ToInt32(excelTable[0].Rows[i][0].ToString().Trim()),
                                checkitem_code = excelTable[0].Rows[i][1].ToString().Trim(),
                                checkitem_name = excelTable[0].Rows[i][2].ToString().Trim(),
                                code = excelTable[1].Rows[k][1].ToString().Trim(),
                                cycle = cycle,
                                chkdesc = excelTable[0].Rows[i][5].ToString().Trim(),
                                isscan = isscan,
                                lm_user = User,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                }

                // One call for all standards and details.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts maintenance items into TEqpmai_Item as one batch. The scan flag comes from
        /// column 3, the description from column 4, and cycle is always stored empty. The result is
        /// "200" or "300", or the exception message.
        /// </summary>
        public static String ElevenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    string cycle = "";
                    string isscan = "";
                    // 是 gives Y, 否 gives N, anything else leaves isscan empty.
                    switch (excelTable.Rows[i][3].ToString().Trim())
                    {
                        case "是":
                            isscan = "Y";
                            break;
                        case "否":
                            isscan = "N";
                            break;
                        default:

                            break;
                    }
                    Sql = @"insert into TEqpmai_Item(code,name,description,isscan,cycle,lm_user,lm_date) 
                            values(@code,@name,@descr,@isscan,@cycle,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable.Rows[i][1].ToString().Trim(),
                            name = excelTable.Rows[i][2].ToString().Trim(),
                            descr = excelTable.Rows[i][4].ToString().Trim(),
                            isscan = isscan,
                            cycle = "",
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts maintenance standards from the second table into TEqpmai_Main. Under each
        /// standard it inserts one TEqpmai_Deta row for every item in the first table, so standards
        /// × items detail rows are queued. The result is "200" or "300", or the exception message.
        /// </summary>
        public static String TwentyThreeSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                //第二个sheet的每个保养标准,都含第一个sheet的保养项目
                for (int k = 0; k < excelTable[1].Rows.Count; k++)
                {
                    // Standard columns: 1 code, 2 name, 3 stored as main_cycle, 4 description.
                    Sql = @"insert into TEqpmai_Main(code,name,description,main_cycle,lm_user,lm_date) values(@code,@name,@descr,@main_cycle,@lm_user,@lm_date)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable[1].Rows[k][1].ToString().Trim(),
                            name = excelTable[1].Rows[k][2].ToString().Trim(),
                            main_cycle = excelTable[1].Rows[k][3].ToString().Trim(),
                            descr = excelTable[1].Rows[k][4].ToString().Trim(),
                            lm_user = User,
                            lm_date = DateTime.Now.ToString()
                        }
                    });

                    // Every item in the first table is copied under the current standard, in table
                    // order.
                    for (int i = 0; i < excelTable[0].Rows.Count; i++)
                    {
                        string isscan = "";
                        switch (excelTable[0].Rows[i][3].ToString().Trim())
                        {
                            case "是":
                                isscan = "Y";
                                break;
                            case "否":
                                isscan = "N";
                                break;
                            default:

                                break;
                        }
                        // The detail row links to its standard through eapmai_code, set to the
                        // standard code from column 1.
                        Sql = @"insert TEqpmai_Deta (seq,code,name,eapmai_code,chk_desc,isscan,lm_user,lm_date) 
                                values(@repairitem_seq,@repairitem_code,@repairitem_name,@code,@chk_desc,@isscan,@lm_user,@lm_date)";
                        list.Add(new
                        {
                            sql = Sql,
                            parameters = new
                            {
                                repairitem_seq = Convert.ToInt32(excelTable[0].Rows[i][0].ToString().Trim()),
                                repairitem_code = excelTable[0].Rows[i][1].ToString().Trim(),
                                repairitem_name = excelTable[0].Rows[i][2].ToString().Trim(),
                                code = excelTable[1].Rows[k][1].ToString().Trim(),
                                chk_desc = excelTable[0].Rows[i][4].ToString().Trim(),
                                isscan = isscan,
                                lm_user = User,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                }

                // One call for all standards and details.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts tooling rows into TTool as one batch. Type, cavity count, life count and status
        /// come from columns 3 to 6 as text. The result is "200" or "300", or the exception
        /// message.
        /// </summary>
        public static String TwelveSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    Sql = @"insert into TTool(code,name,tooltype,cavity_qty,life_qty,enable,lm_user,lm_date) 
                            values(@code,@name,@tooltype,@cavity_qty,@life_qty,@enable,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable.Rows[i][1].ToString().Trim(),
                            name = excelTable.Rows[i][2].ToString().Trim(),
                            tooltype = excelTable.Rows[i][3].ToString().Trim(),
                            cavity_qty = excelTable.Rows[i][4].ToString().Trim(),
                            life_qty = excelTable.Rows[i][5].ToString().Trim(),
                            enable = excelTable.Rows[i][6].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts tooling check standards into TToolchk_Main and their parts into TToolchk_Deta as
        /// one batch. Standards are queued first, then all parts. A part links to its standard
        /// through the standard code text in its column 1. The result is "200" or "300", or the
        /// exception message.
        /// </summary>
        public static String ThirteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    Sql = @"insert into TToolchk_Main(code,name,lm_user,lm_date) 
                            values(@code,@name,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable[0].Rows[i][1].ToString().Trim(),
                            name = excelTable[0].Rows[i][2].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // Part rows: 3 sequence, 4 barcode, 5 name, 6 requirement, 7 cycle.
                for (int i = 0; i < excelTable[1].Rows.Count; i++)
                {
                    Sql = @"insert into TToolchk_Deta(seq,code,name,toolchk_main_code,chkdesc,cycle,lm_user,lm_date) 
                            values(@seq,@code,@name,@toolchk_main_code,@chkdesc,@cycle,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            seq = Convert.ToInt32(excelTable[1].Rows[i][3].ToString().Trim()),
                            code = excelTable[1].Rows[i][4].ToString().Trim(),
                            name = excelTable[1].Rows[i][5].ToString().Trim(),
                            toolchk_main_code = excelTable[1].Rows[i][1].ToString().Trim(),
                            chkdesc = excelTable[1].Rows[i][6].ToString().Trim(),
                            cycle = excelTable[1].Rows[i][7].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // One call for all standards and parts.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts tooling maintenance standards into TToolmai_Main and their parts into
        /// TToolmai_Deta as one batch. Standards come first, then parts, linked by the standard
        /// code in each part's column 1. Column 7 becomes mai_grade. The result is "200" or "300",
        /// or the exception message.
        /// </summary>
        public static String FourteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    Sql = @"insert into TToolmai_Main(code,name,lm_user,lm_date) 
                            values(@code,@name,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable[0].Rows[i][1].ToString().Trim(),
                            name = excelTable[0].Rows[i][2].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                for (int i = 0; i < excelTable[1].Rows.Count; i++)
                {
                    Sql = @"insert into TToolmai_Deta(seq,code,name,toolmai_main_code,chk_desc,mai_grade,lm_user,lm_date) 
                            values(@seq,@code,@name,@toolmai_main_code,@chk_desc,@mai_grade,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            seq = Convert.ToInt32(excelTable[1].Rows[i][3].ToString().Trim()),
                            code = excelTable[1].Rows[i][4].ToString().Trim(),
                            name = excelTable[1].Rows[i][5].ToString().Trim(),
                            toolmai_main_code = excelTable[1].Rows[i][1].ToString().Trim(),
                            chk_desc = excelTable[1].Rows[i][6].ToString().Trim(),
                            mai_grade = excelTable[1].Rows[i][7].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts process steps into TStep as one batch. Column 3 gives enable Y only for the
        /// exact text 启用, otherwise N. The result is "200" or "300", or the exception message.
        /// </summary>
        public static String FifteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    Sql = @"insert into TStep(stepcode,stepname,enable,lm_user,lm_date) 
                            values(@stepcode,@stepname,@enable,@username,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            stepcode = excelTable.Rows[i][1].ToString().Trim(),
                            stepname = excelTable.Rows[i][2].ToString().Trim(),
                            enable = excelTable.Rows[i][3].ToString().Trim() == "启用" ? "Y" : "N",
                            username = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // One call for all steps.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Builds routes from two tables as one batch. For each route row it queues the TFlw_Rout
        /// row, whose name is set to the route code. When a material is given, it links the
        /// material to the route in TMateriel_Route and sets that material's proute_id to Y. It
        /// then queues the route's step rows from the second table with first-step and last-step
        /// flags. The result is "200" or "300", or the exception message.
        /// </summary>
        public static String SixteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    // The route code from column 1 is used as both code and name, and as the key
                    // that finds its steps.
                    string routecode = excelTable[0].Rows[i][1].ToString().Trim();
                    #region  新增工艺路线主表
                    Sql = @"insert into TFlw_Rout(code,name,enable,lm_user,lm_date) values(@code,@name,@enable,@lm_user,@lm_date)";
                    list.Add(new { sql = Sql, parameters = new { code = routecode, name = routecode, enable = "Y", lm_user = User, lm_date = DateTime.Now.ToString() } });
                    #endregion

                    #region 物料关联工艺路线
                    // A blank material cell skips both the link row and the proute_id update.
                    if (excelTable[0].Rows[i][2].ToString().Trim() != "")
                    {
                        Sql = @"insert into TMateriel_Route(materiel_code,route_code,lm_user,lm_date) values(@materiel_code,@route_code,@lm_user,@lm_date)";
                        list.Add(new { sql = Sql, parameters = new { materiel_code = excelTable[0].Rows[i][2].ToString().Trim(), route_code = routecode, lm_user = User, lm_date = DateTime.Now.ToString() } });
                        Sql = @"update TMateriel_Info set proute_id='Y' where partcode=@partcode";
                        list.Add(new { sql = Sql, parameters = new { partcode = excelTable[0].Rows[i][2].ToString().Trim() } });
                    }
                    #endregion

                    #region 新增工艺路线子表
                    // Step rows whose column 1 equals this route code, in table order. A step row
                    // whose route appears in no route row is never inserted.
                    List<DataRow> steps = excelTable[1].AsEnumerable().Where(r => r[1].ToString().Trim() == routecode).ToList();
                    for (int j = 0; j < steps.Count; j++)
                    {
                        // Both flags default to N for each step.
                        string by = "N";
                        string bn = "N";
                        // first_choke is Y for the step numbered 1, and last_choke is Y for the
                        // step whose number equals the route's step count. This expects numbers
                        // running 1 to n: with steps 1, 2, 3, step 1 is first and step 3 is last,
                        // while steps 10, 20, 30 give no last step.
                        if (steps[j][2].ToString().Trim() == "1")
                        {
                            by = "Y";
                        }
                        else if (Convert.ToInt32(steps[j][2].ToString().Trim()) == steps.Count)
                        {
                            bn = "Y";
                        }
                        // seq is converted with Convert.ToInt32, so a non-numeric sequence throws
                        // into the catch; column 3 is the step code.
                        Sql = @"insert TFlw_Rtdt (rout_code,seq,step_code,first_choke,last_choke,lm_user,lm_date) values(@rout_code,@seq,@step_code,@first_choke,@last_choke,@lm_user,@lm_date)";
                        list.Add(new { sql = Sql, parameters = new { rout_code = routecode, seq = Convert.ToInt32(steps[j][2].ToString().Trim()), step_code = steps[j][3].ToString().Trim(), first_choke = by, last_choke = bn, lm_user = User, lm_date = DateTime.Now.ToString() } });
                    }
                    #endregion
                }

                // One call for routes, links, updates and steps.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Stores piece rates and cycle times per product, route, step and device. For each row the
        /// four names are turned into codes, and the device also supplies its workshop code. An
        /// existing TPrteEqp_Stad row for the same four codes gets an update queued; otherwise an
        /// insert is queued. The result is "200" or "300" from DoTransaction, or the exception
        /// message.
        /// </summary>
        public static String TwentyFourSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    // The codes are reset for each row and stay empty when a lookup finds nothing.
                    string partcode = "";
                    string routecode = "";
                    string stepcode = "";
                    string eqpcode = "";
                    string wkspcode = "";

                    // Name-to-code lookups take the first returned row, the same name matching
                    // that TwentyFourData checked.
                    Sql = @"select partcode from TMateriel_Info 
                        where partname=@partname";
                    parameters.Add("@partname", excelTable.Rows[i][1].ToString().Trim());
                    DataTable dt = DapperHelper.selectdata(Sql, parameters);
                    if (dt.Rows.Count > 0)
                    {
                        partcode = dt.Rows[0]["partcode"].ToString();
                    }
                    else
                    {
                        // On a miss, StuCode and message receive a text naming the unknown value,
                        // and the loop goes on; the DoTransaction result below sets both again.
                        StuCode = "产品名称：【" + excelTable.Rows[i][1].ToString().Trim() + "】对应编码不存在！";
                        message = "导入失败！";
                    }

                    Sql = @"select code from TFlw_Rout 
                        where name=@routename";
                    parameters.Add("@routename", excelTable.Rows[i][2].ToString().Trim());
                    DataTable dt1 = DapperHelper.selectdata(Sql, parameters);
                    if (dt1.Rows.Count > 0)
                    {
                        routecode = dt1.Rows[0]["code"].ToString();
                    }
                    else
                    {
                        StuCode = "工艺路线名称：【" + excelTable.Rows[i][2].ToString().Trim() + "】对应编码不存在！";
                        message = "导入失败！";
                    }

                    Sql = @"select stepcode from TStep 
                        where stepname=@stepname";
                    parameters.Add("@stepname", excelTable.Rows[i][3].ToString().Trim());
                    DataTable dt2 = DapperHelper.selectdata(Sql, parameters);
                    if (dt2.Rows.Count > 0)
                    {
                        stepcode = dt2.Rows[0]["stepcode"].ToString();
                    }
                    else
                    {
                        StuCode = "工序名称：【" + excelTable.Rows[i][3].ToString().Trim() + "】对应编码不存在！";
                        message = "导入失败！";
                    }

                    Sql = @"select code from TEqpInfo 
                        where name=@eqpname";
                    parameters.Add("@eqpname", excelTable.Rows[i][4].ToString().Trim());
                    DataTable dt3 = DapperHelper.selectdata(Sql, parameters);
                    if (dt3.Rows.Count > 0)
                    {
                        eqpcode = dt3.Rows[0]["code"].ToString();
                    }
                    else
                    {
                        StuCode = "设备名称：【" + excelTable.Rows[i][4].ToString().Trim() + "】对应编码不存在！";
                        message = "导入失败！";
                    }

                    // A second lookup on the same device name reads its wksp_code, which is used
                    // only when a new row is inserted.
                    Sql = @"select wksp_code from TEqpInfo 
                        where name=@eqpname";
                    parameters.Add("@eqpname", excelTable.Rows[i][4].ToString().Trim());
                    DataTable dt4 = DapperHelper.selectdata(Sql, parameters);
                    if (dt4.Rows.Count > 0)
                    {
                        wkspcode = dt4.Rows[0]["wksp_code"].ToString();
                    }
                    else
                    {
                        StuCode = "设备名称：【" + excelTable.Rows[i][4].ToString().Trim() + "】对应车间编码不存在！";
                        message = "导入失败！";
                    }

                    // The existence check uses the four resolved codes. It reads the table as it
                    // is before the batch runs, so it does not see rows queued earlier in this
                    // same list.
                    Sql = @"select *  from TPrteEqp_Stad
                        where materiel_code=@partcode and route_code=@routecode and step_code=@stepcode and eqp_code=@eqpcode";
                    parameters.Add("@partcode", partcode);
                    parameters.Add("@routecode", routecode);
                    parameters.Add("@stepcode", stepcode);
                    parameters.Add("@eqpcode", eqpcode);
                    DataTable dt5 = DapperHelper.selectdata(Sql, parameters);
                    if (dt5.Rows.Count > 0)
                    {
                        // An update keeps the stored wkspcode and rewrites the four values,
                        // lm_user and lm_date.
                        Sql = @"update TPrteEqp_Stad set stand_value=@stand_value,eqp_value=@eqp_value,cavity_qty=@cavity_qty,unprice=@unprice,lm_user=@username,lm_date=@userdate
                            where materiel_code=@partcode and route_code=@routecode and step_code=@stepcode and eqp_code=@eqpcode ";
                        list.Add(new
                        {
                            sql = Sql,
                            parameters = new
                            {
                                partcode = partcode,
                                routecode = routecode,
                                stepcode = stepcode,
                                eqpcode = eqpcode,
                                stand_value = excelTable.Rows[i][7].ToString().Trim(),
                                unprice = excelTable.Rows[i][5].ToString().Trim(),
                                cavity_qty = excelTable.Rows[i][8].ToString().Trim(),
                                eqp_value = excelTable.Rows[i][6].ToString().Trim(),
                                username = User,
                                userdate = DateTime.Now.ToString()
                            }
                        });
                    }
                    else
                    {
                        // An insert also records the device's workshop code found above.
                        Sql = @"insert into TPrteEqp_Stad(materiel_code,eqp_code,stand_value,route_code,unprice,eqp_value,cavity_qty,wkspcode,lm_user,lm_date,step_code) 
                              values(@partcode,@eqpcode,@stand_value,@routecode,@unprice,@eqp_value,@cavity_qty,@wkspcode,@username,@userdate,@stepcode)";
                        list.Add(new
                        {
                            sql = Sql,
                            parameters = new
                            {
                                partcode = partcode,
                                routecode = routecode,
                                stepcode = stepcode,
                                eqpcode = eqpcode,
                                stand_value = excelTable.Rows[i][7].ToString().Trim(),
                                unprice = excelTable.Rows[i][5].ToString().Trim(),
                                cavity_qty = excelTable.Rows[i][8].ToString().Trim(),
                                eqp_value = excelTable.Rows[i][6].ToString().Trim(),
                                wkspcode = wkspcode,
                                username = User,
                                userdate = DateTime.Now.ToString()
                            }
                        });
                    }
                }

                // One call for every update and insert.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts inspection standards and their items as one batch. For each standard row it
        /// queues the TStepCheckStandard row, then one TStepCheckStandardSub row for each item
        /// whose 主表序列号 equals that standard's 序号. The result is "200" or "300", or the exception
        /// message.
        /// </summary>
        public static String SeventeenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    //标准编码:物料编码_工序编码_检验类型,标准名称:物料名称_工序名称_检验类型
                    string code = excelTable[0].Rows[i][1].ToString().Trim() + "_" + excelTable[0].Rows[i][5].ToString().Trim() + "_" + excelTable[0].Rows[i][3].ToString().Trim();
                    // name joins material name, step name and inspection type (columns 2, 6 and 3)
                    // in the same underscore pattern as the code.
                    Sql = @"insert into TStepCheckStandard(code,name,lm_user,lm_date) values(@code,@name,@lm_user,@lm_date)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = code,
                            name = excelTable[0].Rows[i][2].ToString().Trim() + "_" + excelTable[0].Rows[i][6].ToString().Trim() + "_" + excelTable[0].Rows[i][3].ToString().Trim(),
                            lm_user = User,
                            lm_date = DateTime.Now.ToString()
                        }
                    });

                    // Items are matched to this standard by comparing item column 1 with the
                    // standard's column 0 as trimmed text. Items that match no standard are not
                    // inserted.
                    List<DataRow> items = excelTable[1].AsEnumerable().Where(r => r[1].ToString().Trim() == excelTable[0].Rows[i][0].ToString().Trim()).ToList();
                    for (int j = 0; j < items.Count; j++)
                    {
                        // Only the sequence (column 2), item code (column 3) and requirement
                        // (column 6) of each item are stored; the other item columns are not.
                        Sql = @"insert TStepCheckStandardSub (stepstaned_code,stepcheckitem_seq,stepcheckitem_code,stepcheckitem_desc,lm_user,lm_date) 
                                values(@stepstaned_code,@stepcheckitem_seq,@stepcheckitem_code,@stepcheckitem_desc,@lm_user,@lm_date)";
                        list.Add(new
                        {
                            sql = Sql,
                            parameters = new
                            {
                                stepstaned_code = code,
                                stepcheckitem_seq = Convert.ToInt32(items[j][2].ToString().Trim()),
                                stepcheckitem_code = items[j][3].ToString().Trim(),
                                stepcheckitem_desc = items[j][6].ToString().Trim(),
                                lm_user = User,
                                lm_date = DateTime.Now.ToString()
                            }
                        });
                    }
                }

                // One call for all standards and items.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts defect rows into TDefect as one batch, with code, name and description from
        /// columns 1 to 3. The result is "200" or "300", or the exception message.
        /// </summary>
        public static String EighteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            DataTable dt;
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    Sql = @"insert into TDefect(code,name,descr,lm_user,lm_date) 
                            values(@code,@name,@descr,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            code = excelTable.Rows[i][1].ToString().Trim(),
                            name = excelTable.Rows[i][2].ToString().Trim(),
                            descr = excelTable.Rows[i][3].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts orders into TKimp_Ewo as one batch. Each order gets status NEW and relse_qty 0,
        /// the ERP order number from column 6 as wo, the product code from column 1, and the
        /// quantity and due date as text. The result is "200" or "300", or the exception message.
        /// </summary>
        public static String NineteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    // The product name and specification columns are not stored; only the product
                    // code is.
                    Sql = @"insert into TKimp_Ewo(status,wo,materiel_code,qty,relse_qty,planenddate,createuser,createdate) 
                            values(@status,@wo,@materiel_code,@qty,@relse_qty,@planenddate,@createuser,@createdate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            status = "NEW",
                            wo = excelTable.Rows[i][6].ToString().Trim(),
                            materiel_code = excelTable.Rows[i][1].ToString().Trim(),
                            qty = excelTable.Rows[i][4].ToString().Trim(),
                            relse_qty = 0,
                            planenddate = excelTable.Rows[i][5].ToString().Trim(),
                            createuser = User,
                            createdate = DateTime.Now.ToString()
                        }
                    });
                }

                // One call for all orders.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts stock rows into mes_tk_wms_stock as one batch. Columns 1, 2 and 4 to 9 map to
        /// location, part number, flow card, container, barcode, lot, supplier and quantity; the
        /// material-name column 3 is not stored. The result is "200" or "300", or the exception
        /// message.
        /// </summary>
        public static String TwentySubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                DataTable excelTable = new DataTable();
                excelTable = ImportExcel.ExcelToTable(FileCode);
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    // These are the rows getSamePNofTote reads later, so the qty and tote_id
                    // written here decide which parts a container accepts afterwards.
                    Sql = @"insert into mes_tk_wms_stock(location_code,part_number,flow_card,tote_id,barcode,lot_no,supplier_name,qty,lm_user,lm_date) 
                            values(@location_code,@part_number,@flow_card,@tote_id,@barcode,@lot_no,@supplier_name,@qty,@Operator,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            location_code = excelTable.Rows[i][1].ToString().Trim(),
                            part_number = excelTable.Rows[i][2].ToString().Trim(),
                            flow_card = excelTable.Rows[i][4].ToString().Trim(),
                            tote_id = excelTable.Rows[i][5].ToString().Trim(),
                            barcode = excelTable.Rows[i][6].ToString().Trim(),
                            lot_no = excelTable.Rows[i][7].ToString().Trim(),
                            supplier_name = excelTable.Rows[i][8].ToString().Trim(),
                            qty = excelTable.Rows[i][9].ToString().Trim(),
                            Operator = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });
                }

                // The batch result decides StuCode.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        /// <summary>
        /// Inserts BOM parents into TBom_Main and their components into TBom_Deta as one batch.
        /// Components are matched to a parent through 主表序列号 equal to the parent's 序号. Each
        /// component gets its sequence from its order in the file and a total quantity of base × (1
        /// + loss% / 100). The result is "200" or "300", or the exception message.
        /// </summary>
        public static String TwentyOneSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            string Sql = "";
            List<object> list = new List<object>();
            DynamicParameters parameters = new DynamicParameters();
            try
            {
                list.Clear();
                List<DataTable> excelTable = new List<DataTable>();
                excelTable = ImportExcel.ExcelToTableList(FileCode);
                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    // The parent code and version are kept because the component inserts use them
                    // to find the parent's id.
                    string materiel_code = excelTable[0].Rows[i][1].ToString().Trim();
                    string version = excelTable[0].Rows[i][5].ToString().Trim();
                    // status is Y only for the exact text 启用 in column 4.
                    Sql = @"insert into TBom_Main(materiel_code,quantity,status,version,lm_user,lm_date) 
                            values(@materiel_code,@quantity,@status,@version,@username,@CreateDate)";
                    list.Add(new
                    {
                        sql = Sql,
                        parameters = new
                        {
                            materiel_code = materiel_code,
                            quantity = excelTable[0].Rows[i][3].ToString().Trim(),
                            status = excelTable[0].Rows[i][4].ToString().Trim() == "启用" ? "Y" : "N",
                            version = version,
                            username = User,
                            CreateDate = DateTime.Now.ToString()
                        }
                    });

                    //子件:主表序列号对应母件的序号,子表m_id取刚新增的母件id
                    List<DataRow> subs = excelTable[1].AsEnumerable().Where(r => r[1].ToString().Trim() == excelTable[0].Rows[i][0].ToString().Trim()).ToList();
                    // seq is j + 1 in file order among this parent's components, not a value read
                    // from the sheet.
                    for (int j = 0; j < subs.Count; j++)
                    {
                        // Convert.ToDecimal uses the current culture. A blank or non-numeric base
                        // quantity throws, and the catch reports it as "300".
                        decimal base_quantity = Convert.ToDecimal(subs[j][5].ToString().Trim());
                        // A blank loss rate counts as 0; any other value must convert to decimal.
                        decimal loss_quantity = subs[j][6].ToString().Trim() == "" ? 0 : Convert.ToDecimal(subs[j][6].ToString().Trim());
                        // INSERT … SELECT takes m_id from TBom_Main by parent code and version. It
                        // depends on the parent insert queued earlier in the same list having run
                        // first, and it inserts one row for each matching parent row.
                        Sql = @"insert into TBom_Deta(m_id,seq,smateriel_code,base_quantity,loss_quantity,total_quantity,pn_type) 
                            select id,@seq,@smateriel_code,@base_quantity,@loss_quantity,@total_quantity,@pn_type from TBom_Main where materiel_code=@materiel_code and version=@version";
                        list.Add(new
                        {
                            sql = Sql,
                            parameters = new
                            {
                                seq = j + 1,
                                smateriel_code = subs[j][2].ToString().Trim(),
                                base_quantity = base_quantity,
                                loss_quantity = loss_quantity,
                                total_quantity = base_quantity * (1 + loss_quantity / 100),
                                pn_type = subs[j][7].ToString().Trim(),
                                materiel_code = materiel_code,
                                version = version
                            }
                        });
                    }
                }

                // One call for all parents and components.
                bool flag = DapperHelper.DoTransaction(list);
                if (flag)
                {
                    StuCode = "200";
                    message = "导入成功！";
                }
                else
                {
                    StuCode = "300";
                    message = "导入失败！";
                }
            }
            catch (Exception e)
            {
                // An exception's message, for example from a decimal or int conversion, becomes
                // the returned text.
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }
        #endregion
    }
}
