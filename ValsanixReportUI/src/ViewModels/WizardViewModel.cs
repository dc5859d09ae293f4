/*
 * Drives a multi-page setup wizard that edits one shared OptionsWrapper for appearance, language,
 * data sources, libraries and the repository connection. The constructor loads the stored options
 * and libraries, wraps them, fills culture, theme and accent lists from services, hooks live theme
 * and culture switching, and shows page 1. Each page is built fresh from a factory and gets the
 * same Options as its DataContext, so edits made on any page accumulate in one change-tracked
 * object. Create, edit and delete commands change only the in-memory wrapper collections, except
 * that edit dialogs and library events act at once. Closing pushes the collected changes to files,
 * the library store and the configuration, and then publishes CloseWizardEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valsanix.Report.Common;
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.DataAccess.Repositories.Files;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.Views.Wizard;
using Prism.Events;

namespace Valsanix.Report.UI.ViewModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class WizardViewModel : Observable, IWizardViewModel
    {
        private readonly IDialogService _dialogService;
        private readonly ILibraryFileDataService _libraryDataService;
        private readonly IReportManipulationService _reportManipulationService;
        private readonly IOptionsDataRepository _optionsDataRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILanguageService _languageService;
        private readonly IConfigurationDataFileService _configurationDataFileService;
        private readonly Common.Logger.ILogger _log;
        /// <summary>
        /// Page factories keyed by page number, starting at 1 and assumed to be consecutive,
        /// because navigation only adds or subtracts one from _pageIndex and looks up the result.
        /// </summary>
        private readonly Dictionary<int, Func<IWizardPage>> _pages;

        /// <summary>
        /// True only from page 2 onward. For example, with _pageIndex 1, 1 - 1 &gt; 0 is false.
        /// </summary>
        public bool CanGoPrevious => _pageIndex - 1 > 0;
        /// <summary>
        /// Compares against the number of pages, so keys must run 1..Count. With 3 pages and
        /// _pageIndex 3, 4 &lt;= 3 is false and Next is disabled on the last page.
        /// </summary>
        public bool CanGoNext => _pageIndex + 1 <= _pages.Count;

        public OptionsWrapper Options { get; }

        public List<NamedCommandViewModel> DataSourceOptionsCommands { get; }
        public List<NamedCommandViewModel> LibraryOptionsCommands { get; }
        /// <summary>
        /// Key in _pages of the page now shown. The constructor sets it to 1, and the navigation
        /// commands move it by one.
        /// </summary>
        private int _pageIndex;
        private IWizardPage _currentWizardControl;

        public IWizardPage CurrentWizardControl
        {
            get => _currentWizardControl;
            set
            {
                _currentWizardControl = value;
                OnPropertyChanged(nameof(CurrentWizardControl));
            }
        }

        public System.Windows.Input.ICommand PreviousWizardCommand { get; }
        public System.Windows.Input.ICommand NextWizardCommand { get; }
        public System.Windows.Input.ICommand CloseWizardCommand { get; }
        public System.Windows.Input.ICommand SetLookAndFeelCommand { get; }
        public System.Windows.Input.ICommand CreateDataSourceCommand { get; }
        public System.Windows.Input.ICommand EditDatasourceCommand { get; }
        public System.Windows.Input.ICommand DeleteDatasourceCommand { get; }
        public System.Windows.Input.ICommand CreateLibraryCommand { get; }
        public System.Windows.Input.ICommand EditLibraryCommand { get; }
        public System.Windows.Input.ICommand DeleteLibraryCommand { get; }
        public System.Windows.Input.ICommand ChangeValsanixRepositoryConnection { get; }

        public WizardViewModel(IDialogService dialogService, 
            ILibraryFileDataService libraryDataService,
            IReportManipulationService reportManipulationService,
            IOptionsDataRepository optionsDataRepository,
            IEventAggregator eventAggregator,
            IThemeService themeService,
            ILanguageService languageService,
            IConfigurationDataFileService configurationDataFileService,
            IIocService iocService,
            Common.Logger.ILogger log)
        {
            _dialogService = dialogService;
            _libraryDataService = libraryDataService;
            _reportManipulationService = reportManipulationService;
            _optionsDataRepository = optionsDataRepository;
            _eventAggregator = eventAggregator;
            _languageService = languageService;
            _configurationDataFileService = configurationDataFileService;
            _pages = iocService.GetWizardPages();
            _log = log;
            SetLookAndFeelCommand = new DelegateCommand(OnSetLookAndFeelExecute);
            PreviousWizardCommand = new DelegateCommand(OnPreviousWizardCommandExecute, OnPreviousWizardCommandCanExecute);
            NextWizardCommand = new DelegateCommand(OnNextWizardCommandExecute, OnNextWizardCommandCanExecute);
            CloseWizardCommand = new DelegateCommand(OnCloseWizardCommandExecute, OnCloseWizardCommandCanExecute);
            CreateDataSourceCommand = new DelegateCommand(OnCreateNewDataSourceExecute);
            EditDatasourceCommand = new DelegateCommand(OnEditDatasourceExecute);
            DeleteDatasourceCommand = new DelegateCommand(OnDeleteDatasourceExecute);
            EditLibraryCommand = new DelegateCommand(OnEditLibraryExecute);
            CreateLibraryCommand = new DelegateCommand(OnCreateNewLibraryExecute);
            DeleteLibraryCommand = new DelegateCommand(OnDeleteLibraryExecute);
            ChangeValsanixRepositoryConnection = new DelegateCommand(OnChangeValsanixRepositoryExecute);

            DataSourceOptionsCommands = new List<NamedCommandViewModel>
            {
                new NamedCommandViewModel { ResourceName = "General_Edit", Command = EditDatasourceCommand},
                new NamedCommandViewModel { ResourceName = "General_Delete", Command = DeleteDatasourceCommand}
            };

            LibraryOptionsCommands = new List<NamedCommandViewModel>
            {
                new NamedCommandViewModel { ResourceName = "General_Edit", Command = EditLibraryCommand},
                new NamedCommandViewModel { ResourceName = "General_Delete", Command = DeleteLibraryCommand}
            };

            // The libraries are read from the library service and put into the model before it is
            // wrapped, so the wrapper's change tracking starts from the stored library set.
            var options = _optionsDataRepository.Options;
            options.LibraryOptions.Libraries = libraryDataService.GetAll().ToList();
            Options = new OptionsWrapper(options);
            Options.GeneralOptions.CultureInformation.Cultures = new ChangeTrackingCollection<CultureInfoFlagViewModelWrapper>(
                _languageService.GetCultures().Select(c => new CultureInfoFlagViewModelWrapper(c)));

            Options.ColorSchemeOptions.AppThemes =
                new ChangeTrackingCollection<ThemeColorDataWrapper>(themeService.GetThemes.Select(t =>
                    new ThemeColorDataWrapper(t)));

            Options.ColorSchemeOptions.AccentColors =
                new ChangeTrackingCollection<AccentColorDataWrapper>(themeService.GetAccent.Select(a =>
                    new AccentColorDataWrapper(a)));

            // The selection is matched by name against the stored default. If no entry has that
            // name, the selection is null.
            Options.ColorSchemeOptions.SelectedAccent = Options.ColorSchemeOptions.AccentColors
                .FirstOrDefault(a => a.Name == options.ColorSchemeOptions.DefaultAccent);

            Options.ColorSchemeOptions.SelectedTheme = Options.ColorSchemeOptions.AppThemes
                .FirstOrDefault(a => a.Name == options.ColorSchemeOptions.DefaultTheme);

            // Applies a theme or accent change to the running application as soon as the default
            // changes, before anything is saved.
            Options.ColorSchemeOptions.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(ColorSchemeOptionsWrapper.DefaultAccent) ||
                    args.PropertyName == nameof(ColorSchemeOptionsWrapper.DefaultTheme))
                {
                    themeService.ChangeAppTheme(Options.ColorSchemeOptions.DefaultTheme,
                        Options.ColorSchemeOptions.DefaultAccent);
                }
            };

            // Reacts only to a change of the culture name. It switches the language service and
            // then rebinds the selection and the localized command labels.
            Options.GeneralOptions.CultureInformation.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != "Name") return;
                _languageService.SetCulture(Options.GeneralOptions.CultureInformation.SelectedCulture.Name);
                SetSelectedLanguage();
            };

            _eventAggregator.GetEvent<LibraryCreatorCreateEvent>().Subscribe(OnLibraryCreated);
            _eventAggregator.GetEvent<ApplicationLoadedEvent>().Subscribe(OnApplicationLoaded);
            // The command lists must already exist at this point, because SetSelectedLanguage also
            // relabels them.
            SetSelectedLanguage();
            CurrentWizardControl = _pages[1]();
            CurrentWizardControl.DataContext = Options;
            _pageIndex = 1;
            // Runs last, after Options is built, because it inspects and fills
            // Options.DataSourcesOptions.
            CreateDefaultConnections();
        }

        /// <summary>
        /// Close is allowed only while every wrapped option passes validation.
        /// </summary>
        private bool OnCloseWizardCommandCanExecute(object arg)
        {
            return Options.IsValid;
        }

        /// <summary>
        /// The steps run in a fixed order. General and library changes read the tracked state,
        /// including the Added, Removed and ModifiedItems of the libraries, before
        /// Options.AcceptChanges and the save. Any exception skips the remaining steps, including
        /// clearing ShowWizard, and is only logged. The finally block still closes the wizard
        /// either way.
        /// </summary>
        private void OnCloseWizardCommandExecute(object obj)
        {
            try
            {
                ProcessGeneralChanges();
                ProcessLibrariesChanges();
                SetDefaultReportStyle();
                Options.AcceptChanges();
                _optionsDataRepository.SaveToFile(Options.Model);
                _reportManipulationService.CreateValsanixStandardReports();

                // Clearing ShowWizard and saving the configuration is the last step of the try. It
                // is reached only when every earlier step succeeded.
                _configurationDataFileService.Configuration.ShowWizard = false;
                _configurationDataFileService.SaveToFile(_configurationDataFileService.Configuration);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            finally
            {
                InvalidateCommands();
                _eventAggregator.GetEvent<CloseWizardEvent>().Publish(true);
            }
        }

        /// <summary>
        /// Raising PropertyChanged for both flags here keeps bound CanGoNext and CanGoPrevious
        /// values current whenever the command is queried.
        /// </summary>
        private bool OnPreviousWizardCommandCanExecute(object arg)
        {
            OnPropertyChanged(nameof(CanGoNext));
            OnPropertyChanged(nameof(CanGoPrevious));
            return CanGoPrevious;
        }

        private void OnPreviousWizardCommandExecute(object obj)
        {
            // Decrements first and then looks up the factory, so a new page instance is built each
            // time. The guard in CanGoPrevious keeps the key at 1 or above.
            CurrentWizardControl = _pages[--_pageIndex]();
            CurrentWizardControl.DataContext = Options;
            InvalidateNavigationCommands();
        }

        private bool OnNextWizardCommandCanExecute(object arg)
        {
            OnPropertyChanged(nameof(CanGoNext));
            OnPropertyChanged(nameof(CanGoPrevious));
            return CanGoNext;
        }

        private void OnNextWizardCommandExecute(object obj)
        {
            // Increments before the lookup. CanGoNext keeps the new key within 1..Count, so the
            // dictionary lookup finds a factory.
            CurrentWizardControl = _pages[++_pageIndex]();
            CurrentWizardControl.DataContext = Options;
            OnPropertyChanged(nameof(CanGoPrevious));
            OnPropertyChanged(nameof(CanGoNext));
            InvalidateNavigationCommands();
        }
        /// <summary>
        /// Runs again once the application has loaded, to rebind the selected culture and relabel
        /// the commands.
        /// </summary>
        private void OnApplicationLoaded(bool arg)
        {
            SetSelectedLanguage();
        }

        /// <summary>
        /// Ignores null and any library whose Id is already listed. The full library is reloaded by
        /// Id from the data service instead of using the list item, and the new wrapper lands in
        /// the tracked collection.
        /// </summary>
        private void OnLibraryCreated(LibraryListItem libraryListItem)
        {
            if (libraryListItem != null && Options.LibraryOptions.Libraries.All(l => l.Id != libraryListItem.Id))
                Options.LibraryOptions.Libraries.Add(new LibraryFileWrapper(_libraryDataService.GetById(libraryListItem.Id)));
        }

        private void OnCreateNewLibraryExecute(object obj)
        {
            // A null argument opens the creator for a new library. The result arrives later
            // through LibraryCreatorCreateEvent and OnLibraryCreated.
            _dialogService.ShowLibraryCreator(null);
        }

        private void OnCreateNewDataSourceExecute(object obj)
        {
            // The dialog edits the connection through the wrapper. An id is assigned and it is
            // added only when the result is valid, so a cancelled or incomplete entry leaves the
            // list unchanged.
            var connection = new ValsanixConnection();
            // The result is checked on the next line, so this call is expected to return only
            // after the dialog closes. ShowConnectionTypes lets the user choose the connection
            // type.
            _dialogService.ShowConnectionStringCreator(new ValsanixConnectionWrapper(connection) {ShowConnectionTypes = true});
            if (!connection.IsValid()) return;
            connection.Id = Options.DataSourcesOptions.Model.GetNewId();
            Options.DataSourcesOptions.ValsanixConnections.Add(new ValsanixConnectionWrapper(connection));
        }

        /// <summary>
        /// The command parameter is expected to be a boxed Guid. If no library matches, null is
        /// passed, the same argument the create command uses.
        /// </summary>
        private void OnEditLibraryExecute(object id)
        {
            var libraryId = (Guid) id;
            _dialogService.ShowLibraryCreator(Options.LibraryOptions.Libraries.FirstOrDefault(l => l.Id == libraryId));
        }

        /// <summary>
        /// Removal only touches the tracked collection. The library is deleted from storage later,
        /// on close, through RemovedItems in ProcessLibrariesChanges.
        /// </summary>
        private void OnDeleteLibraryExecute(object id)
        {
            if (id == null) return;
            var libraryToRemove =
                Options.LibraryOptions.Libraries.FirstOrDefault(l => l.Id == (Guid) id);

            if (libraryToRemove  == null)
            {
                _dialogService.ShowError(
                    LocalizationExtentions.GetLocalizedValue<string>(
                        "WizardViewModel_OnDeleteLibraryExecute_Error_LibraryNotFound_Message_Title"),
                    string.Format(
                        LocalizationExtentions.GetLocalizedValue<string>(
                            "WizardViewModel_OnDeleteLibraryExecute_Error_LibraryNotFound_Message"), id));
            }
            else if (libraryToRemove.ReportInformations.Any())
            {
                _dialogService.ShowError(
                    LocalizationExtentions.GetLocalizedValue<string>(
                        "WizardViewModel_OnDeleteLibraryExecute_Error_LibraryContainsReprot_Message_Title"),
                    LocalizationExtentions.GetLocalizedValue<string>(
                        "WizardViewModel_OnDeleteLibraryExecute_Error_LibraryContainsReprot_Message"));
            }
            else
            {
                Options.LibraryOptions.Libraries.Remove(libraryToRemove);
            }
        }

        /// <summary>
        /// Builds a temporary connection from the current repository connection string. After the
        /// dialog returns, its connection string and server are copied back without a validity
        /// check. The dialog hides the connection-type choice.
        /// </summary>
        private void OnChangeValsanixRepositoryExecute(object arg)
        {
            var connection =
                new ValsanixConnection()
                {
                    Name = $"Valsanix {LocalizationExtentions.GetLocalizedValue<string>("General_Repository")}",
                    Database = "MultiMax"
                };
            connection.SetConnectionString(Options.GeneralOptions.SymmertyRepository.ConnectionString);
            _dialogService.ShowConnectionStringCreator(new ValsanixConnectionWrapper(connection) { ShowConnectionTypes = false });
            Options.GeneralOptions.SymmertyRepository.ConnectionString = connection.GetConnectionString();
            Options.GeneralOptions.SymmertyRepository.Server = connection.Server;
        }

        /// <summary>
        /// Guid.Empty is treated as no selection and does nothing.
        /// </summary>
        private void OnEditDatasourceExecute(object id)
        {
            var connectionId = (Guid)id;
            if (connectionId == Guid.Empty) return;
            var connection = Options.DataSourcesOptions.ValsanixConnections.FirstOrDefault(c => c.Id == connectionId);
            if (connection == null)
            {
                _dialogService.ShowError(
                    LocalizationExtentions.GetLocalizedValue<string>(
                                                        "WizardViewModel_OnEditDatasourceExecute_Error_DataSourceNotFound_Message_Title"),
                    string.Format(
                        LocalizationExtentions.GetLocalizedValue<string>(
                            "WizardViewModel_OnEditDatasourceExecute_Error_DataSourceNotFound_Message"), connectionId));
            }
            else
            {
                // The dialog edits the existing wrapper in place, so the changes are tracked on
                // that wrapper and persist with Options. Nothing is copied back afterwards.
                connection.ShowConnectionTypes = true;
                _dialogService.ShowConnectionStringCreator(connection);
            }
        }

        /// <summary>
        /// Three outcomes: not found shows an error, in use by any report shows an error, and
        /// otherwise the entry is removed from the tracked collection only.
        /// </summary>
        private void OnDeleteDatasourceExecute(object id)
        {
            if (id == null) return;
            var connectionToRemove =
                Options.DataSourcesOptions.ValsanixConnections.FirstOrDefault(l => l.Id == (Guid) id);

            if (connectionToRemove == null)
            {
                _dialogService.ShowError(
                    LocalizationExtentions.GetLocalizedValue<string>(
                        "WizardViewModel_OnDeleteDatasourceExecute_DataSourceNotFound_Message_Title"),
                    string.Format(
                        LocalizationExtentions.GetLocalizedValue<string>(
                            "WizardViewModel_OnDeleteDatasourceExecute_DataSourceNotFound_Message"), id));
            }
            else if (_libraryDataService.GetAll().SelectMany(l => l.ReportInformations).SelectMany(r => r.ValsanixConnections).Any(c => c.Id.ToString() == id.ToString()))
            {
                _dialogService.ShowError(
                    LocalizationExtentions.GetLocalizedValue<string>(
                        "WizardViewModel_OnDeleteDatasourceExecute_DataSourceInUse_Message_Title"),
                    LocalizationExtentions.GetLocalizedValue<string>(
                        "WizardViewModel_OnDeleteDatasourceExecute_DataSourceInUse_Message"));
            }
            else
            {
                Options.DataSourcesOptions.ValsanixConnections.Remove(connectionToRemove);
            }
        }

        /// <summary>
        /// Part of the close sequence and must run before Options.AcceptChanges.
        /// </summary>
        private void ProcessGeneralChanges()
        {
            // When the repository is switched off, its connection string is cleared so nothing
            // stale is saved.
            if (!Options.GeneralOptions.SymmertyRepository.IsUsed)
                Options.GeneralOptions.SymmertyRepository.ConnectionString = null;

            try
            {
                // This step uses SelectedCulture.Model.Name, while the live handler uses
                // SelectedCulture.Name. A null SelectedCulture throws here and falls into the
                // catch.
                _languageService.SetCulture(Options.GeneralOptions.CultureInformation.SelectedCulture.Model.Name);
                // The culture list is rebuilt from the language service after the culture is set.
                // The old wrapper instances are gone afterwards, so SetSelectedLanguage must
                // rebind SelectedCulture to a new instance.
                Options.GeneralOptions.CultureInformation.Cultures.Clear();
                foreach (var cultureInfoFlagViewModel in _languageService.GetCultures())
                {
                    Options.GeneralOptions.CultureInformation.Cultures.Add(new CultureInfoFlagViewModelWrapper(cultureInfoFlagViewModel));
                }
                SetSelectedLanguage();
            }
            catch (Exception ex)
            {
                // On failure the error is logged and Stimulsoft's report localization falls back
                // to its defaults. Close continues with the next step.
                _log.Error(ex);
                Stimulsoft.Report.StiOptions.Localization.LoadDefault();
            }
        }

        /// <summary>
        /// Fills the default style only when none is set and the configured default file exists.
        /// For example, an empty DefaultStyleFile with an existing DefaultStyleFilePath takes that
        /// path, while any non-blank value is kept as it is.
        /// </summary>
        private void SetDefaultReportStyle()
        {
            if (!string.IsNullOrWhiteSpace(Options.GeneralOptions.ReportStyleInformation.DefaultStyleFile) ||
                !File.Exists(UiConfigurationHelper.Settings.DefaultStyleFilePath)) return;
            Options.GeneralOptions.ReportStyleInformation.DefaultStyleFile =
                UiConfigurationHelper.Settings.DefaultStyleFilePath;
        }

        /// <summary>
        /// Moves the library folder if its location changed, then writes the tracked library
        /// changes to the data service. Deletions run before additions and modifications.
        /// </summary>
        private void ProcessLibrariesChanges()
        {
            if (Options.LibraryOptions.LibraryFolderLocationIsChanged)
            {
                // The new folder is saved to the configuration before any files are moved. If the
                // move fails, the configuration already points to the new location.
                _configurationDataFileService.Configuration.LibrarySaveFolder =
                    Options.LibraryOptions.LibraryFolderLocation;
                _configurationDataFileService.SaveToFile(_configurationDataFileService.Configuration);

                // The user is asked only when the old folder exists and has content. If it is
                // missing or empty, no folder is created in this method.
                if (Directory.Exists(Options.LibraryOptions.LibraryFolderLocationOriginalValue) &&
                    Directory.EnumerateFileSystemEntries(Options.LibraryOptions.LibraryFolderLocationOriginalValue)
                        .Any())
                {
                    var result = _dialogService.ShowYesNoDialog(
                        LocalizationExtentions.GetLocalizedValue<string>(
                            "WizardViewModel_ProcessLibrariesChanges_Question_MoveExsitingLibraries_Title"),
                        LocalizationExtentions.GetLocalizedValue<string>(
                            "WizardViewModel_ProcessLibrariesChanges_Question_MoveExsitingLibraries_Message"),
                        MessageDialogType.Information);

                    if (result == MessageDialogResult.Yes)
                    {
                        try
                        {
                            var source = new DirectoryInfo(Options.LibraryOptions.LibraryFolderLocationOriginalValue);
                            var dest = Directory.CreateDirectory(Options.LibraryOptions.LibraryFolderLocation);

                            // The copy goes through a temporary folder, which is then deleted. The
                            // original folder is left in place. This two-step copy means the
                            // destination can lie inside the source without copying into itself
                            // during the walk.
                            var tempDir = CommonIoExtensions.GetTempPath();
                            source.CopyAll(tempDir);
                            tempDir.CopyAll(dest);
                            Directory.Delete(tempDir.FullName, true);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            _dialogService.ShowError(
                                LocalizationExtentions.GetLocalizedValue<string>(
                                    "WizardViewModel_ProcessLibrariesChanges_Error_UnAuthorised_Message_Title"),
                                LocalizationExtentions.GetLocalizedValue<string>(
                                    "WizardViewModel_ProcessLibrariesChanges_Error_UnAuthorised_Message"));
                            // The error is shown and then rethrown, so the close handler logs it
                            // and skips all later save steps.
                            throw;
                        }
                        catch (PathTooLongException)
                        {
                            _dialogService.ShowError(
                                LocalizationExtentions.GetLocalizedValue<string>(
                                    "WizardViewModel_ProcessLibrariesChanges_Error_PathTooLong_Message_Title"),
                                LocalizationExtentions.GetLocalizedValue<string>(
                                    "WizardViewModel_ProcessLibrariesChanges_Error_PathTooLong_Message"));
                            throw;
                        }
                    }
                    else
                    {
                        // Declining the move still creates the new folder, so later saves have a
                        // target. Existing libraries stay in the old folder.
                        Directory.CreateDirectory(Options.LibraryOptions.LibraryFolderLocation);
                    }
                }
            }

            foreach (var library in Options.LibraryOptions.Libraries.RemovedItems)
                _libraryDataService.Delete(library.Id);

            foreach (var library in Options.LibraryOptions.Libraries.AddedItems)
                _libraryDataService.Add(library.Model);

            // Modified libraries are saved through Add, the same call used for new ones.
            foreach (var library in Options.LibraryOptions.Libraries.ModifiedItems)
                _libraryDataService.Add(library.Model);

        }

        /// <summary>
        /// Finds the culture whose Name matches CultureInformation.Name and sets it as selected, or
        /// sets null if none matches. It then relabels the command lists in the current language.
        /// </summary>
        private void SetSelectedLanguage()
        {
            Options.GeneralOptions.CultureInformation.SelectedCulture = Options.GeneralOptions.CultureInformation.Cultures.FirstOrDefault(c => c.Name == Options.GeneralOptions.CultureInformation.Name);
            SetReportInformationCommandLanguage();
        }

        private void SetReportInformationCommandLanguage()
        {
            // Each command keeps a fixed resource key and gets its display Name looked up again,
            // so labels follow culture changes.
            DataSourceOptionsCommands.ForEach(c => c.Name = LocalizationExtentions.GetLocalizedValue<string>(c.ResourceName));
            LibraryOptionsCommands.ForEach(c => c.Name = LocalizationExtentions.GetLocalizedValue<string>(c.ResourceName));
        }

        /// <summary>
        /// The parameter type picks what changes. An accent wrapper sets the accent, a theme
        /// wrapper sets the theme, and null or any other type does nothing.
        /// </summary>
        private void OnSetLookAndFeelExecute(object value)
        {
            if(value == null) return;

            if (value is AccentColorDataWrapper)
                Options.ColorSchemeOptions.SelectedAccent = (AccentColorDataWrapper) value;

            else if(value is ThemeColorDataWrapper)
                Options.ColorSchemeOptions.SelectedTheme = (ThemeColorDataWrapper) value;

        }
        /// <summary>
        /// Seeds the two default SQL Server connections only on first setup, when the list is empty
        /// and a server name is found in the registry. Otherwise it does nothing.
        /// </summary>
        private void CreateDefaultConnections()
        {
            if (Options.DataSourcesOptions.ValsanixConnections.Any()) return;

            var sqlInstance = CommonFunctions.GetMultimaxServerNameFromRegistry();
            if(string.IsNullOrWhiteSpace(sqlInstance)) return;

            Options.DataSourcesOptions.ValsanixConnections.Add(new ValsanixConnectionWrapper(new ValsanixConnection()
            {
                ConnectionType = ReportSqlConnectionType.ValsanixSqlServerConnection,
                Name = "Valsanix",
                Database = "Multimax",
                Server = sqlInstance,
                Id = Guid.NewGuid(),
                IntegratedSecurity = true
            }));

            Options.DataSourcesOptions.ValsanixConnections.Add(new ValsanixConnectionWrapper(new ValsanixConnection()
            {
                ConnectionType = ReportSqlConnectionType.ValsanixSqlServerTxnConnection,
                Name = "Valsanix Transactions",
                Database = "MultimaxTxn",
                Server = sqlInstance,
                Id = Guid.NewGuid(),
                IntegratedSecurity = true
            }));

            // Accepting here makes the seeded connections part of the baseline, so they are not
            // reported as user additions or unsaved changes.
            Options.DataSourcesOptions.ValsanixConnections.AcceptChanges();
        }

        /// <summary>
        /// Makes bound controls query CanExecute again for the library commands and for navigation.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)EditLibraryCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)DeleteLibraryCommand).RaiseCanExecuteChanged();
            InvalidateNavigationCommands();
        }

        /// <summary>
        /// Navigation changes _pageIndex without any event the command manager sees, so the UI
        /// re-queries Previous and Next only when this is called.
        /// </summary>
        private void InvalidateNavigationCommands()
        {
            ((DelegateCommand)PreviousWizardCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)NextWizardCommand).RaiseCanExecuteChanged();
        }
    }
}
