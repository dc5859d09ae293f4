// Stand-in for the reporting engine's process-wide options: plain static settings and lists, the
// global events, and the localization (in StiOptions.Localization.cs).
using System;
using System.Collections.Generic;
using Stimulsoft.Report.Design;
using Stimulsoft.Report.Events;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Viewer;

namespace Stimulsoft.Report
{
    public static partial class StiOptions
    {
        public static class Services
        {
            public static List<StiViewerConfig> ViewerConfig { get; } = new List<StiViewerConfig> { new StiViewerConfig() };

            public static List<StiExportService> Exports { get; } = new List<StiExportService>
            {
                new StiExportService("StiPdfExportService", StiExportFormat.Pdf, "pdf"),
                new StiExportService("StiHtmlExportService", StiExportFormat.Html, "html"),
                new StiExportService("StiHtml5ExportService", StiExportFormat.Html5, "html"),
                new StiExportService("StiMhtExportService", StiExportFormat.Mht, "mht"),
                new StiExportService("StiTxtExportService", StiExportFormat.Text, "txt"),
                new StiExportService("StiRtfExportService", StiExportFormat.Rtf, "rtf"),
                new StiExportService("StiWord2007ExportService", StiExportFormat.Word2007, "docx"),
                new StiExportService("StiExcelExportService", StiExportFormat.Excel, "xls"),
                new StiExportService("StiExcel2007ExportService", StiExportFormat.Excel2007, "xlsx"),
                new StiDataExportService(),
                new StiExportService("StiXmlExportService", StiExportFormat.Xml, "xml"),
                new StiExportService("StiImageExportService", StiExportFormat.ImagePng, "png")
            };
        }

        public static class Engine
        {
            public static bool FIPSCompliance { get; set; }

            public static class ReportCache
            {
                public static bool AllowGCCollect { get; set; }

                public static StiReportCacheThreadMode ThreadMode { get; set; } = StiReportCacheThreadMode.Auto;
            }

            public static class GlobalEvents
            {
                // The stand-in designer is never shown in a dialog box, so nothing raises this one.
#pragma warning disable CS0067
                public static event EventHandler<StiSaveChangesInDialogBoxDesignerEvenArgs> SaveChangesInDialogBoxDesigner;
#pragma warning restore CS0067

                public static event EventHandler<StiSavingObjectEventArgs> SavingReportInDesigner;

                public static event EventHandler ReportPrinted;

                public static event EventHandler<StiSendEMailEventArgs> SendEMailProcess;

                internal static void InvokeSavingReportInDesigner(object sender, StiSavingObjectEventArgs e) =>
                    SavingReportInDesigner?.Invoke(sender, e);

                internal static void InvokeReportPrinted(object sender, EventArgs e) => ReportPrinted?.Invoke(sender, e);

                internal static void InvokeSendEMailProcess(object sender, StiSendEMailEventArgs e) => SendEMailProcess?.Invoke(sender, e);
            }
        }

        public static class Wpf
        {
            public static string CurrentTheme { get; set; }

            public static class Viewer
            {
                public static bool UsePageShadow { get; set; }
            }
        }

        public static class Dictionary
        {
            public static bool HideRelationExceptions { get; set; }
        }

        public static class Designer
        {
            public static bool ShowSelectTypeOfGuiOption { get; set; } = true;

            /// <summary>
            /// The designer's dictionary shows connections without their connection strings.
            /// </summary>
            public static bool HideConnectionString { get; set; }

            public static bool CanDesignerChangeReportFileName { get; set; } = true;

            /// <summary>
            /// The designer shows the template's XML in a Code tab.
            /// </summary>
            public static bool CodeTabVisible { get; set; } = true;

            public static class Ribbon
            {
                public static bool ShowHelp { get; set; } = true;
                public static bool ShowMainMenuNew { get; set; } = true;
                public static bool ShowMainMenuReportNew { get; set; } = true;
                public static bool ShowMainMenuReportOpen { get; set; } = true;
                public static bool ShowMainMenuReportSaveAs { get; set; } = true;
                public static bool ShowMainMenuReportPreview { get; set; } = true;
                public static bool ShowMainMenuRecentFiles { get; set; } = true;
                public static bool ShowMainMenuClose { get; set; } = true;
                public static bool ShowMainMenuExit { get; set; } = true;
                public static bool ShowAbout { get; set; } = true;
            }

            public static class MainMenu
            {
                public static bool ShowFileRecentFiles { get; set; } = true;
            }

            /// <summary>
            /// Report properties the designer does not let the user edit.
            /// </summary>
            public static class Properties
            {
                private static readonly HashSet<string> _hidden = new HashSet<string>();

                public static void Hide(string propertyName)
                {
                    lock (_hidden)
                        _hidden.Add(propertyName);
                }

                internal static bool IsHidden(string propertyName)
                {
                    lock (_hidden)
                        return _hidden.Contains(propertyName);
                }
            }
        }
    }
}
