/*
 * Turns an uploaded .xls or .xlsx workbook into DataTables of strings and checks them. Workbook
 * chooses the NPOI format from the file extension, and SheetToTable converts one sheet; the public
 * methods apply this to the first sheet or to every sheet. The Erro methods run TableErro over the
 * resulting tables, and ExcelCheckCountSum counts data rows. Each public call reopens and rereads
 * the file.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using VueWebApi.Models;

namespace VueWebApi.Tools
{
    /// <summary>
    /// 读取导入的Excel文件(NPOI):每个sheet一张表,第一行为列名,其余非空行为数据,单元格都按文本读取
    /// </summary>
    public class ImportExcel
    {
        /// <summary>
        /// 第一个sheet转换成DataTable
        /// </summary>
        public static DataTable ExcelToTable(string path)
        {
            return SheetToTable(Workbook(path).GetSheetAt(0));
        }

        /// <summary>
        /// 每个sheet(按顺序)转换成一个DataTable
        /// </summary>
        public static List<DataTable> ExcelToTableList(string path)
        {
            IWorkbook wk = Workbook(path);
            List<DataTable> list = new List<DataTable>();
            for (int i = 0; i < wk.NumberOfSheets; i++)
            {
                list.Add(SheetToTable(wk.GetSheetAt(i)));
            }
            return list;
        }

        /// <summary>
        /// 三层数据(如设备类型/设备组/设备清单)的模板,读法同ExcelToTableList
        /// </summary>
        public static List<DataTable> ExcelToThreeTableList(string path)
        {
            return ExcelToTableList(path);
        }

        /// <summary>
        /// 第一个sheet的行错误
        /// </summary>
        public static List<ExcelErro> ExcelToTableErro(string path)
        {
            return TableErro(ExcelToTable(path));
        }

        /// <summary>
        /// 每个sheet的行错误
        /// </summary>
        public static List<ExcelErro> ExcelToTableListErro(string path)
        {
            List<ExcelErro> list = new List<ExcelErro>();
            foreach (DataTable dt in ExcelToTableList(path))
            {
                list.AddRange(TableErro(dt));
            }
            return list;
        }

        /// <summary>
        /// 三层数据模板的行错误
        /// </summary>
        public static List<ExcelErro> ExcelToThreeTableListErro(string path)
        {
            return ExcelToTableListErro(path);
        }

        /// <summary>
        /// 数据量检验:所有sheet中没有数据行时code为300
        /// </summary>
        public static ToMessage ExcelCheckCountSum(string path)
        {
            ToMessage mes = new ToMessage();
            // Header rows and blank rows are already left out by SheetToTable, so a file that has
            // only headers counts 0.
            mes.count = ExcelToTableList(path).Sum(s => s.Rows.Count);
            if (mes.count == 0)
            {
                mes.code = "300";
                mes.Message = "文件不能为空！";
            }
            else
            {
                mes.code = "200";
                mes.Message = "数据量验证通过";
            }
            return mes;
        }

        private static IWorkbook Workbook(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                // Any extension other than .xlsx, including none, is read as the older binary
                // format, and a file whose content does not match that format fails to open.
                if (Path.GetExtension(path).ToLower() == ".xlsx")
                {
                    return new XSSFWorkbook(fs);
                }
                return new HSSFWorkbook(fs);
            }
        }

        private static DataTable SheetToTable(ISheet sheet)
        {
            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = sheet.Workbook.GetCreationHelper().CreateFormulaEvaluator();
            DataTable dt = new DataTable(sheet.SheetName);
            // The first physical row is the header and fixes the column count, so cells beyond its
            // last header cell are never read. A sheet with no rows gives a table with no columns.
            IRow header = sheet.GetRow(sheet.FirstRowNum);
            int cellCount = header == null ? 0 : header.LastCellNum;
            for (int c = 0; c < cellCount; c++)
            {
                string name = formatter.FormatCellValue(header.GetCell(c)).Trim();
                // A blank or repeated header name becomes F plus the 1-based column number, so a
                // blank third header gives F3. If a header named F3 already exists, Columns.Add
                // throws DuplicateNameException.
                if (name == "" || dt.Columns.Contains(name))
                {
                    name = "F" + (c + 1);
                }
                dt.Columns.Add(name, typeof(string));
            }
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                DataRow dr = dt.NewRow();
                bool empty = true;
                for (int c = 0; c < cellCount; c++)
                {
                    // Formulas are evaluated, and each value is formatted as Excel displays it, so
                    // numbers and dates arrive as text; a missing cell gives an empty string.
                    string value = formatter.FormatCellValue(row.GetCell(c), evaluator).Trim();
                    dr[c] = value;
                    if (value != "")
                    {
                        empty = false;
                    }
                }
                // A row that is blank in every cell after trimming is dropped.
                if (!empty)
                {
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// 第2列为编码:不能为空,列名带"唯一"时不能重复;行号以表头为第1行,数据行依次计
        /// </summary>
        private static List<ExcelErro> TableErro(DataTable dt)
        {
            List<ExcelErro> list = new List<ExcelErro>();
            if (dt.Columns.Count < 2)
            {
                return list;
            }
            string field = dt.Columns[1].ColumnName;
            HashSet<string> codes = new HashSet<string>();
            // Row numbers count kept rows only. With data rows A, an empty code and B, the empty
            // one is reported as row 3. A table with fewer than two columns yields no errors.
            // Codes are compared exactly and case-sensitively, the first occurrence is accepted,
            // and each later duplicate is reported.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string code = dt.Rows[i][1].ToString();
                ExcelErro erro = new ExcelErro();
                erro.RoeNumber = (i + 2).ToString();
                erro.ErrorField = "{" + field + "}";
                if (code == "")
                {
                    erro.ErrorCont = dt.TableName + ":{" + field + "}字段不能为空";
                    list.Add(erro);
                }
                else if (field.Contains("唯一") && !codes.Add(code))
                {
                    erro.ErrorCont = dt.TableName + ":{" + field + "}字段" + code + "重复";
                    list.Add(erro);
                }
            }
            return list;
        }
    }
}
