/*
 * Contract for an import screen with two sources. One is a paged, searchable list of
 * ReportInformationDatabaseWrapper entries with refresh, page-change and download commands. The
 * other is an ImportFileWrapper with browse and import commands. Three flags report the loading
 * state.
 */
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IReportImportViewModel : IViewModel
    {
        bool UseValsanixReport { get; }

        bool IsLoading { get; }

        bool IsLoaded { get; }

        bool IsLoadedSuccess { get; }

        string Search { get; set; }

        PagedListViewModel<ReportInformationDatabaseWrapper> Pager { get; }

        ICommand PageChangedCommand { get; }

        ICommand DownloadReportCommand { get; }

        ICommand RefreshCommand { get; }

        ImportFileWrapper ImportFileWrapper { get; }

        ICommand ImportCommand { get; }

        ICommand BrowseCommand { get; }

        void Load();
    }
}
