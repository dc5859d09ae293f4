/*
 * Load wraps either the given library or a fresh one, validates it against all the other libraries
 * and ties the Save command's enabled state to the wrapper's IsValid. Save fills in a missing
 * report folder, accepts the edits, adds the library through the library service and publishes
 * LibraryCreatorCreateEvent, then asks for the window to close through LibraryCreatorCloseEvent.
 * Close publishes the same close event. OnClosing handles the window's Closing and decides whether
 * pending edits are dropped or the close is cancelled. ChangeReportSavePathCommand reads
 * LibraryCreate without a null check, so Load must run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.ViewModels
{
    /// <summary>
    /// Creates a library or edits one in place. Saving writes the library file at once and
    /// announces it through LibraryCreatorCreateEvent; closing unsaved edits asks first and then
    /// undoes them.
    /// </summary>
    public class LibraryCreateViewModel : ModelWrappers.Wrapper.Base.Observable, ILibraryCreateViewModel
    {
        #region Fields

        private readonly IDialogService _dialogService;
        private readonly ILibraryFileDataService _libraryDataService;
        private readonly IConfigurationDataFileService _configurationDataFileService;
        /// <summary>
        /// Set only by Load and null until then; Save's CanExecute and OnClosing both check for
        /// that.
        /// </summary>
        private LibraryCreateWrapper _libraryCreate;
        private bool _isProcessing;

        #endregion

        #region Properties

        /// <summary>
        /// The create and close events are published on this aggregator; the container makes it a
        /// single instance, so anything resolving IEventAggregator gets this same one.
        /// </summary>
        public IEventAggregator EventAggregator { get; }

        public LibraryCreateWrapper LibraryCreate
        {
            get { return _libraryCreate; }
            private set
            {
                _libraryCreate = value;
                OnPropertyChanged();
            }
        }

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;
                OnPropertyChanged();
                // Save is re-evaluated here, so its button is disabled while a save runs.
                InvalidateCommands();
            }
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; }

        public ICommand ChangeReportSavePathCommand { get; }

        public ICommand CloseCommand { get; }

        #endregion

        #region Constructors

        public LibraryCreateViewModel(IDialogService dialogService, IEventAggregator eventAggregator,
            ILibraryFileDataService libraryDataService, IConfigurationDataFileService configurationDataFileService)
        {
            _dialogService = dialogService;
            _libraryDataService = libraryDataService;
            _configurationDataFileService = configurationDataFileService;

            EventAggregator = eventAggregator;
            // Only Save has a CanExecute; the folder and close commands are always enabled.
            SaveCommand = new DelegateCommand(OnSaveCommandExecute, OnSaveCommandCanExecute);
            ChangeReportSavePathCommand = new DelegateCommand(OnChangeReportSavePathExecute);
            CloseCommand = new DelegateCommand(OnCloseCommandExecute);
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null library starts a new one in the configured library folder; an existing library is
        /// edited through its own model.
        /// </summary>
        public void Load(LibraryFile libraryFile)
        {
            if (libraryFile == null)
                libraryFile = new LibraryFile
                {
                    Id = _libraryDataService.GetNewId(),
                    CreatedDate = DateTime.Now,
                    Savepath = _configurationDataFileService.Configuration.LibrarySaveFolder,
                    ReportInformations = new List<ReportInformationFile>()
                };

            LibraryCreate = new LibraryCreateWrapper(new LibraryCreate { Library = libraryFile });
            // The name and the report folder must differ from every other library's.
            LibraryCreate.Library.CurrentLibraryFiles = _libraryDataService.GetAll();
            // Validated at once, so IsValid is correct before any edit and Save's first CanExecute
            // query sees it.
            LibraryCreate.Library.Validate();

            // Save is refreshed only when IsValid changes. Apart from IsProcessing, which
            // refreshes Save itself, IsValid is the only thing its CanExecute depends on.
            LibraryCreate.Library.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(LibraryCreate.Library.IsValid))
                    InvalidateCommands();
            };
        }

        /// <summary>
        /// Unsaved edits are confirmed before the window closes: Yes undoes them, No keeps the
        /// window open.
        /// </summary>
        public void OnClosing(CancelEventArgs e)
        {
            // With no wrapper or no pending edits, the window closes without asking.
            if (LibraryCreate == null || !LibraryCreate.IsChanged) return;

            var result = _dialogService.ShowYesNoDialog("LibraryCreateViewModel_OnLosing_Question_Title".GetLocalizedValue<string>(),
                "LibraryCreateViewModel_OnLosing_Question_Message".GetLocalizedValue<string>(), MessageDialogType.Warning);

            // Any answer other than Yes cancels the close.
            if (result == MessageDialogResult.Yes)
                LibraryCreate.RejectChanges();
            else
                e.Cancel = true;
        }

        private bool OnSaveCommandCanExecute(object arg)
        {
            return LibraryCreate != null && LibraryCreate.Library.IsValid && !IsProcessing;
        }

        private void OnSaveCommandExecute(object arg)
        {
            IsProcessing = true;
            try
            {
                // For example, with LibrarySaveFolder "Libs", the name "Sales" and no folder
                // chosen, Path.Combine makes ReportSavePath Libs\Sales.
                var library = LibraryCreate.Library;
                // Without a chosen folder the reports go to a folder named after the library in
                // the library folder.
                if (string.IsNullOrWhiteSpace(library.ReportSavePath))
                    library.ReportSavePath = Path.Combine(_configurationDataFileService.Configuration.LibrarySaveFolder, library.Name);

                // The edits are accepted before the close event below, so OnClosing finds nothing
                // pending and does not ask.
                LibraryCreate.AcceptChanges();
                _libraryDataService.Add(library.Model);
                EventAggregator.GetEvent<LibraryCreatorCreateEvent>().Publish(new LibraryListItem { Id = library.Id, Name = library.Name });
            }
            finally
            {
                // Reset in finally, so Save is enabled again even when the save throws.
                IsProcessing = false;
            }

            // This sits outside the try, so it is reached only when the save did not throw; after
            // an exception the window stays open.
            EventAggregator.GetEvent<LibraryCreatorCloseEvent>().Publish(true);
        }

        private void OnChangeReportSavePathExecute(object arg)
        {
            var path = _dialogService.ShowFolderBrowse("LibraryCreateViewModel_OnChangeReportSavePathExecute_ShowFolderBrowse_Title".GetLocalizedValue<string>());

            // Directory.Exists also returns false for a null or empty path, so such a result ends
            // here with an error and ReportSavePath keeps its old value.
            if (!Directory.Exists(path))
            {
                _dialogService.ShowError("LibraryCreateViewModel_OnChangeReportSavePathExecute_pathNoExists_Error_Title".GetLocalizedValue<string>(),
                    "LibraryCreateViewModel_OnChangeReportSavePathExecute_pathNoExists_Error_Message".GetLocalizedValue<string>());
                return;
            }

            LibraryCreate.Library.ReportSavePath = path;
        }

        /// <summary>
        /// The window's closing asks about unsaved edits.
        /// </summary>
        private void OnCloseCommandExecute(object arg)
        {
            EventAggregator.GetEvent<LibraryCreatorCloseEvent>().Publish(true);
        }

        /// <summary>
        /// SaveCommand is the only command with a CanExecute, so it is the only one refreshed.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)SaveCommand).RaiseCanExecuteChanged();
        }

        #endregion
    }
}
