// Stand-in for SQL Server: the system catalog (SYS.DATABASES, SYS.VIEWS with SYS.EXTENDED_PROPERTIES,
// INFORMATION_SCHEMA views and columns) read from an XML catalog file, and the SELECT shapes over it
// that it recognises and executes with the parameters given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SqlServer
{
    /// <summary>
    /// Catalog file: &lt;Catalog&gt; with &lt;Database name owner="0x.."/&gt; and &lt;Schema name&gt;
    /// holding &lt;View name&gt;, each with &lt;Property name&gt;value&lt;/Property&gt; (the value is the
    /// element's XML content or text) and &lt;Column name type nullable="YES|NO"/&gt; in ordinal order.
    /// </summary>
    internal class Catalog
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly StringComparer NoCase = StringComparer.OrdinalIgnoreCase;

        private static readonly Regex Databases = new Regex(
            @"^\s*SELECT\s+name\s+FROM\s+SYS\.DATABASES(?:\s+WHERE\s+owner_sid\s*(?<op>!=|<>|=)\s*0x(?<sid>[0-9A-F]*))?\s*ORDER\s+BY\s+(?:1|name)\s*$", Options);

        private static readonly Regex Views = new Regex(
            @"^\s*SELECT\s+SCHEMA_NAME\(\w+\.schema_id\)\s+AS\s+\[?(?<schema>\w+)\]?\s*,\s*\w+\.name\s+AS\s+\[?(?<name>\w+)\]?\s*,\s*\w+\.value\s+AS\s+\[?(?<value>\w+)\]?" +
            @"\s+FROM\s+SYS\.VIEWS\s+\w+\s+LEFT\s+JOIN\s+SYS\.EXTENDED_PROPERTIES\s+\w+\s+ON\s+.*?\w+\.name\s*=\s*(?<parameter>@\w+)" +
            @"\s+WHERE\s+SCHEMA_NAME\(\w+\.schema_id\)\s+IN\s*\((?<in>.*?)\)\s*ORDER\s+BY\s+\w+\.name\s*$", Options);

        private static readonly Regex Columns = new Regex(
            @"^\s*SELECT\s+CAST\(\s*V\.TABLE_SCHEMA\s*\+\s*'\.'\s*\+\s*V\.TABLE_NAME\s+AS\s+VARCHAR\((?<length>\d+)\)\)\s+AS\s+(?<name>\w+)\s*," +
            @"\s*\(\s*SELECT\s+COLUMN_NAME\s+AS\s+'(?<column>\w+)'\s*,\s*DATA_TYPE\s+AS\s+'(?<type>\w+)'\s*,\s*IS_NULLABLE\s+AS\s+'(?<nullable>\w+)'" +
            @"\s+FROM\s+INFORMATION_SCHEMA\.Columns\s+WHERE\s+.*?ORDER\s+BY\s+ORDINAL_POSITION\s+FOR\s+XML\s+RAW\s*,\s*ROOT\('(?<root>\w+)'\)\)\s+AS\s+(?<xml>\w+)" +
            @"\s+FROM\s+INFORMATION_SCHEMA\.Views\s+V\s+WHERE\s+CAST\(.*?\)\s+IN\s*\((?<in>.*)\)\s*$", Options);

        private static readonly Regex Literal = new Regex("'((?:[^']|'')*)'");

        private readonly XElement _root;

        public Catalog(string path)
        {
            _root = XDocument.Load(path).Root;
        }

        public bool HasDatabase(string name) => _root.Elements("Database").Any(d => NoCase.Equals((string)d.Attribute("name"), name));

        public IList<Statement> Execute(string sql, IList<Parameter> parameters)
        {
            Match match;
            if ((match = Databases.Match(sql)).Success)
                return new[] { new Statement(SelectDatabases(match)) };
            if ((match = Views.Match(sql)).Success)
                return new[] { new Statement(SelectViews(match, parameters)) };
            if ((match = Columns.Match(sql)).Success)
                return new[] { new Statement(SelectColumns(match)) };
            // Each pattern must match the whole text, so only the three SELECT shapes above run
            // here, each with its ORDER BY as written. Any other statement fails with error 102,
            // even valid T-SQL that SQL Server would execute.
            throw new TdsException(102, $"The stand-in cannot execute this statement: {sql}");
        }

        private ResultSet SelectDatabases(Match match)
        {
            var result = new ResultSet(new Column("name", SqlType.NVarChar, 128, false));
            var sid = match.Groups["sid"].Value;
            var equal = match.Groups["op"].Value == "=";
            var names = _root.Elements("Database")
                .Where(d => !match.Groups["op"].Success || NoCase.Equals(((string)d.Attribute("owner") ?? "0x").Substring(2), sid) == equal)
                .Select(d => (string)d.Attribute("name"))
                .OrderBy(n => n, NoCase);
            foreach (var name in names)
                result.Rows.Add(new object[] { name });
            return result;
        }

        private ResultSet SelectViews(Match match, IList<Parameter> parameters)
        {
            var parameterName = match.Groups["parameter"].Value;
            var parameter = parameters.FirstOrDefault(p => NoCase.Equals(p.Name, parameterName));
            if (parameter == null)
                throw new TdsException(137, $"Must declare the scalar variable \"{parameterName}\".");
            var schemas = Literals(match.Groups["in"].Value);

            // The value column is typed nvarchar(max) here and holds the property's text or inner
            // XML, while SQL Server's extended property value is sql_variant.
            var result = new ResultSet(
                new Column(match.Groups["schema"].Value, SqlType.NVarChar, 128),
                new Column(match.Groups["name"].Value, SqlType.NVarChar, 128, false),
                new Column(match.Groups["value"].Value, SqlType.NVarCharMax));
            var views = _root.Elements("Schema")
                .Where(s => schemas.Contains((string)s.Attribute("name"), NoCase))
                .SelectMany(s => s.Elements("View"))
                .OrderBy(v => (string)v.Attribute("name"), NoCase);
            foreach (var view in views)
            {
                var property = view.Elements("Property").FirstOrDefault(p => NoCase.Equals((string)p.Attribute("name"), parameter.Value as string));
                var value = property == null ? null : property.HasElements ? string.Concat(property.Elements().Select(e => e.ToString(SaveOptions.DisableFormatting))) : property.Value;
                result.Rows.Add(new object[] { (string)view.Parent.Attribute("name"), (string)view.Attribute("name"), value });
            }
            return result;
        }

        /// <summary>
        /// One row per view whose cast full name is listed, with its columns as FOR XML RAW text (null
        /// when the view has no columns).
        /// </summary>
        private ResultSet SelectColumns(Match match)
        {
            var length = int.Parse(match.Groups["length"].Value);
            var names = Literals(match.Groups["in"].Value).Select(n => n.Length > length ? n.Substring(0, length) : n).ToList();
            var result = new ResultSet(
                new Column(match.Groups["name"].Value, SqlType.VarChar, length),
                new Column(match.Groups["xml"].Value, SqlType.NVarCharMax));
            foreach (var view in _root.Elements("Schema").SelectMany(s => s.Elements("View")))
            {
                var fullName = $"{view.Parent.Attribute("name").Value}.{view.Attribute("name").Value}";
                fullName = fullName.Length > length ? fullName.Substring(0, length) : fullName;
                if (!names.Contains(fullName, NoCase))
                    continue;
                var rows = view.Elements("Column").Select(c => new XElement("row",
                    new XAttribute(match.Groups["column"].Value, (string)c.Attribute("name")),
                    new XAttribute(match.Groups["type"].Value, (string)c.Attribute("type")),
                    new XAttribute(match.Groups["nullable"].Value, (string)c.Attribute("nullable") ?? "YES"))).ToList();
                var xml = rows.Any() ? new XElement(match.Groups["root"].Value, rows).ToString(SaveOptions.DisableFormatting) : null;
                result.Rows.Add(new object[] { fullName, xml });
            }
            return result;
        }

        private static List<string> Literals(string list) =>
            Literal.Matches(list).Cast<Match>().Select(m => m.Groups[1].Value.Replace("''", "'")).ToList();
    }
}
