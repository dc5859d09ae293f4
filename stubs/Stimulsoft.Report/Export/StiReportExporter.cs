// Stand-in for the reporting engine's document export. There is no layout engine here, so the
// "document" is the report's own description: its name, description, connections, data sources
// with their columns, and relations, written in the chosen format.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report.Export
{
    internal static class StiReportExporter
    {
        public static void Export(StiReport report, StiExportFormat format, string path)
        {
            switch (format)
            {
                // Csv and Data write one row per column of each data source (source, column,
                // type), not the report's data rows that Stimulsoft's CSV and data exports write.
                case StiExportFormat.Csv:
                case StiExportFormat.Data:
                    File.WriteAllLines(path, ToCsv(report), Encoding.UTF8);
                    break;
                case StiExportFormat.Xml:
                    ToXml(report).Save(path);
                    break;
                case StiExportFormat.Html:
                case StiExportFormat.Html5:
                // Mht gets the same plain HTML page as Html, not the MIME archive that
                // Stimulsoft's MHT export writes.
                case StiExportFormat.Mht:
                    File.WriteAllText(path, ToHtml(report), Encoding.UTF8);
                    break;
                case StiExportFormat.ImagePng:
                    WritePng(ToLines(report, false, true), path);
                    break;
                // Pdf, Text, Rtf, Word2007, Excel and Excel2007 all land here and get UTF-8 text
                // lines, unlike Stimulsoft, whose exports write files in those formats.
                default:
                    File.WriteAllLines(path, ToLines(report, false, true), Encoding.UTF8);
                    break;
            }
        }

        /// <summary>
        /// The report as readable lines. Exported documents leave the connections out; the
        /// designer shows them, without their connection strings when hideConnectionStrings.
        /// </summary>
        public static List<string> ToLines(StiReport report, bool showConnections, bool hideConnectionStrings)
        {
            var lines = new List<string> { report.ReportName ?? string.Empty };
            if (!string.IsNullOrWhiteSpace(report.ReportDescription))
                lines.Add(report.ReportDescription);

            foreach (var database in showConnections ? report.Dictionary.Databases : Enumerable.Empty<StiDatabase>())
            {
                var connectionString = (database as StiSqlDatabase)?.ConnectionString;
                lines.Add(hideConnectionStrings || connectionString == null
                    ? $"Connection {database.Alias} ({database.Name})"
                    : $"Connection {database.Alias} ({database.Name}): {connectionString}");
            }

            foreach (var source in report.DataSources)
            {
                lines.Add($"Data source {source.Name} ({source.GetCategoryName()})");
                lines.AddRange(source.Columns.Select(c => $"    {c.Name}: {c.Type?.Name}"));
            }

            foreach (var relation in report.Dictionary.Relations)
                lines.Add($"Relation {relation.Name}: {relation.ParentSource?.Name} ({string.Join(", ", relation.ParentColumns)}) -> " +
                          $"{relation.ChildSource?.Name} ({string.Join(", ", relation.ChildColumns)})");

            return lines;
        }

        private static IEnumerable<string> ToCsv(StiReport report)
        {
            yield return "DataSource,Column,Type";
            foreach (var source in report.DataSources)
                foreach (var column in source.Columns)
                    yield return string.Join(",", new[] { source.Name, column.Name, column.Type?.Name }.Select(Quote));
        }

        private static string Quote(string value)
        {
            value = value ?? string.Empty;
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : $"\"{value.Replace("\"", "\"\"")}\"";
        }

        private static XDocument ToXml(StiReport report)
        {
            return new XDocument(new XElement("Report",
                new XAttribute("Name", report.ReportName ?? string.Empty),
                new XAttribute("Description", report.ReportDescription ?? string.Empty),
                report.DataSources.Select(s => new XElement("DataSource", new XAttribute("Name", s.Name ?? string.Empty),
                    s.Columns.Select(c => new XElement("Column", new XAttribute("Name", c.Name ?? string.Empty),
                        new XAttribute("Type", c.Type?.Name ?? string.Empty)))))));
        }

        private static string ToHtml(StiReport report)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
                .Append(WebUtility.HtmlEncode(report.ReportName)).Append("</title></head><body><h1>")
                .Append(WebUtility.HtmlEncode(report.ReportName)).Append("</h1><p>")
                .Append(WebUtility.HtmlEncode(report.ReportDescription)).Append("</p>");
            foreach (var source in report.DataSources)
            {
                html.Append("<h2>").Append(WebUtility.HtmlEncode(source.Name)).Append("</h2><table><tr><th>Column</th><th>Type</th></tr>");
                foreach (var column in source.Columns)
                    html.Append("<tr><td>").Append(WebUtility.HtmlEncode(column.Name)).Append("</td><td>")
                        .Append(WebUtility.HtmlEncode(column.Type?.Name)).Append("</td></tr>");
                html.Append("</table>");
            }
            return html.Append("</body></html>").ToString();
        }

        private static void WritePng(List<string> lines, string path)
        {
            using (var font = new Font(FontFamily.GenericMonospace, 10))
            using (var bitmap = new Bitmap(800, Math.Max(1, lines.Count) * 18 + 20))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                for (var i = 0; i < lines.Count; i++)
                    graphics.DrawString(lines[i], font, Brushes.Black, 10, 10 + i * 18);
                bitmap.Save(path, ImageFormat.Png);
            }
        }
    }
}
