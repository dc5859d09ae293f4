/*
 * Forwards the report template calls to IReportRepository and returns each repository task as it
 * is, without awaiting it. Results, completion and cancellation therefore come straight from the
 * repository's tasks.
 */
using System.Threading;
using System.Threading.Tasks;
using Valsanix.Report.DataAccess.Repositories.Databases;
using Valsanix.Report.Models.ImportModels;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Services
{
    public class DatabaseReportService : IDatabaseReportService
    {
        private readonly IReportRepository _reportRepository;

        public DatabaseReportService(IReportRepository reportRepository)
        {
            _reportRepository = reportRepository;
        }

        public Task AddUpdateTemplateAsync(ReportInformationFile reportInformation, string reportTemplateString)
        {
            return _reportRepository.AddUpdateTemplateAsync(reportInformation, reportTemplateString);
        }

        /// <summary>
        /// GetAllAsync maps to the repository's GetPageAsync and passes page, search and token on
        /// unchanged, so page numbering follows the repository.
        /// </summary>
        public Task<ValsanixRepositorPage> GetAllAsync(int page, string search, CancellationToken cancellationToken)
        {
            return _reportRepository.GetPageAsync(page, search, cancellationToken);
        }

        public Task GetTemplateAndInformationAsync(ReportInformationDatabase reportInformationDatabase)
        {
            return _reportRepository.GetTemplateAndInformationAsync(reportInformationDatabase);
        }
    }
}
