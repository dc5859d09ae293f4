// Stand-in for the reporting engine's export formats.
namespace Stimulsoft.Report
{
    public enum StiExportFormat
    {
        Pdf,
        Html,
        Html5,
        Mht,
        Text,
        Rtf,
        Word2007,
        Excel,
        Excel2007,
        Csv,
        Data,
        Xml,
        ImagePng
    }
}
