namespace Valsanix.Report.Models
{
    /// <summary>
    /// What an export writes: the rendered report, the template, the data, or a PDF.
    /// </summary>
    public enum ExportType
    {
        Report,
        Template,
        Data,
        Pdf
    }
}
