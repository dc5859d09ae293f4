/*
 * Lets the user browse report libraries and act on their reports. At construction it loads every
 * library from the data service, wraps each in a change-tracking wrapper and gives it its own sort
 * options. After that, event-aggregator subscriptions keep the list current when libraries are
 * created or deleted, reports are created, a report is loaded elsewhere or the language changes.
 * Report commands act on the selected library, either on one report given by its Guid or, when the
 * parameter is null, on every report marked selected. Deletions stay pending until Apply, which
 * unloads the reports, deletes their files and saves the library. Save settles pending changes
 * across all libraries with a single prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Extentions;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.ViewModels
{
    /// <summary>
    /// Most report commands read SelectedLibraryWrapper rather than taking a library argument, so
    /// selection must be set before they run; Save relies on this by selecting each changed library
    /// in turn.
    /// </summary>
    public class LibrariesViewerViewerViewModel : Observable, ILibrariesViewerViewModel
    {

        /// <summary>
        /// Uses the same test ShowUncommittedWarning uses, the IsChanged state of the whole library
        /// collection, so both agree on whether unsaved work exists.
        /// </summary>
        public bool NeedSaving => LibraryWrappers.IsChanged;

        #region Private Members

        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogService _dialogService;
        private readonly ILibraryFileDataService _libraryDataService;
        private readonly IReportManipulationService _reportManipulationService;
        private readonly IOptionsDataService _optionsDataService;
        private readonly ILogger _log;
        /// <summary>
        /// Replaced wholesale only through the property setter; events add and remove single
        /// wrappers and then commit the collection so that those edits do not count as user
        /// changes.
        /// </summary>
        private ChangeTrackingCollection<LibraryFileWrapper> _libraryWrappers;
        private LibraryFileWrapper _selectedLibraryWrapper;
        /// <summary>
        /// Each entry pairs a resource key with a command; the display name is filled in separately
        /// so it can be re-localized.
        /// </summary>
        private List<NamedCommandViewModel> _reportInformationCommands;

        #endregion

        #region properties

        /// <summary>
        /// Assigning a library refreshes its group list before raising the notification, so
        /// bindings see the groups already reconciled. A null assignment skips the refresh but
        /// still re-queries the commands.
        /// </summary>
        public LibraryFileWrapper SelectedLibraryWrapper
        {
            get => _selectedLibraryWrapper;
            set
            {
                _selectedLibraryWrapper = value;
                if (_selectedLibraryWrapper != null)
                    SetCurrentLibraryAvailableGroup(_selectedLibraryWrapper);
                OnPropertyChanged(nameof(SelectedLibraryWrapper));
                InvalidateCommands();
            }
        }

        /// <summary>
        /// Fed by OnLoadReportInfoChanged and read only by Configure, to tell whether the report
        /// being configured is currently open in the editing controls.
        /// </summary>
        public ReportInformationFile CurrentLoadedReportInformationFile { private get; set; }

        public ChangeTrackingCollection<LibraryFileWrapper> LibraryWrappers
        {
            get => _libraryWrappers;
            set
            {
                _libraryWrappers = value;
                OnPropertyChanged(nameof(LibraryWrappers));
            }
        }

        public List<NamedCommandViewModel> ReportInformationCommands
        {
            get => _reportInformationCommands;
            private set
            {
                _reportInformationCommands = value;
                OnPropertyChanged(nameof(ReportInformationCommands));
            }
        }

        #endregion

        #region ICommands

        public ICommand DeleteReportInformationCommand { get; }
        public ICommand ConfigureReportInformationCommand { get; }
        public ICommand PrintReportInformationCommand { get; }
        public ICommand ExportReportInformationCommand { get; }
        public ICommand EmailReportInformationCommand { get; }
        public ICommand EditReportInformationCommand { get; }
        public ICommand PreviewReportInformationCommand { get; }
        public ICommand ApplyChangesCommand { get; }
        public ICommand RejectChangesCommand { get; }
        public ICommand ToggleMultiSelectedModeCommand { get; }
        public ICommand DuplicateReportCommand { get; }

        #endregion


        #region Constructors

        public LibrariesViewerViewerViewModel(IEventAggregator eventAggregator, IDialogService dialogService, ILibraryFileDataService libraryDataService, IReportManipulationService reportManipulationService, IOptionsDataService optionsDataService, ILogger log)
        {
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;
            _libraryDataService = libraryDataService;
            _reportManipulationService = reportManipulationService;
            _optionsDataService = optionsDataService;
            _log = log;
            // Subscribed before the libraries are loaded; these handlers are the only way the list
            // is updated after construction.
            _eventAggregator.GetEvent<LoadReportInfoChanged>().Subscribe(OnLoadReportInfoChanged);
            _eventAggregator.GetEvent<LibraryDeletedEvent>().Subscribe(OnLibraryDeletedEvent);
            _eventAggregator.GetEvent<LibraryCreatorCreateEvent>().Subscribe(OnLibraryCreated);
            _eventAggregator.GetEvent<CreateReportEvent>().Subscribe(OnReportCreated);
            _eventAggregator.GetEvent<LanguageChangedEvent>().Subscribe(OnLanguageChanged);
            // The only full load of the library list; later changes arrive through the subscribed
            // events.
            LibraryWrappers = new ChangeTrackingCollection<LibraryFileWrapper>(_libraryDataService.GetAll().Select(l => new LibraryFileWrapper(l)));
            // One Sort per order-by name, all ascending, with the display text looked up under the
            // key "ReportInformationFile_" plus the name. OnLibraryCreated repeats this same
            // construction for libraries added later.
            var orderByValues =
                ReportInformationFile.GetOrderByValues()
                                     .Select(o => new Sort
                                                  {
                                                      Name = o,
                                                      DisplayName = $"ReportInformationFile_{o}".GetLocalizedValue<string>(),
                                                      SortDirection = ListSortDirection.Ascending
                                                  })
                                     .ToList();
            foreach (var libraryWrapper in LibraryWrappers)
            {
                // Each library gets its own collection of wrappers, so its chosen sort is tracked
                // per library.
                libraryWrapper.OrderByValues = new ChangeTrackingCollection<OrderByValueWrapper>(orderByValues.Select(v => new OrderByValueWrapper(v)));
                // Defaults to the first sort option, or to null when ReportInformationFile offers
                // none.
                libraryWrapper.SelectedOrderByValue = libraryWrapper.OrderByValues.FirstOrDefault();
            }
            // Configure, Edit, Preview and Duplicate get no CanExecute delegate, so they stay
            // enabled whether or not a library is selected.
            ConfigureReportInformationCommand = new DelegateCommand(OnConfigureReportInformationExecute);
            PrintReportInformationCommand = new DelegateCommand(OnPrintReportInformationExecute, OnPrintReportInformationCanExecute);
            ExportReportInformationCommand = new DelegateCommand(OnExportReportInformationExecute, OnExportReportInformationCanExecute);
            EmailReportInformationCommand = new DelegateCommand(OnEmailReportInformationExecute, OnEmailReportInformationCanExecute);
            EditReportInformationCommand = new DelegateCommand(OnEditReportInformationExecute);
            PreviewReportInformationCommand = new DelegateCommand(OnPreviewReportInformationExecute);
            ToggleMultiSelectedModeCommand = new DelegateCommand(OnToggleMultiSelectedModeExecute, OnToggleMultiSelectedModeCanExecute);
            DuplicateReportCommand = new DelegateCommand(OnDuplicateReportExecute);
            DeleteReportInformationCommand = new DelegateCommand(OnDeleteReportInformationExecute, OnDeleteReportInformationCanExecute);
            ApplyChangesCommand = new DelegateCommand(OnApplyChangesExecute, OnApplyChangesCanExecute);
            RejectChangesCommand = new DelegateCommand(OnRejectChangesExecute, OnRejectChangesCanExecute);


            // Only ResourceName is set here; Name stays unset until
            // SetReportInformationCommandLanguage fills it in.
            ReportInformationCommands = new List<NamedCommandViewModel>
                                        {
                                            new NamedCommandViewModel { ResourceName = nameof(Resources.ReportInformationCommands_Preview), Command = PreviewReportInformationCommand },
                                            new NamedCommandViewModel { ResourceName = nameof(Resources.ReportInformationCommands_Edit), Command = EditReportInformationCommand },
                                            new NamedCommandViewModel { ResourceName = nameof(Resources.ReportInformationCommands_Print), Command = PrintReportInformationCommand },
                                            new NamedCommandViewModel { ResourceName = nameof(Resources.ReportInformationCommands_Export), Command = ExportReportInformationCommand },
                                            new NamedCommandViewModel { ResourceName = nameof(Resources.ReportInformationCommands_Email), Command = EmailReportInformationCommand },
                                            new NamedCommandViewModel { ResourceName = nameof(Resources.ReportInformationCommands_Delete), Command = DeleteReportInformationCommand },
                                            new NamedCommandViewModel { ResourceName = nameof(Resources.ReportInformationCommands_Configure), Command = ConfigureReportInformationCommand },
                                            new NamedCommandViewModel { ResourceName = nameof(Resources.ReportInformationCommands_DuplicateReport), Command = DuplicateReportCommand }
                                        };
            // Must run after ReportInformationCommands is assigned, because it iterates that list;
            // it also localizes the group names of the selected library.
            SetReportInformationCommandLanguage();
        }

        /// <summary>
        /// Called when pending changes must be resolved: Yes applies them to every library that has
        /// them, any other answer discards them. The selected library is restored afterwards.
        /// </summary>
        public void Save()
        {
            // The user is asked once, and that answer applies to every changed library.
            var promptResult = _dialogService.ShowSavePrompt();
            var selected = SelectedLibraryWrapper;
            // The filtered set is copied first because applying or rejecting a library clears its
            // IsChanged flag while the loop runs. Each library is made the selection because
            // OnApplyChangesExecute and OnRejectChangesExecute work only on
            // SelectedLibraryWrapper. As a side effect, every assignment refreshes that library's
            // groups.
            foreach (var library in LibraryWrappers.Where(l => l.IsChanged).ToList())
            {
                SelectedLibraryWrapper = library;
                if (promptResult == MessageDialogResult.Yes)
                    OnApplyChangesExecute(null);
                else
                    OnRejectChangesExecute(null);
            }
            // Restores the selection the user had; if that was null, the setter skips the group
            // refresh.
            SelectedLibraryWrapper = selected;
        }

        #endregion

        #region Event Subscribes

        /// <summary>
        /// The event's bool payload is ignored; any language change re-localizes the commands and
        /// the "All" group.
        /// </summary>
        private void OnLanguageChanged(bool obj) => SetReportInformationCommandLanguage();

        /// <summary>
        /// Matches libraries by Id, not by reference, because the event payload may be a different
        /// wrapper instance.
        /// </summary>
        private void OnLibraryDeletedEvent(LibraryFileWrapper libraryFileWrapper)
        {
            if (libraryFileWrapper == null)
                return;
            var libraryFileToBeRemoved = LibraryWrappers.FirstOrDefault(l => l.Id == libraryFileWrapper.Id);
            if (libraryFileToBeRemoved != null)
                LibraryWrappers.Remove(libraryFileToBeRemoved);
            // Commits even when no match was found, so removing a library deleted elsewhere is not
            // counted as an unsaved change here.
            LibraryWrappers.AcceptChanges();
        }

        /// <summary>
        /// Handles both new and re-saved libraries. An existing wrapper with the same Id is
        /// replaced by a freshly loaded one. For example, if library X is selected and the event
        /// reports X, the old wrapper is removed and selectAfter becomes true. A new wrapper is
        /// appended at the end of the list, and X is selected again, which loads its groups.
        /// </summary>
        private void OnLibraryCreated(LibraryListItem libraryListItem)
        {
            if (libraryListItem == null)
                return;
            // A null result means the library no longer exists. Any old wrapper is still removed
            // below, and nothing is added in its place.
            var lib = _libraryDataService.GetById(libraryListItem.Id);

            var selectAfter = false;
            if (LibraryWrappers.Any(l => l.Id == libraryListItem.Id))
            {
                if (SelectedLibraryWrapper != null && SelectedLibraryWrapper.Id == libraryListItem.Id)
                    selectAfter = true;
                LibraryWrappers.Remove(LibraryWrappers.First(l => l.Id == libraryListItem.Id));
            }

            if (lib != null)
            {
                var libFile = new LibraryFileWrapper(lib);
                // The replacement goes at the end of the list, so an updated library moves from
                // its earlier position.
                LibraryWrappers.Add(libFile);
                var orderByValues =
                        ReportInformationFile.GetOrderByValues()
                                             .Select(o => new Sort
                                                          {
                                                              Name = o,
                                                              DisplayName = $"ReportInformationFile_{o}".GetLocalizedValue<string>(),
                                                              SortDirection = ListSortDirection.Ascending
                                                          })
                                             .ToList();
                libFile.OrderByValues = new ChangeTrackingCollection<OrderByValueWrapper>(orderByValues.Select(v => new OrderByValueWrapper(v)));
                libFile.SelectedOrderByValue = libFile.OrderByValues.FirstOrDefault();
            }
            // Commits the remove and add so that reloading a library never counts as a pending
            // user change.
            LibraryWrappers.AcceptChanges();
            if (selectAfter)
                SelectedLibraryWrapper = LibraryWrappers.FirstOrDefault(l => l.Id == libraryListItem.Id);
        }

        /// <summary>
        /// Adds or replaces a report in its library, matched by LibraryId and then by report Id.
        /// Reports whose library is not in the list are ignored.
        /// </summary>
        private void OnReportCreated(ReportInformationFile reportInformationFile)
        {
            if (reportInformationFile == null)
                return;


            var lib = LibraryWrappers.FirstOrDefault(l => l.Id == reportInformationFile.LibraryId);
            if (lib == null)
                return;
            var matchingReport = lib.ReportInformations.FirstOrDefault(r => r.Id == reportInformationFile.Id);
            if (matchingReport != null)
                lib.ReportInformations.Remove(matchingReport);
            lib.ReportInformations.Add(new ReportInformationFileWrapper(reportInformationFile));
            // A new report can bring a new group name, so the library's groups are reconciled
            // before the library is committed.
            SetCurrentLibraryAvailableGroup(lib);
            lib.AcceptChanges();
        }

        private void OnLoadReportInfoChanged(ReportInformationFile reportInformation) => CurrentLoadedReportInformationFile = reportInformation;

        #endregion

        #region Command methods

        /// <summary>
        /// This CanExecute has a side effect: when the selected library has no reports it switches
        /// multi-select mode off. InvalidateCommands triggers it, so this can happen after a delete
        /// is applied.
        /// </summary>
        private bool OnToggleMultiSelectedModeCanExecute(object arg)
        {
            var hasReports = SelectedLibraryWrapper != null && SelectedLibraryWrapper.ReportInformations.Any();
            if (!hasReports && SelectedLibraryWrapper != null)
                SelectedLibraryWrapper.IsMultiSelectedModeEnabled = false;
            return hasReports;
        }

        /// <summary>
        /// Relies on CanExecute having ensured that a library is selected. Entering multi-select
        /// mode clears the library wrapper's IsSelected flag.
        /// </summary>
        private void OnToggleMultiSelectedModeExecute(object obj)
        {
            SelectedLibraryWrapper.IsMultiSelectedModeEnabled = !SelectedLibraryWrapper.IsMultiSelectedModeEnabled;
            if (SelectedLibraryWrapper.IsMultiSelectedModeEnabled)
                SelectedLibraryWrapper.IsSelected = false;
        }

        /// <summary>
        /// A null id exports every checked report, and a Guid exports that single report. When
        /// nothing matches, the user sees the given message and the export stops.
        /// </summary>
        private void OnExportReportInformationExecute(object id)
        {
            var reportInfos = GetSelectedReportInformation(id, "LibrariesViewerViewerViewModel_OnExportReportInformationExecute_Msg".GetLocalizedValue<string>());
            if (reportInfos == null)
                return;
            try
            {
                _dialogService.ShowReportExporter(reportInfos);
            }
            catch (Exception e)
            {
                // Failures inside the exporter dialog are logged and do not propagate to the
                // command.
                _log.Error(e);
            }
        }

        private bool OnExportReportInformationCanExecute(object id) => SelectedLibraryWrapper != null;

        private void OnEmailReportInformationExecute(object id)
        {
            var reportInfos = GetSelectedReportInformation(id, "LibrariesViewerViewerViewModel_OnEmailReportInformationExecute_Msg".GetLocalizedValue<string>());
            if (reportInfos == null)
                return;
            try
            {
                _dialogService.ShowReportBulkEmailer(reportInfos);
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }

        /// <summary>
        /// Email is enabled only when at least one mail host configuration exists in the options.
        /// </summary>
        private bool OnEmailReportInformationCanExecute(object id) => SelectedLibraryWrapper != null && _optionsDataService.Options.EmailHostOptions.MailHostConfigurations.Any();

        /// <summary>
        /// Only removes the wrappers from the tracked collection. The report files are deleted
        /// later by OnApplyChangesExecute, which reads these removals from RemovedItems.
        /// </summary>
        private void OnDeleteReportInformationExecute(object id)
        {
            var reportInfos = GetSelectedReportInformation(id, "LibrariesViewerViewerViewModel_OnDeleteReportInformationExecute_Msg".GetLocalizedValue<string>());
            if (reportInfos == null)
                return;

            foreach (var reportInfo in reportInfos)
                SelectedLibraryWrapper?.ReportInformations.Remove(reportInfo);
        }

        private bool OnDeleteReportInformationCanExecute(object id) => SelectedLibraryWrapper != null;

        private void OnPrintReportInformationExecute(object id)
        {
            var reportInfos = GetSelectedReportInformation(id, "LibrariesViewerViewerViewModel_OnPrintReportInformationExecute_Msg".GetLocalizedValue<string>());
            if (reportInfos == null)
                return;
            try
            {
                // Select is lazy, so the printing wrappers are created only when ShowReportPrint
                // enumerates them. Any error thrown while they are built therefore still falls
                // inside this try block.
                var printReportInformations =
                    reportInfos.Select(
                                      r =>
                                      new PrintingReportInformationWrapper(
                                          new PrintingReportInformation { ReportInformation = r.Model }));
                _dialogService.ShowReportPrint(printReportInformations);
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }

        private bool OnPrintReportInformationCanExecute(object id) => SelectedLibraryWrapper != null;

        /// <summary>
        /// Expects id to be a boxed Guid; the cast runs for each report in the selected library.
        /// </summary>
        private void OnConfigureReportInformationExecute(object id)
        {
            var report = SelectedLibraryWrapper.ReportInformations.FirstOrDefault(r => r.Id == (Guid)id);
            if (report == null)
                return;

            // A report open in the editing controls must be closed before it is configured. The
            // user is asked first; declining cancels, and Yes publishes UnloadReportControls with
            // that report's Id.
            var isLoadedOnTheControl = CurrentLoadedReportInformationFile != null && CurrentLoadedReportInformationFile.Id.Equals(report.Id);
            if (isLoadedOnTheControl)
            {
                var closeResult = _dialogService.ShowYesNoDialog(
                    "LibrariesViewerViewerViewModel_OnConfigureReportInformationExecute_CloseFirstQuestion_Title".GetLocalizedValue<string>(),
                    string.Format("LibrariesViewerViewerViewModel_OnConfigureReportInformationExecute_CloseFirstQuestion_Message".GetLocalizedValue<string>(),
                    CurrentLoadedReportInformationFile.Name), MessageDialogType.Information);
                if (closeResult != MessageDialogResult.Yes)
                    return;
                _eventAggregator.GetEvent<UnloadReportControls>().Publish(new List<Guid> { report.Id });
            }
            try
            {
                _dialogService.ShowReportConfiguration(report);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            // Configuration can change a report's groups, so they are reconciled afterwards. This
            // runs even when the dialog threw, because the exception is caught above.
            SetCurrentLibraryAvailableGroup(_selectedLibraryWrapper);
        }

        private void OnPreviewReportInformationExecute(object id)
        {
            // True means the user declined to continue while unsaved library changes exist.
            if (ShowUncommittedWarning())
                return;
            // The null-conditional lets preview quietly do nothing when no library is selected,
            // since this command has no CanExecute delegate.
            var rif = SelectedLibraryWrapper?.ReportInformations.FirstOrDefault(r => r.Id == (Guid)id);
            if (rif != null)
                _eventAggregator.GetEvent<PreviewReportEvent>().Publish(rif.Model);
        }

        private void OnEditReportInformationExecute(object id)
        {
            if (ShowUncommittedWarning())
                return;
            var rif = SelectedLibraryWrapper?.ReportInformations.FirstOrDefault(r => r.Id == (Guid)id);
            if (rif == null) return;
            // An invalid report is not opened. Its validation errors are logged and shown to the
            // user, and only a valid report's model is published with EditReportEvent.
            if (!rif.IsValid)
            {
                var sb = new StringBuilder();
                sb.Append(rif.GetValidationErrorList());
                _log.Error($"Error loading report: {sb}", null);
                _dialogService.ShowError("LibrariesViewerViewerViewModel_OnEditReportInformationExecute_Error_Title".GetLocalizedValue<string>(),
                                         string.Format("LibrariesViewerViewerViewModel_OnEditReportInformationExecute_Error_Message".GetLocalizedValue<string>(), sb));
            }
            else
            {
                _eventAggregator.GetEvent<EditReportEvent>().Publish(rif.Model);
            }
        }

        private void OnDuplicateReportExecute(object id)
        {
            try
            {
                // Looked up inside the try block, so a bad id or a failed lookup ends up in the
                // error dialog rather than propagating.
                var rif = SelectedLibraryWrapper?.ReportInformations.FirstOrDefault(r => r.Id == (Guid)id);
                if (rif == null)
                    return;
                // Clones the model and gives the copy a fresh Id from the library and a name with
                // a localized suffix. For example, "Pump A" becomes "Pump A - " followed by the
                // text of General_Copy.
                var newReport = new ReportInformationFileWrapper(rif.Model.Clone())
                                {
                                    Id = SelectedLibraryWrapper.Model.CreateNewReportId(),
                                    Name = $"{rif.Name} - {"General_Copy".GetLocalizedValue<string>()}"
                                };

                // A true result from the duplicate dialog cancels the duplication before any file
                // is touched.
                if (_dialogService.ShowWinReportDuplicate(newReport))
                    return;
                // The copy's path is built by replacing the text of the old Id in its SavePath
                // with the new Id. File.Copy without the overwrite flag throws if that path
                // already exists, which sends control to the catch block.
                var newSavePath = newReport.SavePath.Replace(rif.Id.ToString(), newReport.Id.ToString());
                File.Copy(rif.SavePath, newSavePath);
                newReport.SavePath = newSavePath;
                // The copy is committed before it is added and the library is saved, so the
                // duplicate is persisted immediately rather than left pending. If a later step
                // throws, the steps already done are not rolled back.
                newReport.AcceptChanges();
                SelectedLibraryWrapper.ReportInformations.Add(newReport);
                SelectedLibraryWrapper.AcceptChanges();
                _libraryDataService.SaveLibrary(SelectedLibraryWrapper.Model);
                _reportManipulationService.UpdateTemplateInformation(newReport);
            }
            catch (Exception e)
            {
                _log.Error(e);
                _dialogService.ShowError(
                    "LibrariesViewerViewerViewModel_OnDuplicateReportExecute_Error_Title".GetLocalizedValue<string>(),
                    "LibrariesViewerViewerViewModel_OnDuplicateReportExecute_Error_Message".GetLocalizedValue<string>());
            }
        }

        /// <summary>
        /// Removed reports are unloaded from the controls first, before their files are deleted
        /// below.
        /// </summary>
        private void OnApplyChangesExecute(object obj)
        {
            if (SelectedLibraryWrapper.ReportInformations.RemovedItems.Any())
                _eventAggregator.GetEvent<UnloadReportControls>().Publish(SelectedLibraryWrapper.ReportInformations.RemovedItems.Select(r => r.Id).ToList());

            foreach (var r in SelectedLibraryWrapper.ReportInformations.RemovedItems)
            {
                try
                {
                    // A failed delete is logged and the loop moves on; the library is still
                    // committed and saved afterwards.
                    File.Delete(r.SavePath);
                }
                catch (Exception e)
                {
                    // the report file may already be gone or unreachable; the report is removed from the library regardless
                    _log.Error(e);
                }

            }
            // The commit and save happen in that order, after the file deletions, so the saved
            // library no longer lists the removed reports.
            SelectedLibraryWrapper.AcceptChanges();
            _libraryDataService.SaveLibrary(SelectedLibraryWrapper.Model);
            SetCurrentLibraryAvailableGroup(_selectedLibraryWrapper);
            // Re-queries the commands because removals may leave the library empty, which switches
            // multi-select mode off.
            InvalidateCommands();
        }

        private bool OnApplyChangesCanExecute(object arg) => SelectedLibraryWrapper != null;

        private void OnRejectChangesExecute(object obj)
        {
            // Assumes a library is selected; both Save and the command's CanExecute ensure that.
            SelectedLibraryWrapper.RejectChanges();
        }

        private bool OnRejectChangesCanExecute(object arg) => SelectedLibraryWrapper != null;

        /// <summary>
        /// Returns true only when some library has pending changes and the user answers No; callers
        /// then abort. Answering Yes lets the action go ahead with the changes still unsaved.
        /// </summary>
        private bool ShowUncommittedWarning()
        {
            if (!LibraryWrappers.IsChanged)
                return false;
            var result = _dialogService.ShowYesNoDialog("LibrariesViewerViewerViewModel_ShowUncommittedWarning_IncomittedQuestion_Title".GetLocalizedValue<string>(),
                "LibrariesViewerViewerViewModel_ShowUncommittedWarning_IncomittedQuestion_Message".GetLocalizedValue<string>(), MessageDialogType.Warning);
            return result == MessageDialogResult.No;
        }

        /// <summary>
        /// With a null id, returns the reports marked IsSelected; otherwise returns the single
        /// report whose Id equals the Guid. An empty result shows the caller's message and returns
        /// null, which every caller treats as a cancel. A library must be selected.
        /// </summary>
        private List<ReportInformationFileWrapper> GetSelectedReportInformation(object id, string message)
        {
            var reportInfos = id == null
                                  ? SelectedLibraryWrapper.ReportInformations.Where(r => r.IsSelected).ToList()
                                  : SelectedLibraryWrapper.ReportInformations.Where(r => r.Id == (Guid)id).ToList();
            if (reportInfos.Any())
                return reportInfos;

            _dialogService.ShowInfo("LibrariesViewerViewerViewModel_GetSelectedReportInformation_NoneSelected_Title".GetLocalizedValue<string>(), message);
            return null;
        }

        #endregion
        /// <summary>
        /// Builds or reconciles a library's group list from the group names the data service
        /// reports for it. The synthetic "All" group has Id 1 and exists only while real groups
        /// exist. Any error is logged and swallowed, leaving the list as it was.
        /// </summary>
        private void SetCurrentLibraryAvailableGroup(LibraryFileWrapper selectedLibraryWrapper)
        {
            if (selectedLibraryWrapper == null)
                return;
            try
            {
                // The internal Name stays "All" so it can be found again; only DisplayName follows
                // the current language.
                var allGroup = new Group { Id = 1, Name = "All", DisplayName = "General_All".GetLocalizedValue<string>() };
                // Real groups use the stored name as both Name and DisplayName and are not given
                // an Id, so only "All" matches the Id 1 lookup.
                var libraryGroups = _libraryDataService.GetGroupNameByLibraryId(selectedLibraryWrapper.Id).Select(s => new Group { Name = s, DisplayName = s }).ToList();
                if (selectedLibraryWrapper.GroupNames == null)
                {
                    // no need to add the all groups if no actual group exists. If they add a new rif they will have their new group and the "all" middle man
                    if (libraryGroups.Count > 0)
                        libraryGroups.Insert(0, allGroup);
                    selectedLibraryWrapper.GroupNames = new ChangeTrackingCollection<GroupWrapper>(libraryGroups.Select(g => new GroupWrapper(g)));
                    // Selects "All" when it was added; with no real groups this leaves
                    // SelectedGroup null.
                    selectedLibraryWrapper.SelectedGroup = selectedLibraryWrapper.GroupNames.FirstOrDefault(g => g.Id == 1);
                }
                else
                {
                    // they just configured a report so we want to make sure that its groups match whats in the rifs
                    foreach (var group in libraryGroups)
                    {
                        // Adding compares names exactly, while the removal pass below ignores
                        // case.
                        var containedGroup = selectedLibraryWrapper.GroupNames.FirstOrDefault(g => g.Name == group.Name);

                        if (containedGroup == null)
                            selectedLibraryWrapper.GroupNames.Add(new GroupWrapper(group));
                    }
                    // remove groups that no longer exist in the library
                    foreach (var group in selectedLibraryWrapper.GroupNames.Where(gn => gn.Name != allGroup.Name && !libraryGroups.Any(g => g.Name.Equals(gn.Name, StringComparison.InvariantCultureIgnoreCase))).ToList())
                    {
                        selectedLibraryWrapper.GroupNames.Remove(group);
                    }

                    // The "All" entry follows the real groups: it is inserted at the front when
                    // groups exist and removed when none exist. Otherwise only its display text is
                    // refreshed, which is how a language change reaches it.
                    var allInGroup = selectedLibraryWrapper.GroupNames.FirstOrDefault(g => g.Name == "All");
                    if (libraryGroups.Any() && allInGroup == null)
                        selectedLibraryWrapper.GroupNames.Insert(0, new GroupWrapper(allGroup));
                    else if (!libraryGroups.Any() && allInGroup != null)
                        selectedLibraryWrapper.GroupNames.Remove(allInGroup);
                    else if (allInGroup != null)
                        allInGroup.DisplayName = allGroup.DisplayName;

                    // Only the reconciled list is committed, so group maintenance never counts as a
                    // pending change and reports removed but not yet applied stay pending.
                    selectedLibraryWrapper.GroupNames.AcceptChanges();
                }
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }
        
        /// <summary>
        /// Renames each command from its resource key in the current language, then re-localizes
        /// the selected library's "All" group through the group refresh.
        /// </summary>
        private void SetReportInformationCommandLanguage()
        {
            ReportInformationCommands.ForEach(c => c.Name = c.ResourceName.GetLocalizedValue<string>());
            if (SelectedLibraryWrapper != null)
                SetCurrentLibraryAvailableGroup(SelectedLibraryWrapper);
        }

        /// <summary>
        /// Raises CanExecuteChanged so bound controls re-query whether each command is enabled.
        /// This also re-runs the multi-select CanExecute, with its side effect of switching that
        /// mode off for a library with no reports.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)ToggleMultiSelectedModeCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)DeleteReportInformationCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ConfigureReportInformationCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)PrintReportInformationCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ExportReportInformationCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)EditReportInformationCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)PreviewReportInformationCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ApplyChangesCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)RejectChangesCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ToggleMultiSelectedModeCommand).RaiseCanExecuteChanged();
        }
    }
}
