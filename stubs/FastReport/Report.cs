// Stand-in for FastReport (FastReport.Report), which NuGet doesn't serve here, and for the printer,
// a device the server hasn't got: only what GridReportController.PrintOrder calls. Load reads the
// .frx (XML); RegisterData takes the DataSet's tables by name; Print fills the report's bands from
// them (a DataBand once for each row of its DataSource, other bands once with the first rows; each
// "[Table.Column]" in a Text replaced by its value) and "prints" it as text, one line a band and the
// band's texts separated by tabs, to Print/<report>.txt under the web root (src/Print/Rework.txt
// for grf/Rework.frx), replacing the last print of that report. No dialog is shown.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

namespace FastReport
{
    public class PrintSettings
    {
        public string Printer { get; set; }
        public bool ShowDialog { get; set; }
    }

    public class Report : IDisposable
    {
        private XDocument frx;
        private string name;
        private readonly Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<DataTable, DataRow> current = new Dictionary<DataTable, DataRow>();

        public PrintSettings PrintSettings { get; } = new PrintSettings();

        public void Load(string fileName)
        {
            frx = XDocument.Load(fileName);
            name = Path.GetFileNameWithoutExtension(fileName);
        }

        public void RegisterData(DataSet data)
        {
            foreach (DataTable table in data.Tables) tables[table.TableName] = table;
        }

        /// <summary>The value of "Table.Column" in the row being printed; null when there is none.</summary>
        public object GetColumnValue(string complexName)
        {
            int dot = complexName.IndexOf('.');
            if (dot < 0 || !tables.TryGetValue(complexName.Substring(0, dot), out var table)) return null;
            string column = complexName.Substring(dot + 1);
            return current.TryGetValue(table, out var row) && table.Columns.Contains(column) ? row[column] : null;
        }

        public void Print()
        {
            var text = new StringBuilder();
            foreach (var page in frx.Root.Elements("ReportPage"))
                foreach (var band in page.Elements().Where(e => e.Name.LocalName.EndsWith("Band")))
                {
                    current.Clear();
                    foreach (var table in tables.Values) if (table.Rows.Count > 0) current[table] = table.Rows[0];
                    if (band.Name.LocalName == "DataBand" && tables.TryGetValue((string)band.Attribute("DataSource") ?? "", out var source))
                        foreach (DataRow row in source.Rows) { current[source] = row; PrintBand(band, text); }
                    else PrintBand(band, text);
                }
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "Print");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".txt"), text.ToString());
        }

        private void PrintBand(XElement band, StringBuilder text)
        {
            var texts = band.Descendants().Where(e => e.Attribute("Text") != null)
                .Select(e => Regex.Replace((string)e.Attribute("Text"), @"\[([^\[\]]+\.[^\[\]]+)\]",
                    m => Convert.ToString(GetColumnValue(m.Groups[1].Value) ?? m.Value)));
            text.AppendLine(string.Join("\t", texts));
        }

        public void Dispose()
        {
            tables.Clear();
            current.Clear();
        }
    }
}
