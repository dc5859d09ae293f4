/*
 * Brings reports into a library in two ways: importing a report file picked from disk into a
 * chosen library, or browsing a paged, searchable list of reports from a remote repository and
 * importing one of them. Both paths hand the work to the report manipulation service, then publish
 * a create-report event and a toast through the event aggregator. The remote list is fetched only
 * when the repository option is on. Each fetch cancels the previous one through a shared
 * cancellation source and refills a single pager instance. File-import commands are re-evaluated
 * whenever the chosen path or library changes on the import wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Events;
using Stimulsoft.Report;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;

namespace Valsanix.Report.UI.ViewModels
{
    /// <summary>
    /// Raises property change notifications through its base, so the view can bind to the loading
    /// flags, the pager and the search text.
    /// </summary>
    public class ReportImportViewModel : Observable, IReportImportViewModel
    {
        private readonly IDialogService _dialogService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatchService _dispatchService;
        private readonly ILibraryFileDataService _libraryDataService;
        private readonly IOptionsDataService _optionsDataService;
        private readonly IDatabaseReportService _databaseReportService;
        private readonly IReportManipulationService _reportManipulationService;
        private readonly ILogger _log;
        /// <summary>
        /// Created on the first fetch that passes the option check and reused afterwards; it stays
        /// null until then.
        /// </summary>
        private PagedListViewModel<ReportInformationDatabaseWrapper> _pager;
        private string _search;
        /// <summary>
        /// Shared between overlapping fetches: each new fetch cancels and disposes the source left
        /// by the previous one before creating its own.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Token of the most recent fetch, kept so the next fetch can wait on its handle after
        /// cancelling it.
        /// </summary>
        private CancellationToken _cancellationToken;
        private bool _isLoading;
        private bool _isLoaded;
        /// <summary>
        /// Reflects only the outcome of the last file import; downloads from the repository leave
        /// it unchanged.
        /// </summary>
        private bool _isLoadedSuccess;

        /// <summary>
        /// Read once at construction, so a later change to the repository option does not affect
        /// this instance.
        /// </summary>
        public bool UseValsanixReport { get; }

        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Holds the result of the last fetch started by Load or Search; page changes do not update
        /// it.
        /// </summary>
        public bool IsLoaded
        {
            get => _isLoaded;
            private set
            {
                _isLoaded = value;
                OnPropertyChanged();
            }
        }
        public bool IsLoadedSuccess
        {
            get => _isLoadedSuccess;
            private set
            {
                _isLoadedSuccess = value;
                OnPropertyChanged();
            }
        }
        public string Search
        {
            get => _search;
            set
            {
                _search = value;
                OnPropertyChanged();
                // Every assignment, including the null set by refresh, starts a page-1 fetch on
                // the dispatcher. Each keystroke therefore starts a fetch that cancels the one
                // before it.
                _dispatchService.InvokeAsync(async () => IsLoaded = await FetchDatabaseReports(1));
            }
        }
        public ImportFileWrapper ImportFileWrapper { get; }
        public PagedListViewModel<ReportInformationDatabaseWrapper> Pager
        {
            get => _pager;
            private set
            {
                _pager = value;
                OnPropertyChanged();
            }
        }
        public ICommand RefreshCommand { get; }
        public ICommand PageChangedCommand { get; }
        public ICommand DownloadReportCommand { get; }
        public ICommand ImportCommand { get; }
        public ICommand BrowseCommand { get; }

        public ReportImportViewModel(IDialogService dialogService, IEventAggregator eventAggregator, IDispatchService dispatchService, ILibraryFileDataService libraryDataService, IOptionsDataService optionsDataService, IDatabaseReportService databaseReportService, IReportManipulationService reportManipulationService, ILogger log)
        {
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
            _dispatchService = dispatchService;
            _libraryDataService = libraryDataService;
            _optionsDataService = optionsDataService;
            _databaseReportService = databaseReportService;
            _reportManipulationService = reportManipulationService;
            _log = log;
            UseValsanixReport = _optionsDataService.Options.GeneralOptions.SymmertyRepository.IsUsed;

            // The library list is captured once here, so libraries added later are not offered for
            // file import while this view model lives.
            ImportFileWrapper = new ImportFileWrapper(new Models.ImportModels.ImportFile())
            {
                LibraryFiles = libraryDataService.GetAll().Select(l => new LibraryFileWrapper(l)).ToList()
            };

            PageChangedCommand = new DelegateCommand(OnPageChangedExecute, OnPageChangedCanExecute);
            DownloadReportCommand = new DelegateCommand(OnDownloadReportExecute, OnDownloadReportCanExecute);
            ImportCommand = new DelegateCommand(OnImportCommandExecute, OnImportCommandCanExecute);
            BrowseCommand = new DelegateCommand(OnBrowseCommandExecute, OnBrowseCommandCanExecute);
            RefreshCommand = new DelegateCommand(OnRefreshCommandExecute, OnRefreshCommandCanExecute);

            // Only a change of report path or selected library refreshes the import and browse
            // commands and reruns validation; other property changes are ignored.
            ImportFileWrapper.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != nameof(ImportFileWrapper.ReportPath) &&
                    args.PropertyName != nameof(ImportFileWrapper.SelectLibraryFile)) return;
                InvalidateFileImportCommands();
                ImportFileWrapper.Validate();
            };

            // Validates once up front, so IsValid, and with it the import command, matches the
            // empty initial state.
            ImportFileWrapper.Validate();
        }

        public async void Load()
        {
            // Always asks for page 1. IsLoaded becomes false when the repository is off, or when
            // the fetch fails or is cancelled.
            IsLoaded = await FetchDatabaseReports(1);
        }

        private bool OnRefreshCommandCanExecute(object args)
        {
            return UseValsanixReport;
        }

        private void OnRefreshCommandExecute(object args)
        {
            // Clearing the search already starts a page-1 fetch through the setter. The Load that
            // follows starts another, which cancels the first.
            Search = null;
            Load();
        }

        private bool OnImportCommandCanExecute(object args)
        {
            return ImportFileWrapper.IsValid;
        }

        private void OnImportCommandExecute(object args)
        {
            // Reset before the import, so a failed attempt leaves the flag false.
            IsLoadedSuccess = false;
            try
            {
                // Any exception from the import, the event publishing or the localization lookup
                // lands in the catch below, which logs it and shows a generic error dialog.
                var reportInfo = _reportManipulationService.ImportReport(ImportFileWrapper.SelectLibraryFile.Model, ImportFileWrapper.ReportPath, false);
                _eventAggregator.GetEvent<CreateReportEvent>().Publish(reportInfo);
                _eventAggregator.GetEvent<ToastEvent>().Publish(new ToastInformation
                {
                    Message = string.Format(LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_ImportReport_Msg_Ok"), reportInfo.Name)
                });
                IsLoadedSuccess = true;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_OnImportCommandExecute_Error_Title"), LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_OnImportCommandExecute_Error_Message"));
            }
        }

        private bool OnBrowseCommandCanExecute(object args)
        {
            return true;
        }

        private void OnBrowseCommandExecute(object args)
        {
            // The dialog is filtered to files with the arx extension under the label Report, and
            // its return value is assigned to the path as is.
            ImportFileWrapper.ReportPath = _dialogService.ShowFileOpen(LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_OnBrowseCommandExecute_ShowFile_Title"), new List<CommonFileDialogFilter> { new CommonFileDialogFilter("Report", "arx") });
        }
        private bool OnPageChangedCanExecute(object args)
        {
            return UseValsanixReport;
        }

        private async void OnPageChangedExecute(object args)
        {
            // The command parameter must be a boxed int page number. This cast sits outside any
            // try, so another type throws here.
            var page = (int)args;
            await FetchDatabaseReports(page);
        }

        private bool OnDownloadReportCanExecute(object args)
        {
            return true;
        }

        private async void OnDownloadReportExecute(object id)
        {
            // Looks up the row by Id in the currently shown page. The parameter must be a boxed
            // Guid, and nothing happens when no row matches.
            var report = Pager.List.FirstOrDefault(r => r.Id == (Guid)id)?.Model;
            if (report == default) return;

            try
            {
                // Fills the template string and report information on the same model object. The
                // next check quietly abandons the download if the returned information carries
                // another Id or no template text came back.
                await _databaseReportService.GetTemplateAndInformationAsync(report);
                if (report.ReportInformation.Id != report.Id || string.IsNullOrWhiteSpace(report.ReportTemplateString)) return;
                var libraries = _libraryDataService.GetAll();
                if (!libraries.Any())
                {
                    _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_OnDownloadReportExecute_NoLibrary_Error_Title"), LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_OnDownloadReportExecute_NoLibrary_Error_Message"));
                    return;
                }

                // A single library is used without asking. With several, the user picks one, and a
                // default result from the selector ends the download silently.
                var library = libraries.Count == 1 ? libraries.First() : _dialogService.ShowLibrarySelector();
                if (library == default) return;

                // The template is rebuilt from the downloaded text, then imported with the
                // downloaded information into the chosen library.
                var reportTemplate = _reportManipulationService.LoadTemplateFromString(report.ReportTemplateString);
                var reportInfo = _reportManipulationService.ImportReport(library, report.ReportInformation, reportTemplate, false);
                _eventAggregator.GetEvent<CreateReportEvent>().Publish(reportInfo);
                _eventAggregator.GetEvent<ToastEvent>().Publish(new ToastInformation
                {
                    Message = string.Format(LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_ImportReport_Msg_Ok"), reportInfo.Name)
                });
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // The error message is formatted with the report name, so the user sees which
                // download failed.
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_OnDownloadReportExecute_Error_Title"), string.Format(LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_OnDownloadReportExecute_Error_Message"), report.Name));
            }
        }

        private async Task<bool> FetchDatabaseReports(int page)
        {
            // With the repository option off, nothing is fetched and the pager stays as it is.
            if (!UseValsanixReport)
                return false;

            // Page 0 is treated as the first page; other values pass through unchanged.
            if (page == 0)
                page = 1;

            IsLoading = true;
            // This fetch's own token; the field moves on to the token of any newer fetch.
            var cancellationToken = CancellationToken.None;
            try
            {
                // A fetch already in flight is cancelled before a new one starts, so a quick
                // search change or page click does not let an older result overwrite the newer
                // one. The wait blocks the calling thread until the old token's wait handle is
                // signalled; the old source is then disposed.
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel();
                    _cancellationToken.WaitHandle.WaitOne();
                    _cancellationTokenSource.Dispose();
                }
                _cancellationTokenSource = new CancellationTokenSource();
                _cancellationToken = cancellationToken = _cancellationTokenSource.Token;
                // A RowsPerPage of 0 falls back to 10 rows per page.
                var itemPerPage = _optionsDataService.Options.GeneralOptions.SymmertyRepository.RowsPerPage;
                if (itemPerPage == 0) itemPerPage = 10;

                // The pager gets this view model's page-changed command, so page clicks in the
                // view come back to OnPageChangedExecute.
                if (Pager == null)
                    Pager = new PagedListViewModel<ReportInformationDatabaseWrapper>
                    {
                        ItemPerPage = itemPerPage,
                        List = null,
                        PageChangedCommand = PageChangedCommand,
                    };

                Models.ImportModels.ValsanixRepositorPage result = null;
                // The service call runs on a worker thread. The result is assigned inside the
                // lambda and read only after the await completes.
                await Task.Run(async () =>
                {
                    result = await _databaseReportService.GetAllAsync(page, Search, cancellationToken);
                }, cancellationToken);
                // Re-checks after the await, so a fetch cancelled while the service was returning
                // does not write its result into the pager.
                cancellationToken.ThrowIfCancellationRequested();

                // An empty result resets the pager to zero pages with no list, and still counts as
                // a successful load.
                if (result.TotalCount == 0)
                {
                    Pager.TotalPage = 0;
                    Pager.CurrentPageIndex = 0;
                    Pager.List = null;
                    return true;
                }

                // Gives each row a fresh report information that carries only its name, before any
                // full information is downloaded for it.
                result.ReportInformationDatabases.ForEach(r => r.ReportInformation = new ReportInformationFile
                {
                    Name = r.Name
                });

                // Rounds up: 25 reports at 10 per page gives 25/10 = 2, and since 2*10 is not 25
                // the total becomes 3; 20 reports give exactly 2.
                var totalPage = result.TotalCount / itemPerPage;
                Pager.TotalPage = totalPage * itemPerPage == result.TotalCount ? totalPage : totalPage + 1;
                Pager.CurrentPageIndex = result.CurrentPage;
                Pager.ItemPerPage = itemPerPage;
                // The first fetch wraps the rows in a new tracking collection. Later fetches clear
                // and refill that same collection, so bindings to it stay in place, and
                // AcceptChanges then marks the refilled rows as unchanged.
                if (Pager.List == null)
                    Pager.List = new ChangeTrackingCollection<ReportInformationDatabaseWrapper>(result.ReportInformationDatabases.Select(r => new ReportInformationDatabaseWrapper(r)));
                else
                {
                    Pager.List.Clear();
                    foreach (var reportInformationDatabase in result.ReportInformationDatabases)
                        Pager.List.Add(new ReportInformationDatabaseWrapper(reportInformationDatabase));
                    Pager.List.AcceptChanges();
                }
                return true;
            }
            catch (OperationCanceledException exception)
            {
                // Cancellation is logged as a warning and falls through to the final return false.
                _log.Warning(exception);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // Other errors return false, unless the message contains the cancellation text, in
                // which case the fetch is reported as loaded.
                return ex.Message.Contains("Operation cancelled by user");
            }
            finally
            {
                // A fetch cancelled by a newer one leaves the loading flag to that fetch.
                if (!cancellationToken.IsCancellationRequested)
                    IsLoading = false;
            }
            return false;
        }

        /// <summary>
        /// Called from the wrapper's property handler, so the view re-queries CanExecute for import
        /// and browse after the path or library changes.
        /// </summary>
        private void InvalidateFileImportCommands()
        {
            ((DelegateCommand)ImportCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)BrowseCommand).RaiseCanExecuteChanged();
        }
    }
}
