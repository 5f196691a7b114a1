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
        public static String Two(string FileCode, out string code)
        {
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
                message = "用户班组模板不符合规范,请检查列名字段数";
                return message;
            }
            if (excelTable[1].Columns.Count != 10)
            {
                code = "300";
                message = "用户清单模板不符合规范,请检查列名字段数";
                return message;
            }


            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "用户班组模板：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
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
            if (excelTable[1].Columns[7].ColumnName != "组织编码")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第8列应为{组织编码}";
                return message;
            }
            if (excelTable[1].Columns[8].ColumnName != "工资类型")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第9列应为{工资类型}";
                return message;
            }
            if (excelTable[1].Columns[9].ColumnName != "用户组编码")
            {
                code = "300";
                message = "用户清单模板：表头信息不符合规范,第10列应为{用户组编码}";
                return message;
            }

            code = "200";
            message = "模板检验通过";
            return message;
        }
        /// <summary>
        /// 用户角色类型
        /// </summary>
        public static String One(string FileCode, out string code)
        {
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


            if (excelTable[0].Columns[0].ColumnName != "序号")
            {
                code = "300";
                message = "角色类型模板：表头信息不符合规范,第1列应为{序号}";
                return message;
            }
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

            code = "200";
            message = "模板检验通过";
            return message;
        }


        /// <summary>
        /// 工位清单
        /// </summary>
        public static String Three(string FileCode, out string code)
        {
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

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
                    if (excelTable.Columns[1].ColumnName != "工位编号(唯一)")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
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
            return message;
        }
        #endregion

        #region SAP导入准备工作
        public static String Four(string FileCode, out string code)
        {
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

            if (excelTable[0].Columns.Count != 7)
            {
                code = "300";
                message = "往来单位模板不符合规范,请检查列名字段数";
                return message;
            }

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
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String SixOne(string FileCode, out string code)
        {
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
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String Seven(string FileCode, out string code)
        {
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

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
                        if (excelTable.Columns[2].ColumnName != "容器名称（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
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
                                    code = "200";
                                    message = "模板检验通过";
                                }
                            }
                        }
                    }
                }
            }

            return message;
        }

        public static String Eight(string FileCode, out string code)
        {
            string message = "";
            code = "";
            DataTable excelTable = new DataTable();
            excelTable = ImportExcel.ExcelToTable(FileCode);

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
                                        if (excelTable.Columns[6].ColumnName != "辅/主")
                                        {
                                            code = "300";
                                            message = "模板不符合规范,请检查列名";
                                        }
                                        else
                                        {
                                            if (excelTable.Columns[7].ColumnName != "物料类别")
                                            {
                                                code = "300";
                                                message = "模板不符合规范,请检查列名";
                                            }
                                            else
                                            {
                                                if (excelTable.Columns[8].ColumnName != "仓库名称")
                                                {
                                                    code = "300";
                                                    message = "模板不符合规范,请检查列名";
                                                }
                                                else
                                                {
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
            string message = "";
            code = "";
            List<DataTable> excelTable = new List<DataTable>();
            excelTable = ImportExcel.ExcelToThreeTableList(FileCode);

            if (excelTable.Count != 6)
            {
                code = "300";
                message = "导入模板不符合规范,请检查Sheet数";
            }
            else
            {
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
                                                                                    if (excelTable[2].Columns[5].ColumnName != "投入日期")
                                                                                    {
                                                                                        code = "300";
                                                                                        message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{投入日期}";
                                                                                    }
                                                                                    else
                                                                                    {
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
                                                                                                if (excelTable[2].Columns[8].ColumnName != "稼动率（%）")
                                                                                                {
                                                                                                    code = "300";
                                                                                                    message = "设备清单模板(设备清单)：表头信息不符合规范,第1列应为{稼动率（%）}";
                                                                                                }
                                                                                                else
                                                                                                {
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
            return message;
        }

        public static String Ten(string FileCode, out string code)
        {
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
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String TwentyTwo(string FileCode, out string code)
        {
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
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String Eleven(string FileCode, out string code)
        {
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
            code = "200";
            message = "模板检验通过";
            return message;
        }

        public static String TwentyThree(string FileCode, out string code)
        {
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
            code = "200";
            message = "模板检验通过";
            return message;
        }


        //模具管理
        public static String Twelve(string FileCode, out string code)
        {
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
                    if (excelTable.Columns[1].ColumnName != "工装编号(唯一)")
                    {
                        code = "300";
                        message = "模板不符合规范,请检查列名";
                    }
                    else
                    {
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
                        if (excelTable[1].Columns[3].ColumnName != "SEQ(部位顺序)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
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
                        if (excelTable[1].Columns[3].ColumnName != "SEQ(部位顺序)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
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
                        if (excelTable[1].Columns[7].ColumnName != "保养等级")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        #endregion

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
                        if (excelTable.Columns[2].ColumnName != "工序名称（唯一）")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                        }
                        else
                        {
                            if (excelTable.Columns[3].ColumnName != "启用状态")
                            {
                                code = "300";
                                message = "模板不符合规范,请检查列名";
                            }
                            else
                            {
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
                        if (excelTable[0].Columns[1].ColumnName != "工艺路线(唯一)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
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
                        if (excelTable[1].Columns[1].ColumnName != "工艺路线")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[2].ColumnName != "SEQ(排列顺序)")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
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
            code = "200";
            message = "模板检验通过";
            return message;
        }
        #endregion

        #region 生产组织 第三部分
        public static String Seventeen(string FileCode, out string code)
        {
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
                        if (excelTable[1].Columns[1].ColumnName != "主表序列号")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
                        if (excelTable[1].Columns[2].ColumnName != "排列顺序")
                        {
                            code = "300";
                            message = "模板不符合规范,请检查列名";
                            return message;
                        }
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
            code = "200";
            message = "模板检验通过";
            return message;
        }
        #endregion

        #region 需求管理
        public static String Nineteen(string FileCode, out string code)
        {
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
                                        if (excelTable.Columns[6].ColumnName != "ERP订单号")
                                        {
                                            code = "300";
                                            message = "模板不符合规范,请检查列名";
                                        }
                                        else
                                        {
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
                                                    if (excelTable.Columns[9].ColumnName != "当前库存")
                                                    {
                                                        code = "300";
                                                        message = "模板不符合规范,请检查列名";
                                                    }
                                                    else
                                                    {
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
        public static List<ExcelErro> TwoData(string FileCode, out string StuCode, out string message, out int count)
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
            #region 验证班组编号
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != null && excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TGroup where group_code=@group_code";
                    parameters1.Add("@group_code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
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
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][1].ToString().Trim() != null && excelTable[1].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TUser where usercode=@usercode";
                    parameters1.Add("@usercode", excelTable[1].Rows[k][1].ToString().Trim());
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

                if (excelTable[1].Rows[k][7].ToString().Trim() != null && excelTable[1].Rows[k][7].ToString().Trim() != "")
                {
                    //组织编码  
                    Sql = "select *  from TOrganization where org_code=@org_code";
                    parameters1.Add("@org_code", excelTable[1].Rows[k][7].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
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
            var EqpGroupdif = excelTable[1].AsEnumerable()
              .Where(r =>
                  !excelTable[0]
                      .AsEnumerable()
                      .Select(rr => rr.Field<string>("班组编号(唯一)"))
                      .Contains(r.Field<string>("用户组编码"))
              );
            List<DataRow> EqpGrouplist = EqpGroupdif.ToList();

            if (EqpGrouplist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{用户组编码}";
                eie.ErrorCont = "用户表:{用户组编码}字段中有值在班组表:{班组编号(唯一)}中不存在";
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
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }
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
            Excel = ImportExcel.ExcelToTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToTableList(FileCode);
            #region 验证角色类型编码
            for (int i = 0; i < excelTable[0].Rows.Count; i++)
            {
                if (excelTable[0].Rows[i][1].ToString().Trim() != null && excelTable[0].Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TRoleType where roletype_code=@roletype_code";
                    parameters1.Add("@roletype_code", excelTable[0].Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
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
            for (int k = 0; k < excelTable[1].Rows.Count; k++)
            {
                if (excelTable[1].Rows[k][1].ToString().Trim() != null && excelTable[1].Rows[k][1].ToString().Trim() != "")
                {
                    Sql = "select *  from TRole where role_code=@role_code";
                    parameters1.Add("@role_code", excelTable[1].Rows[k][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);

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
            var EqpGroupdif = excelTable[1].AsEnumerable()
           .Where(r =>
               !excelTable[0]
                   .AsEnumerable()
                   .Select(rr => rr.Field<string>("角色类型编号(唯一)"))
                   .Contains(r.Field<string>("角色类型编码"))
           );
            List<DataRow> EqpGrouplist = EqpGroupdif.ToList();

            if (EqpGrouplist.Count > 0)
            {
                ExcelErro eie = new ExcelErro();
                eie.RoeNumber = "/";
                eie.ErrorField = "{角色类型编码}";
                eie.ErrorCont = "角色表:{角色类型编码}字段中有值在角色类型表:{角色类型编号(唯一)}中不存在";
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
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

        public static List<ExcelErro> ThreeData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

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
            Excel = ImportExcel.ExcelToTableErro(FileCode);
            excelTable = ImportExcel.ExcelToTable(FileCode);
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
                if (excelTable.Rows[i][1].ToString().Trim() != null && excelTable.Rows[i][1].ToString().Trim() != "")
                {
                    Sql = "select code  from TCustomer where code=@code";
                    parameters1.Add("@code", excelTable.Rows[i][1].ToString().Trim());
                    dt = DapperHelper.selectdata(Sql, parameters1);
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
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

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
            var EqpGroupdif = excelTable[1].AsEnumerable()
            .Where(r =>
                !excelTable[0]
                    .AsEnumerable()
                    .Select(rr => rr.Field<string>("仓库编号(唯一)"))
                    .Contains(r.Field<string>("所属仓库编码"))
            );
            List<DataRow> EqpGrouplist = EqpGroupdif.ToList();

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
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }



        public static List<ExcelErro> SevenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

        public static List<ExcelErro> EightData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }
        #endregion

        #region 基础数据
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
            Excel = ImportExcel.ExcelToThreeTableListErro(FileCode);
            excelTable = ImportExcel.ExcelToThreeTableList(FileCode);
            #region 验证设备类型编码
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
            var EqpGroupdif = excelTable[1].AsEnumerable()
                .Where(r =>
                    !excelTable[0]
                        .AsEnumerable()
                        .Select(rr => rr.Field<string>("设备类型编号(唯一)"))
                        .Contains(r.Field<string>("设备类型编号(唯一)"))
                );
            List<DataRow> EqpGrouplist = EqpGroupdif.ToList();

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

                    List<DataRow> datax = excelTable[1].AsEnumerable()
                    .Where(x => x.Field<string>("设备类型编号(唯一)") == excelTable[2].Rows[k][3].ToString().Trim() && x.Field<string>("设备组编号(唯一)") == excelTable[2].Rows[k][4].ToString().Trim())
                    .ToList();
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
            for (int i = 0; i < excelTable[2].Rows.Count; i++)
            {
                if (excelTable[2].Rows[i][6].ToString().Trim() != null && excelTable[2].Rows[i][6].ToString().Trim() != "")
                {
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
                count = excelTable[0].Rows.Count + excelTable[1].Rows.Count;
            }
            return Excel;
        }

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
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        public static List<ExcelErro> TwentyTwoData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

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
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        public static List<ExcelErro> TwentyThreeData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

        public static List<ExcelErro> TwelveData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

        public static List<ExcelErro> ThirteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

        public static List<ExcelErro> FourteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

        public static List<ExcelErro> FifteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

        public static List<ExcelErro> SixteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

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
            for (int i = 0; i < excelTable.Rows.Count; i++)
            {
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
                Sql = @"select M.partname,R.name  from TMateriel_Route A
                        inner join TMateriel_Info M on A.materiel_code=M.partcode
                        inner join TFlw_Rout R on A.route_code=R.code
                        where M.partname=@partname and R.name=@routename";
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
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        public static List<ExcelErro> SeventeenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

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
                count = excelTable.Rows.Count;
            }
            return Excel;
        }

        public static List<ExcelErro> NineteenData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

        public static List<ExcelErro> TwentyData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }

        public static Boolean getSamePNofTote(string PN, string Tote_ID)
        {
            Boolean flag = false;
            string sql = "";
            string PartNumber = "";
            DataTable dt = null;
            if (string.IsNullOrEmpty(PN))
            {
                flag = true;
            }
            else
            {
                sql = "select part_number from mes_tk_wms_stock where tote_id='" + (Tote_ID ?? "").Replace("'", "''") + "' and qty>0 ";
                dt = DBHelper.GetTable(sql);
                if (dt.Rows.Count > 0)
                {
                    PartNumber = dt.Rows[0]["part_number"].ToString();
                    if (PN == PartNumber)
                    {
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
            }
            return flag;
        }
        #endregion

        #region 基础信息
        public static List<ExcelErro> TwentyOneData(string FileCode, out string StuCode, out string message, out int count)
        {
            message = "";
            StuCode = "";
            count = 0;
            string Sql = "";
            DataTable dt;
            List<ExcelErro> Excel = new List<ExcelErro>();
            return Excel;
        }
        #endregion

        #region 组织信息
        public static ToMessage mes = new ToMessage();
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
                excelTable = ImportExcel.ExcelToTableList(FileCode);

                for (int i = 0; i < excelTable[0].Rows.Count; i++)
                {
                    Sql = @"insert into TGroup(group_code,group_name,description,lm_user,lm_date) 
                            values(@group_code,@group_name,@description,@Operator,@CreateDate)";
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

                    if (excelTable[1].Rows[i][3].ToString().Trim() == "在职")
                    {
                        gz = "Y";
                    }
                    else
                    {
                        gz = "N";
                    }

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

                    Sql = @"insert into TUser(usercode,username,password,enable,mobile,lm_date,email,lm_user,stu_torgcode,wagetype) 
                            values(@UserCode,@UserName,@password,@Enable,@Mobile,@CreateDate,@Email,@Operator,@StuOrg,@wagetype)";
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
                            wagetype = btype
                        }
                    });
                }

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


        public static String ThreeSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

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
                    string mtype = "";
                    string htype = "";
                    string btype = "";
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

        public static String SevenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        public static String EightSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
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
                excelTable = ImportExcel.ExcelToThreeTableList(FileCode);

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
                    string strSql = @"select org_code as code,org_name as name from TOrganization where org_name=@wkshp and description='W' and is_delete<>'1'";
                    parameters.Add("@wkshp", excelTable[2].Rows[i][6].ToString());
                    DataTable detedt = DapperHelper.selectdata(strSql, parameters);
                    #endregion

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
                    string cycle = "";
                    string isscan = "";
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

        public static String TwentyTwoSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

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

        public static String TwentyThreeSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        public static String TwelveSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        public static String ThirteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        public static String FourteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        public static String FifteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        public static String SixteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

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
                    string partcode = "";
                    string routecode = "";
                    string stepcode = "";
                    string eqpcode = "";
                    string wkspcode = "";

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

                    Sql = @"select *  from TPrteEqp_Stad
                        where materiel_code=@partcode and route_code=@routecode and step_code=@stepcode and eqp_code=@eqpcode";
                    parameters.Add("@partcode", partcode);
                    parameters.Add("@routecode", routecode);
                    parameters.Add("@stepcode", stepcode);
                    parameters.Add("@eqpcode", eqpcode);
                    DataTable dt5 = DapperHelper.selectdata(Sql, parameters);
                    if (dt5.Rows.Count > 0)
                    {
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

        public static String SeventeenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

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

        public static String NineteenSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        public static String TwentySubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }

        public static String TwentyOneSubmit(string FileCode, string User, out string StuCode)
        {
            string message = "";
            StuCode = "";
            try
            {
            }
            catch (Exception e)
            {
                StuCode = "300";
                message = e.Message;
            }
            return message;
        }
        #endregion
    }
}
