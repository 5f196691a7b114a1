/*
 * Moves tabular data between DataTables and Excel files. ExportEasy writes one DataTable to a
 * legacy .xls workbook through NPOI. The read methods open a workbook with the ACE OLE DB provider
 * and list its sheets from the schema table. They then fill one DataTable per selected sheet and
 * return copies. Each read treats the first sheet row as column names (HDR=Yes) and mixed-type
 * columns as text (IMEX=1).
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace VueWebApi.Tools
{
    public class NPOIHelper
    {

        /// <summary>
        /// 导出保存
        /// </summary>
        /// <param name="dtSource"></param>
        /// <param name="strFileName"></param>
        public static void ExportEasy(DataTable dtSource, string strFileName)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet();

            // Row 0 holds the column names, so data row i lands in sheet row i + 1. A three-row
            // table fills rows 0 to 3.
            IRow dataRow = sheet.CreateRow(0);
            foreach (DataColumn column in dtSource.Columns)
            {
                dataRow.CreateCell(column.Ordinal).SetCellValue(column.ColumnName);
            }

            for (int i = 0; i < dtSource.Rows.Count; i++)
            {
                dataRow = sheet.CreateRow(i + 1);
                for (int j = 0; j < dtSource.Columns.Count; j++)
                {
                    // Every value is stored as a text cell. DBNull becomes an empty string, and
                    // numbers and dates lose their Excel type.
                    dataRow.CreateCell(j).SetCellValue(dtSource.Rows[i][j].ToString());
                }
            }
            using (MemoryStream ms = new MemoryStream())
            {
                // FileMode.Create overwrites an existing file at strFileName. The workbook is
                // serialized to memory first and then copied to disk.
                using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(ms);
                    ms.Flush();
                    ms.Position = 0;

                    byte[] bytes = ms.ToArray();
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();

                 
                }
            }
        }


        /// <summary>
        /// 根据path文件路径获取Excel文件转换成DataTable返回
        /// </summary>
        /// <param name="fileUrl"></param>
        /// <returns></returns>
        public static DataTable GetExcelDatatable(string fileUrl)
        {
            string strCon = "Provider=Microsoft.Ace.OleDb.12.0;" + "data source=" + fileUrl + ";Extended Properties='Excel 12.0; HDR=Yes; IMEX=1'"; //HDR=NO不忽略首行 
            DataSet ds = new DataSet();
            OleDbConnection myConn = new OleDbConnection(strCon);
            myConn.Open();
            // Filtering on type "Table" leaves the schema rows describing worksheets, and named
            // ranges when present. TABLE_NAME carries the provider's names, for example "Sheet1$".
            DataTable sheetNames = myConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
            string[] strsTable = new string[sheetNames.Rows.Count];
            for (int k = 0; k < sheetNames.Rows.Count; k++)
            {
                strsTable[k] = sheetNames.Rows[k]["TABLE_NAME"].ToString();
            }
            OleDbDataAdapter myCommand = null;
            DataTable dt = new DataTable();
            // Only the first name in the schema list is read. A workbook with no listed tables
            // throws IndexOutOfRangeException here.
            string strCom = " SELECT * FROM [" + strsTable[0] + "]";
            // The adapter opens its own connection from strCon. myConn is used only to read the
            // schema.
            myCommand = new OleDbDataAdapter(strCom, strCon);
            myCommand.Fill(ds, "ExcelInfo");
            myConn.Close();
            // DefaultView.ToTable returns a detached copy of the filled table.
            DataTable newDt = ds.Tables["ExcelInfo"].DefaultView.ToTable();
            return newDt;
        }
        /// <summary>
        /// 根据path文件路径获取Excel文件转换成DataTable返回
        /// </summary>
        /// <param name="fileUrl"></param>
        /// <returns></returns>
        public static List<DataTable> GetExcelDatatableList(string fileUrl)
        {
            List<DataTable> newDt = new List<DataTable>();
            string strCon = "Provider=Microsoft.Ace.OleDb.12.0;" + "data source=" + fileUrl + ";Extended Properties='Excel 12.0; HDR=Yes; IMEX=1'"; //HDR=NO不忽略首行 
            DataSet ds = new DataSet();
            OleDbConnection myConn = new OleDbConnection(strCon);
            myConn.Open();
            DataTable sheetNames = myConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
            string[] strsTable = new string[sheetNames.Rows.Count];
            for (int k = 0; k < sheetNames.Rows.Count; k++)
            {
                strsTable[k] = sheetNames.Rows[k]["TABLE_NAME"].ToString();
            }

            for (int i = 0; i < strsTable.Length; i++)
            {
                OleDbDataAdapter myCommand = null;
                DataTable dt = new DataTable();
                string strCom = " SELECT * FROM [" + strsTable[i].Trim() + "]";
                myCommand = new OleDbDataAdapter(strCom, strCon);
                // Each Fill adds a new table named "0", "1", and so on. This keeps ds.Tables[i]
                // aligned with strsTable[i].
                myCommand.Fill(ds, i + "");
                myConn.Close();
                DataTable newDt1 = ds.Tables[i].DefaultView.ToTable();
                newDt.Add(newDt1);
            }
            return newDt;
        }
        /// <summary>
        /// 根据path文件路径获取Excel文件转换成DataTable返回
        /// </summary>
        /// <param name="fileUrl"></param>
        /// <returns></returns>
        public static List<DataTable> GetExcelDatatableListName(string fileUrl)
        {
            List<DataTable> newDt = new List<DataTable>();
            string strCon = "Provider=Microsoft.Ace.OleDb.12.0;" + "data source=" + fileUrl + ";Extended Properties='Excel 12.0; HDR=Yes; IMEX=1'"; //HDR=NO不忽略首行 
            DataSet ds = new DataSet();
            OleDbConnection myConn = new OleDbConnection(strCon);
            myConn.Open();
            DataTable sheetNames = myConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
            for (int j = 0; j < sheetNames.Rows.Count; j++)
            {
                var name = sheetNames.Rows[j]["TABLE_NAME"].ToString();
                var s = "$FilterDatabase";
                // Drops schema entries such as "Sheet1$_FilterDatabase", which the provider lists
                // for filtered ranges, so that only sheets are read.
                if (name.Contains(s))
                {
                    sheetNames.Rows.Remove(sheetNames.Rows[j]);
                    // Removing row j shifts the next row into index j, so j steps back to recheck
                    // it. For names [A$, A$_FilterDatabase, B$], index 1 is removed and B$ is then
                    // checked at index 1.
                    j--;
                }
            }

            string[] strsTable = new string[sheetNames.Rows.Count];
            for (int k = 0; k < sheetNames.Rows.Count; k++)
            {

                strsTable[k] = sheetNames.Rows[k]["TABLE_NAME"].ToString();

            }

            for (int i = 0; i < strsTable.Length; i++)
            {
                OleDbDataAdapter myCommand = null;
                DataTable dt = new DataTable();
                string strCom = " SELECT * FROM [" + strsTable[i].Trim() + "]";
                myCommand = new OleDbDataAdapter(strCom, strCon);
                myCommand.Fill(ds, i + "");
                myConn.Close();
                DataTable newDt1 = ds.Tables[i].DefaultView.ToTable();
                // Unlike the previous method, each result keeps the trimmed sheet name, for
                // example "Sheet1$", as its TableName.
                newDt1.TableName = strsTable[i].Trim();
                newDt.Add(newDt1);
            }
            return newDt;
        }
    }
}
