using System.Threading;
using System.Threading.Tasks;
using Valsanix.Report.Models.ImportModels;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// The report templates kept in the shared SQL Server repository.
    /// </summary>
    public interface IDatabaseReportService
    {
        Task AddUpdateTemplateAsync(ReportInformationFile reportInformation, string reportTemplateString);

        /// <summary>
        /// One page of the repository's reports whose name matches the search.
        /// </summary>
        Task<ValsanixRepositorPage> GetAllAsync(int page, string search, CancellationToken cancellationToken);

        /// <summary>
        /// Fills the entry's template and report information from the repository.
        /// </summary>
        Task GetTemplateAndInformationAsync(ReportInformationDatabase reportInformationDatabase);
    }
}
