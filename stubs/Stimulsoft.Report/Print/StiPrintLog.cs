// Stand-in for the reporting engine's printing: nothing is sent to a printer; each request is
// kept here with what was asked (report, printer, copies, whether a print dialog was wanted).
using System.Collections.Generic;

namespace Stimulsoft.Report.Print
{
    public class StiPrintJob
    {
        public StiPrintJob(string reportName, bool showPrintDialog, string printerName, int copies)
        {
            ReportName = reportName;
            ShowPrintDialog = showPrintDialog;
            PrinterName = printerName;
            Copies = copies;
        }

        public string ReportName { get; }

        public bool ShowPrintDialog { get; }

        public string PrinterName { get; }

        public int Copies { get; }
    }

    public static class StiPrintLog
    {
        private static readonly List<StiPrintJob> _jobs = new List<StiPrintJob>();

        /// <summary>
        /// A copy of the requests so far, oldest first.
        /// </summary>
        public static List<StiPrintJob> Jobs
        {
            get
            {
                lock (_jobs)
                    return new List<StiPrintJob>(_jobs);
            }
        }

        internal static void Add(StiPrintJob job)
        {
            lock (_jobs)
                _jobs.Add(job);
        }
    }
}
