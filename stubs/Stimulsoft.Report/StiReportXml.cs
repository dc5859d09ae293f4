// Stand-in for the reporting engine's template format: this project's own XML for a report, its
// dictionary and styles, written so that a template saved by StiReport loads back the same.
using System;
using System.Linq;
using System.Xml.Linq;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report
{
    /// <summary>
    /// Templates saved by Stimulsoft itself have a StiSerializer root element rather than
    /// StiReport, so Read rejects them with a FormatException.
    /// </summary>
    internal static class StiReportXml
    {
        private const string RootName = "StiReport";

        public static XElement Write(StiReport report)
        {
            return new XElement(RootName,
                Attribute("ReportName", report.ReportName),
                Attribute("ReportAlias", report.ReportAlias),
                Attribute("ReportDescription", report.ReportDescription),
                Attribute("ReportGuid", report.ReportGuid),
                new XAttribute("CacheAllData", report.CacheAllData),
                new XAttribute("RetrieveOnlyUsedData", report.RetrieveOnlyUsedData),
                new XElement("Databases", report.Dictionary.Databases.OfType<StiSqlDatabase>().Select(d =>
                    new XElement("SqlDatabase", Attribute("Name", d.Name), Attribute("Alias", d.Alias),
                        Attribute("ConnectionString", d.ConnectionString)))),
                new XElement("DataSources", report.DataSources.OfType<StiSqlSource>().Select(s =>
                    new XElement("SqlSource", Attribute("NameInSource", s.NameInSource), Attribute("Name", s.Name),
                        Attribute("Alias", s.Alias), Attribute("SqlCommand", s.SqlCommand),
                        s.Columns.Select(c => new XElement("Column", Attribute("Name", c.Name),
                            Attribute("Type", c.Type?.FullName)))))),
                new XElement("Relations", report.Dictionary.Relations.Select(r =>
                    new XElement("Relation", Attribute("NameInSource", r.NameInSource), Attribute("Name", r.Name),
                        Attribute("Alias", r.Alias), Attribute("ParentSource", r.ParentSource?.Name),
                        Attribute("ChildSource", r.ChildSource?.Name),
                        r.ParentColumns.Select(c => new XElement("ParentColumn", c)),
                        r.ChildColumns.Select(c => new XElement("ChildColumn", c))))),
                new XElement("Styles", report.Styles.Select(s => s.ToXml())));
        }

        /// <summary>
        /// Replaces everything the report holds with the template's content.
        /// </summary>
        public static void Read(StiReport report, XElement root)
        {
            if (root == null || root.Name.LocalName != RootName)
                throw new FormatException("The document is not a report template.");

            report.ReportName = (string)root.Attribute("ReportName");
            report.ReportAlias = (string)root.Attribute("ReportAlias");
            report.ReportDescription = (string)root.Attribute("ReportDescription");
            report.ReportGuid = (string)root.Attribute("ReportGuid");
            report.CacheAllData = (bool?)root.Attribute("CacheAllData") ?? false;
            report.RetrieveOnlyUsedData = (bool?)root.Attribute("RetrieveOnlyUsedData") ?? false;

            report.Dictionary.Clear();
            report.Styles.Clear();

            foreach (var d in Children(root, "Databases", "SqlDatabase"))
                report.Dictionary.Databases.Add(new StiSqlDatabase((string)d.Attribute("Name"),
                    (string)d.Attribute("Alias"), (string)d.Attribute("ConnectionString")));

            foreach (var s in Children(root, "DataSources", "SqlSource"))
            {
                var source = new StiSqlSource((string)s.Attribute("NameInSource"), (string)s.Attribute("Name"),
                    (string)s.Attribute("Alias"), (string)s.Attribute("SqlCommand"));
                foreach (var c in s.Elements("Column"))
                {
                    var typeName = (string)c.Attribute("Type");
                    source.Columns.Add((string)c.Attribute("Name"),
                        typeName == null ? null : Type.GetType(typeName) ?? typeof(object));
                }
                report.DataSources.Add(source);
            }

            foreach (var r in Children(root, "Relations", "Relation"))
            {
                var parentName = (string)r.Attribute("ParentSource");
                var childName = (string)r.Attribute("ChildSource");
                report.Dictionary.Relations.Add(new StiDataRelation((string)r.Attribute("NameInSource"),
                    (string)r.Attribute("Name"), (string)r.Attribute("Alias"),
                    parentName == null ? null : report.DataSources[parentName],
                    childName == null ? null : report.DataSources[childName],
                    r.Elements("ParentColumn").Select(c => c.Value).ToArray(),
                    r.Elements("ChildColumn").Select(c => c.Value).ToArray()));
            }

            foreach (var s in Children(root, "Styles", "Style"))
                report.Styles.Add(StiStyle.FromXml(s));
        }

        private static System.Collections.Generic.IEnumerable<XElement> Children(XElement root, string group, string item)
        {
            return root.Elements(group).Elements(item);
        }

        private static XAttribute Attribute(string name, string value)
        {
            // A null value writes no attribute, so it loads back as null rather than "".
            return value == null ? null : new XAttribute(name, value);
        }
    }
}
