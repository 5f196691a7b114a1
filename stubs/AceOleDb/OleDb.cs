// Stand-in for the ACE OLE DB provider (Microsoft.Ace.OleDb.12.0), which exists only on Windows:
// the System.Data.OleDb members that Tools/NPOIHelper.cs calls, reading .xls/.xlsx workbooks with
// NPOI as the provider does with "HDR=Yes; IMEX=1": each sheet is a table named "<sheet>$", its
// first row gives the column names and every cell is read as text. Compiled into the program, so
// these types take the place of System.Data's.
using NPOI.SS.UserModel;
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : IDisposable
    {
        private readonly string fileName;
        private IWorkbook workbook;

        public OleDbConnection(string connectionString)
        {
            fileName = Regex.Match(connectionString, @"data source=([^;]+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
        }

        public void Open()
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                workbook = WorkbookFactory.Create(stream);
            }
        }

        public void Close()
        {
            workbook = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>The workbook's sheets as tables (TABLE_NAME "Sheet1$"); restrictions are not applied.</summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable tables = new DataTable();
            tables.Columns.Add("TABLE_NAME");
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                tables.Rows.Add(workbook.GetSheetName(i) + "$");
            }
            return tables;
        }

        internal DataTable ReadSheet(string sheetName)
        {
            if (workbook == null)
            {
                Open();
            }
            ISheet sheet = workbook.GetSheet(sheetName.TrimEnd('$'));
            if (sheet == null)
            {
                throw new InvalidOperationException("'" + sheetName + "' is not a valid name.");
            }
            DataFormatter formatter = new DataFormatter();
            DataTable table = new DataTable();
            IRow header = sheet.GetRow(sheet.FirstRowNum);
            int columns = header == null ? 0 : header.LastCellNum;
            for (int c = 0; c < columns; c++)
            {
                string name = formatter.FormatCellValue(header.GetCell(c)).Trim();
                if (name == "" || table.Columns.Contains(name))
                {
                    name = "F" + (c + 1);
                }
                table.Columns.Add(name, typeof(string));
            }
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                DataRow dataRow = table.NewRow();
                bool empty = true;
                for (int c = 0; c < columns; c++)
                {
                    ICell cell = row.GetCell(c);
                    string value = cell == null ? "" : formatter.FormatCellValue(cell, cell.CellType == CellType.Formula ? workbook.GetCreationHelper().CreateFormulaEvaluator() : null);
                    if (value != "")
                    {
                        dataRow[c] = value;
                        empty = false;
                    }
                }
                if (!empty)
                {
                    table.Rows.Add(dataRow);
                }
            }
            return table;
        }
    }

    public class OleDbDataAdapter
    {
        private readonly string selectCommand;
        private readonly string connectionString;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            selectCommand = selectCommandText;
            connectionString = selectConnectionString;
        }

        /// <summary>Runs "SELECT * FROM [Sheet1$]" into a table of that name in the DataSet.</summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            string sheet = Regex.Match(selectCommand, @"\[([^\]]+)\]").Groups[1].Value;
            DataTable table = new OleDbConnection(connectionString).ReadSheet(sheet);
            table.TableName = srcTable;
            dataSet.Tables.Add(table);
            return table.Rows.Count;
        }
    }
}
