// Stand-in for SQL Server: the Reporting schema's report table and its five stored procedures, kept in
// memory and, when a store file is given, saved to that XML file after every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SqlServer
{
    internal class ReportStore
    {
        private readonly string _path;
        private readonly List<XElement> _reports = new List<XElement>();
        private readonly object _lock = new object();

        public ReportStore(string path)
        {
            _path = path;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                _reports.AddRange(XDocument.Load(path).Root.Elements("Report"));
        }

        private static Column[] ListColumns => new[]
        {
            new Column("Id", SqlType.UniqueIdentifier, nullable: false),
            new Column("Name", SqlType.VarChar, 30, false),
            new Column("Description", SqlType.VarChar, 500),
            new Column("Creator", SqlType.VarChar, 256),
            new Column("CreatedDate", SqlType.DateTime)
        };

        public IList<Statement> Execute(string procedure, IList<Parameter> parameters)
        {
            // Brackets are dropped wherever they appear and what is left must equal one of the
            // five names below, so a name with a database prefix gets error 2812, whereas SQL
            // Server resolves such a multi-part name.
            var name = procedure.Replace("[", "").Replace("]", "");
            lock (_lock)
            {
                switch (name.ToLowerInvariant())
                {
                    case "reporting.getvalsanixreport":
                        return GetPage(procedure, parameters);
                    case "reporting.getvalsanixreportbyid":
                        return GetById((Guid?)Argument(procedure, parameters, "@Id"));
                    case "reporting.addupdatevalsanixreport":
                        return AddUpdate(procedure, parameters);
                    case "reporting.deletevalsanixreportbyid":
                        var id = (Guid?)Argument(procedure, parameters, "@Id");
                        var removed = _reports.RemoveAll(r => (Guid)r.Attribute("Id") == id);
                        Save();
                        return new[] { new Statement(Statement.Delete, removed) };
                    case "reporting.getvalsanixreportcount":
                        var count = new ResultSet(new Column("", SqlType.Int));
                        count.Rows.Add(new object[] { _reports.Count });
                        return new[] { new Statement(count) };
                    default:
                        throw new TdsException(2812, $"Could not find stored procedure '{procedure}'.");
                }
            }
        }

        /// <summary>
        /// Count of the reports whose name or description is LIKE '%' + @Search + '%' (all when
        /// @Search is null), then that page of them ordered by name.
        /// </summary>
        private IList<Statement> GetPage(string procedure, IList<Parameter> parameters)
        {
            var page = (int?)Argument(procedure, parameters, "@PageNumber") ?? 0;
            var rowsPerPage = (int?)Argument(procedure, parameters, "@RowsPerPage") ?? 0;
            var search = (string)Argument(procedure, parameters, "@Search", false);
            if (page < 1 || rowsPerPage < 1)
                throw new TdsException(10742, "The offset specified in a OFFSET clause may not be negative and the number of rows in a FETCH clause must be greater than zero.");

            // Only % and _ become wildcards, and every other character, including [, is matched
            // literally and without regard to case, whereas SQL Server's LIKE reads [...] as a
            // character set and compares by the column's collation.
            var like = search == null ? null : new Regex("^.*" + Regex.Escape(search).Replace("%", ".*").Replace("_", ".") + ".*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var matches = _reports
                .Where(r => like == null || like.IsMatch((string)r.Attribute("Name")) || like.IsMatch((string)r.Attribute("Description") ?? ""))
                .OrderBy(r => (string)r.Attribute("Name"), StringComparer.OrdinalIgnoreCase)
                .ToList();

            var count = new ResultSet(new Column("NumberOfResult", SqlType.Int, nullable: false));
            count.Rows.Add(new object[] { matches.Count });
            var rows = new ResultSet(ListColumns);
            foreach (var report in matches.Skip((page - 1) * rowsPerPage).Take(rowsPerPage))
                rows.Rows.Add(ListValues(report));
            return new[] { new Statement(count), new Statement(rows) };
        }

        private IList<Statement> GetById(Guid? id)
        {
            var columns = ListColumns.Concat(new[] { new Column("ReportInformation", SqlType.NVarCharMax), new Column("ReportTemplate", SqlType.NVarCharMax) }).ToArray();
            var result = new ResultSet(columns);
            foreach (var report in _reports.Where(r => (Guid)r.Attribute("Id") == id))
                result.Rows.Add(ListValues(report).Concat(new object[] { (string)report.Element("ReportInformation"), (string)report.Element("ReportTemplate") }).ToArray());
            return new[] { new Statement(result) };
        }

        /// <summary>
        /// Updates the report with @Id, or inserts it when there is none.
        /// </summary>
        private IList<Statement> AddUpdate(string procedure, IList<Parameter> parameters)
        {
            var id = (Guid?)Argument(procedure, parameters, "@Id");
            var report = new XElement("Report", new XAttribute("Id", id));
            foreach (var column in new[] { "Name", "Description", "Creator", "CreatedDate" })
            {
                var value = Argument(procedure, parameters, "@" + column);
                if (value != null)
                    report.Add(new XAttribute(column, value));
            }
            if (report.Attribute("Name") == null)
                throw new TdsException(515, "Cannot insert the value NULL into column 'Name', table 'Reporting.ValsanixReport'; column does not allow nulls.");
            foreach (var text in new[] { "ReportInformation", "ReportTemplate" })
            {
                var value = Argument(procedure, parameters, text == "ReportTemplate" ? "@ReportTemplateString" : "@" + text);
                if (value != null)
                    report.Add(new XElement(text, value));
            }

            var index = _reports.FindIndex(r => (Guid)r.Attribute("Id") == id);
            if (index >= 0)
                _reports[index] = report;
            else
                _reports.Add(report);
            Save();
            return new[] { new Statement(index >= 0 ? Statement.Update : Statement.Insert, 1) };
        }

        private static object[] ListValues(XElement report) => new object[]
        {
            (Guid)report.Attribute("Id"), (string)report.Attribute("Name"), (string)report.Attribute("Description"),
            (string)report.Attribute("Creator"), (DateTime?)report.Attribute("CreatedDate")
        };

        private static object Argument(string procedure, IList<Parameter> parameters, string name, bool required = true)
        {
            var parameter = parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (parameter == null && required)
                throw new TdsException(201, $"Procedure or function '{procedure}' expects parameter '{name}', which was not supplied.");
            return parameter?.Value;
        }

        private void Save()
        {
            if (!string.IsNullOrEmpty(_path))
                new XDocument(new XElement("Reports", _reports)).Save(_path);
        }
    }
}
