namespace Valsanix.Report.Models.ImportModels
{
    /// <summary>
    /// An exported report file (.arx) chosen for import.
    /// </summary>
    public class ImportFile
    {
        public string ReportPath { get; set; }
    }
}
