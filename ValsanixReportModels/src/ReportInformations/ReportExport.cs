namespace Valsanix.Report.Models.ReportInformations
{
    /// <summary>
    /// A report and its template text, as written to an .arx export file.
    /// </summary>
    public class ReportExport
    {
        public string ReportString { get; set; }
        public ReportInformationFile ReportInformation { get; set; }
    }
}
