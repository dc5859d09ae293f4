/*
 * Declares asynchronous operations on stored report templates: saving a template with its report
 * information, fetching a page of results by page number and search text, loading a template with
 * its information, deleting by id, and counting. Each takes an optional cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Valsanix.Report.Models.ImportModels;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.DataAccess.Repositories.Databases
{
    public interface IReportRepository
    {
        Task AddUpdateTemplateAsync(ReportInformationFile reportInformationDatabase, string reportTemplateString, CancellationToken cancellationToken = new CancellationToken());
        Task<ValsanixRepositorPage> GetPageAsync(int pageNumber, string search, CancellationToken cancellationToken = new CancellationToken());
        Task GetTemplateAndInformationAsync(ReportInformationDatabase reportInformationDatabase, CancellationToken cancellationToken = new CancellationToken());
        Task<bool> DeleteByIdAsync(Guid id, CancellationToken cancellationToken = new CancellationToken());
        Task<int> GetCountAsync(CancellationToken cancellationToken = new CancellationToken());
    }
}
