/*
 * Declares the template operations on Stimulsoft StiReport objects, for templates named by a
 * ReportInformationFile, by a file path or by a serialized string. Every member is synchronous
 * except ExportReportToDatabase, which returns a Task.
 */
using System.Drawing.Printing;
using System.Threading.Tasks;
using Stimulsoft.Report;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Wrapper;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// Loads, saves, prints, exports and imports report templates.
    /// </summary>
    public interface IReportManipulationService
    {
        string SerializeTemplateToString(ReportInformationFile reportInformation);

        StiReport LoadTemplateFromString(string reportString);

        /// <summary>
        /// There are two LoadTemplate overloads: this one starts from the report's information and
        /// takes flags for data sources and the dictionary, and the overload below takes only a
        /// file path.
        /// </summary>
        StiReport LoadTemplate(ReportInformationFile reportInformation, bool reloadDataSources, bool generateDictionary);

        StiReport LoadTemplate(string path);

        void SaveTemplateToFile(ReportInformationFile reportInformation, bool generateDictionary);

        void SaveTemplateToFile(StiReport report, ReportInformationFile reportInformation);

        void PrintReport(ReportInformationFile reportInformation, PrinterSettings settings);

        /// <summary>
        /// Both ImportReport overloads default forceBypassExistingReport to false, so callers must
        /// opt in. This one reads from an export path; the other takes a StiReport that is already
        /// loaded.
        /// </summary>
        ReportInformationFile ImportReport(LibraryFile library, string reportExportPath, bool forceBypassExistingReport = false);

        ReportInformationFile ImportReport(LibraryFile library, ReportInformationFile reportInformationFile, StiReport stiReport,
            bool forceBypassExistingReport = false);

        void ExportReportToFile(ReportExportWrapper reportExport, string destination);

        Task ExportReportToDatabase(ReportExportWrapper reportExport, string destination);

        void UpdateTemplateInformation(ReportInformationFileWrapper reportInformation);

        void UpdateTemplateConnections(ReportInformationFileWrapper reportInformation, bool generateDictionary);

        void CreateValsanixStandardReports();
    }
}
