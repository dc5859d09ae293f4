/*
 * View-model contract built around a Stimulsoft StiReport: it exposes the report and its
 * ReportInformationFile, and loads a file asynchronously, returning a bool.
 */
using Stimulsoft.Report;
using Valsanix.Report.Models.ReportInformations;
using System.Threading.Tasks;

namespace Valsanix.Report.UI.ViewModels.Base
{
    public interface IStimulsoftViewModel : IViewModel
    {
        StiReport Report { get; set; }

        ReportInformationFile ReportInformationFile { get; set; }

        Task<bool> Load(ReportInformationFile reportInformationFile);
    }
}
