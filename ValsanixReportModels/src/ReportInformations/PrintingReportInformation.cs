namespace Valsanix.Report.Models.ReportInformations
{
    /// <summary>
    /// A report queued for printing and how its printing went.
    /// </summary>
    public class PrintingReportInformation
    {
        public bool IsPrinting { get; set; }
        public bool IsPrinted { get; set; }
        public bool HasErrored { get; set; }
        public string Message { get; set; }
        public ReportInformationFile ReportInformation { get; set; }
    }
}
