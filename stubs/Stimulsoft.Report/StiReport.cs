// Stand-in for the reporting engine's report (template): keeps what callers set on it, saves and
// loads it as XML, exports a small document made from it, and takes print requests. It has no
// layout or rendering engine.
using System;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Print;

namespace Stimulsoft.Report
{
    public class StiReport : IDisposable
    {
        public StiReport()
        {
            ReportName = "Report";
            ReportAlias = "Report";
            ReportGuid = Guid.NewGuid().ToString();
        }

        public string ReportName { get; set; }

        public string ReportAlias { get; set; }

        public string ReportDescription { get; set; }

        public string ReportGuid { get; set; }

        /// <summary>
        /// The name the designer shows for the report.
        /// </summary>
        public string PropName => ReportName;

        public bool CacheAllData { get; set; }

        public bool RetrieveOnlyUsedData { get; set; }

        /// <summary>
        /// Set by the designer when the user changes the report; cleared by Save(path) and Load.
        /// </summary>
        public bool IsModified { get; set; }

        public bool IsStopped { get; set; }

        public bool UseProgressInThread { get; set; }

        public StiDictionary Dictionary { get; } = new StiDictionary();

        public StiDataSourcesCollection DataSources => Dictionary.DataSources;

        public StiStylesCollection Styles { get; } = new StiStylesCollection();

        public void Save(string path)
        {
            new XDocument(new XDeclaration("1.0", "utf-8", null), StiReportXml.Write(this)).Save(path);
            IsModified = false;
        }

        public string SaveToString()
        {
            return StiReportXml.Write(this).ToString();
        }

        public void Load(string path)
        {
            StiReportXml.Read(this, XDocument.Load(path).Root);
            IsModified = false;
        }

        public void LoadFromString(string reportString)
        {
            StiReportXml.Read(this, XDocument.Parse(reportString).Root);
            IsModified = false;
        }

        /// <summary>
        /// There is no layout engine, so there are no pages to build; exports describe the
        /// template itself.
        /// </summary>
        public void Render()
        {
        }

        public void ExportDocument(StiExportFormat exportFormat, string fileName)
        {
            StiReportExporter.Export(this, exportFormat, fileName);
        }

        /// <summary>
        /// Nothing reaches a printer: the request is recorded in StiPrintLog, then ReportPrinted
        /// is raised as for a finished print.
        /// </summary>
        public void Print(bool showPrintDialog, PrinterSettings printerSettings)
        {
            StiPrintLog.Add(new StiPrintJob(ReportName, showPrintDialog, printerSettings?.PrinterName,
                printerSettings?.Copies ?? 1));
            StiOptions.Engine.GlobalEvents.InvokeReportPrinted(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Holds no unmanaged resources; releasing the dictionary lets a disposed report hold
            // no more data.
            Dictionary.Clear();
            Styles.Clear();
        }

        /// <summary>
        /// The report described in lines of text, as the designer and viewer show it.
        /// </summary>
        internal string ToText(bool showConnections, bool hideConnectionStrings)
        {
            var text = new StringBuilder();
            foreach (var line in StiReportExporter.ToLines(this, showConnections, hideConnectionStrings))
                text.AppendLine(line);
            return text.ToString();
        }
    }
}
