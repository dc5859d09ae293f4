// Stand-in for the reporting engine's export services: each writes the report in one format
// under a default file extension. The list offered is StiOptions.Services.Exports.
using Stimulsoft.Base.Services;

namespace Stimulsoft.Report.Export
{
    public class StiExportService : StiService
    {
        public StiExportService(string serviceName, StiExportFormat exportFormat, string defaultExtension)
            : base(serviceName)
        {
            ExportFormat = exportFormat;
            DefaultExtension = defaultExtension;
        }

        public StiExportFormat ExportFormat { get; }

        public string DefaultExtension { get; }
    }

    /// <summary>
    /// The generic data export: the report's data as comma separated values.
    /// </summary>
    public class StiDataExportService : StiExportService
    {
        public StiDataExportService()
            : base(nameof(StiDataExportService), StiExportFormat.Data, "csv")
        {
        }
    }
}
