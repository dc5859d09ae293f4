/*
 * Backs the options screen. It wraps the stored options in an OptionsWrapper and lets the user
 * create, edit and delete libraries, data sources, mail hosts and mail templates through dialogs.
 * Most deletions and edits only change the tracked collections. OnApplyChangesExecute then runs
 * the general, library and theme steps, which read the change flags and the added, removed and
 * modified items, and only afterwards calls Options.AcceptChanges and saves the options file.
 * Creating a data source, mail host or mail template applies all pending changes at once, while
 * rejecting restores the tracked values and the app theme.
 */
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Languages;
using Valsanix.Report.Models;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.OptionModels;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Extentions;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Prism.Events;
using Stimulsoft.Report;
using Stimulsoft.Report.Wpf;
using Valsanix.Report.Common.Logger;

namespace Valsanix.Report.UI.ViewModels
{
    /// <summary>
    /// Every command handler reads and changes the one OptionsWrapper held in Options. It is
    /// created once in the constructor and, having only a getter, is never replaced.
    /// </summary>
    public class OptionsViewModel : Observable, IOptionsViewModel
    {
        #region Private fields

        /// <summary>
        /// ProcessTheme uses this style when DefaultAccent does not parse as a
        /// StiOffice2013ThemeStyle member name.
        /// </summary>
        private const StiOffice2013ThemeStyle FallbackThemeStyle = StiOffice2013ThemeStyle.Cobalt;

        private readonly IDialogService _dialogService;
        /// <summary>
        /// Source of the stored libraries. They are read in the constructor and for the data-source
        /// usage check, and written in ProcessLibrariesChanges.
        /// </summary>
        private readonly ILibraryFileDataService _libraryDataService;
        private readonly IOptionsDataService _optionsDataService;
        /// <summary>
        /// Publishes the library, language, color and toast events, and delivers
        /// LibraryCreatorCreateEvent to OnLibraryCreated.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly ILanguageService _languageService;
        /// <summary>
        /// Holds the configuration whose LibrarySaveFolder is set and saved on every apply.
        /// </summary>
        private readonly IConfigurationDataFileService _configurationDataFileService;
        private readonly IThemeService _themeService;
        private readonly ILogger _log;

        #endregion

        #region Public properties

        /// <summary>
        /// Read live from Options.IsChanged with no cached value, so it follows whatever
        /// AcceptChanges or RejectChanges leave behind.
        /// </summary>
        public bool NeedSaving => Options.IsChanged;

        public OptionsWrapper Options { get; }

        /// <summary>
        /// Each of the four command lists holds an Edit entry followed by a Delete entry, built in
        /// the constructor. Their Name is filled from ResourceName by
        /// SetReportInformationCommandLanguage and refilled when the culture changes.
        /// </summary>
        public List<NamedCommandViewModel> LibraryOptionsCommands { get; }

        public List<NamedCommandViewModel> DataSourceOptionsCommands { get; }

        public List<NamedCommandViewModel> EmailHostOptionsCommands { get; }

        public List<NamedCommandViewModel> MailTemplateOptionsCommands { get; }

        #endregion

        #region Commands

        #region Command Properties

        /// <summary>
        /// Edits the SymmertyRepository connection through the connection dialog. The new values
        /// stay pending in Options until changes are applied.
        /// </summary>
        public ICommand ChangeValsanixRepositoryConnection { get; }

        public ICommand EditLibraryCommand { get; }

        public ICommand CreateLibraryCommand { get; }

        public ICommand CreateDataSourceCommand { get; }

        public ICommand DeleteLibraryCommand { get; }

        public ICommand EditDatasourceCommand { get; }

        public ICommand DeleteDatasourceCommand { get; }

        public ICommand EditMailHostCommand { get; }

        public ICommand DeleteMailHostCommand { get; }

        public ICommand CreateMailHostCommand { get; }

        public ICommand EditMailTemplateCommand { get; }

        public ICommand DeleteMailTemplateCommand { get; }

        public ICommand CreateMailTemplateCommand { get; }

        /// <summary>
        /// Takes either an accent wrapper or a theme wrapper and sets the matching selection.
        /// </summary>
        public ICommand SetLookAndFeelCommand { get; }

        /// <summary>
        /// Enabled only while Options.IsValid holds. It is re-evaluated through InvalidateCommands
        /// whenever IsValid changes.
        /// </summary>
        public ICommand ApplyChangesCommand { get; }

        public ICommand RejectChangesCommand { get; }

        #endregion

        #region Command Methods

        /// <summary>
        /// Handles LibraryCreatorCreateEvent. A library whose id is already in the list is not
        /// added twice, and a null item adds nothing. LibraryDeletedEvent is published in every
        /// case with null, so its subscribers only refresh and none removes the new library.
        /// </summary>
        private void OnLibraryCreated(LibraryListItem libraryListItem)
        {
            LibraryFileWrapper newLibrary = null;
            if (libraryListItem != null && Options.LibraryOptions.Libraries.All(l => l.Id != libraryListItem.Id))
            {
                // The wrapper is built from the data service's stored copy, fetched by id, rather
                // than from the list item passed in.
                newLibrary = new LibraryFileWrapper(_libraryDataService.GetById(libraryListItem.Id));
                Options.LibraryOptions.Libraries.Add(newLibrary);
            }

            // Accepting the collection makes the new library count as already saved, rather than
            // as an AddedItems entry for a later ProcessLibrariesChanges.
            Options.LibraryOptions.Libraries.AcceptChanges();
            _eventAggregator.GetEvent<LibraryDeletedEvent>().Publish(null);
        }

        /// <summary>
        ///     Create new library. It starts a library creator. When the create finish it adds the
        ///     library to the options list.
        /// </summary>
        /// <param name="obj"></param>
        private void OnCreateNewLibraryExecute(object obj)
        {
            try
            {
                // Nothing is added here. The creator reports a finished library through
                // LibraryCreatorCreateEvent, which OnLibraryCreated handles.
                _dialogService.ShowLibraryCreator();
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                ShowErrorFromResourceName("OptionsViewModel_OnCreateNewLibraryExecute_Error_Title", "OptionsViewModel_OnCreateNewLibraryExecute_Error_Message");
            }
        }

        /// <summary>
        ///     Edit existing library. Library file is saved inside the creator.
        /// </summary>
        /// <param name="id"></param>
        private void OnEditLibraryExecute(object id)
        {
            // Command parameters arrive as object. A non-null value must be a Guid, or the cast
            // below throws InvalidCastException outside the try.
            if (id == null)
                return;

            // GetLibraryById already shows an error dialog for an unknown id, so a null result
            // just returns.
            LibraryFileWrapper existingLibrary = GetLibraryById((Guid)id);

            if (existingLibrary == null)
                return;

            try
            {
                _dialogService.ShowLibraryCreator(existingLibrary);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // The localized message is passed through string.Format with the library name as
                // its only argument.
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnEditLibraryExecute_Error_Title"),
                                         string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnEditLibraryExecute_Error_Message"),
                                                       existingLibrary.Name));
            }
        }

        /// <summary>
        /// Delete a specific library.
        /// </summary>
        /// <param name="id"></param>
        private void OnDeleteLibraryExecute(object id)
        {
            if (id == null)
                return;

            LibraryFileWrapper existingLibrary = GetLibraryById((Guid)id);

            if (existingLibrary == null)
                return;

            // A library that still holds any ReportInformations entry is refused with an error and
            // stays in the list.
            if (existingLibrary.ReportInformations.Any())
            {
                ShowErrorFromResourceName("OptionsViewModel_OnDeleteLibraryExecute_Error_Title", "OptionsViewModel_OnDeleteLibraryExecute_Error_Message");
                return;
            }

            // Removal is only tracked in the collection. The file itself is deleted by
            // ProcessLibrariesChanges through RemovedItems when changes are applied.
            Options.LibraryOptions.Libraries.Remove(existingLibrary);
        }

        private void OnCreateNewDataSourceExecute(object obj)
        {
            // A fresh connection model is wrapped with ShowConnectionTypes set to true, as in the
            // edit path. The repository dialog sets it to false instead.
            var datasource = new ValsanixConnection();
            try
            {
                _dialogService.ShowConnectionStringCreator(new ValsanixConnectionWrapper(datasource) { ShowConnectionTypes = true });
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // Clearing the model on failure makes the check below skip adding anything.
                datasource = null;
                ShowErrorFromResourceName("OptionsViewModel_OnCreateNewDataSourceExecute_Error_Title", "OptionsViewModel_OnCreateNewDataSourceExecute_Error_Message");
            }

            // A model that fails IsValid() after the dialog also adds nothing, and shows no
            // message.
            if (datasource == null || !datasource.IsValid())
                return;

            // The id comes from the data-source options model before the wrapper is added, so
            // GetDataSourceById can find the new entry.
            datasource.Id = Options.DataSourcesOptions.Model.GetNewId();
            Options.DataSourcesOptions.ValsanixConnections.Add(new ValsanixConnectionWrapper(datasource));
            Options.DataSourcesOptions.ValsanixConnections.AcceptChanges();

            // OnApplyChangesExecute runs every processing step and saves the whole options file,
            // so any other pending edits are saved together with the new connection.
            OnApplyChangesExecute(null);
        }

        private void OnEditDatasourceExecute(object id)
        {
            if (id == null)
                return;

            ValsanixConnectionWrapper datasource = GetDataSourceById((Guid)id);

            if (datasource == null)
                return;

            // ShowConnectionTypes is set on the existing wrapper itself and is left set after the
            // dialog.
            datasource.ShowConnectionTypes = true;
            try
            {
                _dialogService.ShowConnectionStringCreator(datasource);
                // An invalid connection after the dialog returns without accepting the list or
                // applying changes.
                if (!datasource.IsValid)
                    return;

                Options.DataSourcesOptions.ValsanixConnections.AcceptChanges();
                OnApplyChangesExecute(null);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // The localized message is formatted with the data source name as its only
                // argument.
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnEditDataSourceExecute_Error_Title"),
                                         string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnEditDataSourceExecute_Error_Message"),
                                                       datasource.Name));
            }
        }

        private void OnDeleteDatasourceExecute(object id)
        {
            if (id == null)
                return;

            ValsanixConnectionWrapper datasource = GetDataSourceById((Guid)id);

            if (datasource == null)
                return;

            // The usage check reads every library from the data service, not the in-memory list.
            // It walks each report's ValsanixConnections for a matching Id, and a single hit in
            // any report blocks the delete.
            if (_libraryDataService.GetAll().SelectMany(l => l.ReportInformations).SelectMany(r => r.ValsanixConnections).Any(c => c.Id == datasource.Id))
            {
                ShowErrorFromResourceName("OptionsViewModel_OnDeleteDatasourceExecute_Error_Title", "OptionsViewModel_OnDeleteDatasourceExecute_Error_Message");
                return;
            }

            // The removal reaches disk only when OnApplyChangesExecute saves Options.Model.
            Options.DataSourcesOptions.ValsanixConnections.Remove(datasource);
        }

        private void OnCreateMailHostExecute(object arg)
        {
            // The host is edited in a new wrapper and joins the list only after the dialog and the
            // validation below.
            MailHostConfigurationWrapper newMailHost = new MailHostConfigurationWrapper(new MailHostConfiguration());
            try
            {
                var result = _dialogService.ShowEmailHostConfigurationEditor(newMailHost);
                // Only a false result from the editor continues. A true result returns at once,
                // which also skips the InvalidateCommands call at the end of the method.
                if (result) return;
                if (!newMailHost.IsValid)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnCreateMailHostExecute_Error_InvalidHost"));
                    sb.Append(newMailHost.GetValidationErrorList());
                    // Throwing sends an invalid host into the catch below. The catch logs the
                    // combined text and shows the generic create error, not the validation list.
                    throw new Exception(sb.ToString());
                }

                Options.EmailHostOptions.MailHostConfigurations.Add(newMailHost);
                Options.EmailHostOptions.MailHostConfigurations.AcceptChanges();

                // As with data sources, this applies and saves every pending change, not only the
                // new host.
                OnApplyChangesExecute(null);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                ShowErrorFromResourceName("OptionsViewModel_OnCreateMailHostExecute_Error_Title", "OptionsViewModel_OnCreateMailHostExecute_Error_Message");
            }

            // Refreshes CreateMailTemplateCommand, whose CanExecute needs at least one mail host.
            InvalidateCommands();
        }

        private void OnDeleteMailHostExecute(object id)
        {
            if (id == null)
                return;

            MailHostConfigurationWrapper host = GetEmailHostConfigurationById((Guid)id);

            if (host != null)
            {
                // Templates are counted by MailHostConfigurationId. If, say, 2 templates point at
                // the host, the error message is formatted with 2 and the host stays in the list.
                var templateCount = Options.EmailHostOptions.MailTemplates.Count(t => t.MailHostConfigurationId == host.Id);
                if (templateCount > 0)
                    _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnDeleteMailHostExecute_Error_Title"),
                                             string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnDeleteMailHostExecute_Error_Message"), templateCount));
                else
                    Options.EmailHostOptions.MailHostConfigurations.Remove(host);
            }

            // Runs even when the lookup failed, so the template command always sees the current
            // host count.
            InvalidateCommands();
        }

        private void OnEditMailHostExecute(object id)
        {
            if (id == null)
                return;

            MailHostConfigurationWrapper existingMailHost = GetEmailHostConfigurationById((Guid)id);

            if (existingMailHost == null)
                return;

            try
            {
                var result = _dialogService.ShowEmailHostConfigurationEditor(existingMailHost);
                // The options file is saved here only when the editor returned false and Options
                // has no other pending change. Otherwise nothing is written.
                if (result || Options.IsChanged)
                    return;

                _optionsDataService.SaveToFile(Options.Model);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnEditMailHostExecute_Error_Title"),
                                         string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnEditMailHostExecute_Error_Message"),
                                                       existingMailHost.Name));
            }
        }

        /// <summary>
        /// With no mail host in the list, the create-template command stays disabled.
        /// </summary>
        private bool OnCreateMailTemplateCanExecute(object arg)
        {
            return Options.EmailHostOptions.MailHostConfigurations.Any();
        }

        private void OnCreateMailTemplateExecute(object arg)
        {
            MailTemplateWrapper newMailTemplate = new MailTemplateWrapper(new MailTemplate());
            try
            {
                var result = _dialogService.ShowEmailTemplatEditor(newMailTemplate);
                // As for hosts, only a false editor result goes on to validation and adding.
                if (result) return;
                if (!newMailTemplate.IsValid)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnCreateMailTemplateExecute_Error_InvalidMailTemplate"));
                    sb.Append(newMailTemplate.GetValidationErrorList());
                    // Throwing routes an invalid template to the catch, which shows the generic
                    // create error rather than the validation list.
                    throw new Exception(sb.ToString());
                }

                Options.EmailHostOptions.MailTemplates.Add(newMailTemplate);
                Options.EmailHostOptions.MailTemplates.AcceptChanges();

                // Applies and saves every pending change along with the new template.
                OnApplyChangesExecute(null);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                ShowErrorFromResourceName("OptionsViewModel_OnCreateMailTemplateExecute_Error_Title", "OptionsViewModel_OnCreateMailTemplateExecute_Error_Message");
            }
        }

        private void OnDeleteMailTemplateExecute(object id)
        {
            if (id == null)
                return;

            MailTemplateWrapper existingMailTemplate = GetEmailTemplateById((Guid)id);

            if (existingMailTemplate != null)
            {
                // No dependents are checked for templates. The removal is immediate in the tracked
                // list and saved on the next apply.
                Options.EmailHostOptions.MailTemplates.Remove(existingMailTemplate);
            }
        }

        private void OnEditMailTemplateExecute(object id)
        {
            if (id == null)
                return;

            MailTemplateWrapper existingMailTemplate = GetEmailTemplateById((Guid)id);

            if (existingMailTemplate == null)
                return;

            try
            {
                var result = _dialogService.ShowEmailTemplatEditor(existingMailTemplate);
                // As for hosts, the file is saved only when the editor returned false and nothing
                // else is pending.
                if (result || Options.IsChanged)
                    return;
                _optionsDataService.SaveToFile(Options.Model);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnEditMailTemplateExecute_Error_Title"),
                                         string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnEditMailTemplateExecute_Error_Message"),
                                                       existingMailTemplate.Name));
            }
        }

        /// <summary>
        /// Returns the first host with a matching Id. If none matches, it shows an error formatted
        /// with the Guid and returns null, so callers only need the null check; the three lookups
        /// below follow the same pattern.
        /// </summary>
        private MailHostConfigurationWrapper GetEmailHostConfigurationById(Guid guid)
        {
            MailHostConfigurationWrapper mailHost = Options.EmailHostOptions.MailHostConfigurations.FirstOrDefault(h => h.Id == guid);
            if (mailHost == null)
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_GetEmailHostConfigurationById_Error_Title"),
                                         string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_GetEmailHostConfigurationById_Error_Message"),
                                                       guid));
            return mailHost;
        }

        private MailTemplateWrapper GetEmailTemplateById(Guid guid)
        {
            MailTemplateWrapper mailTemplate = Options.EmailHostOptions.MailTemplates.FirstOrDefault(t => t.Id == guid);
            if (mailTemplate == null)
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_GetEmailTemplateById_Error_Title"),
                                         string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_GetEmailTemplateById_Error_Message"),
                                                       guid));
            return mailTemplate;
        }

        private LibraryFileWrapper GetLibraryById(Guid guid)
        {
            // Searches the in-memory library list, so a library already removed but not yet
            // applied is no longer found.
            LibraryFileWrapper library = Options.LibraryOptions.Libraries.FirstOrDefault(l => l.Id == guid);
            if (library == null)
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_GetLibraryById_Error_Title"),
                                         string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_GetLibraryById_Error_Message"),
                                                       guid));
            return library;
        }

        private ValsanixConnectionWrapper GetDataSourceById(Guid guid)
        {
            ValsanixConnectionWrapper dataSource = Options.DataSourcesOptions.ValsanixConnections.FirstOrDefault(c => c.Id == guid);
            if (dataSource == null)
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_GetDataSourceById_Error_Title"),
                                         string.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_GetDataSourceById_Error_Message"),
                                                       guid));
            return dataSource;
        }

        private void OnChangeValsanixRepositoryExecute(object arg)
        {
            try
            {
                // A temporary model carries the repository connection into the dialog, with its
                // type fixed to Mssql2012 and ShowConnectionTypes turned off.
                var symConnection = new ValsanixConnection { Name = "Valsanix Repository", ConnectionType = ReportSqlConnectionType.Mssql2012 };

                // Seeding the model from the current string lets the dialog start from the
                // existing settings.
                symConnection.SetConnectionString(Options.GeneralOptions.SymmertyRepository.ConnectionString);

                _dialogService.ShowConnectionStringCreator(new ValsanixConnectionWrapper(symConnection) { ShowConnectionTypes = false });

                // Connection string and server are copied back whatever the dialog returned, since
                // its result is not read. They are saved only on apply.
                Options.GeneralOptions.SymmertyRepository.ConnectionString = symConnection.GetConnectionString();
                Options.GeneralOptions.SymmertyRepository.Server = symConnection.Server;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                ShowErrorFromResourceName("OptionsViewModel_OnChangeValsanixRepositoryExecute_Error_Title", "OptionsViewModel_OnChangeValsanixRepositoryExecute_Error_Message");
            }
        }

        private void ProcessGeneralChanges()
        {
            // A repository that is switched off keeps no connection string. Its server was already
            // cleared by the IsUsed handler in the constructor.
            if (!Options.GeneralOptions.SymmertyRepository.IsUsed)
                Options.GeneralOptions.SymmertyRepository.ConnectionString = null;

            try
            {
                // Everything below runs only when the culture name changed.
                if (!Options.GeneralOptions.CultureInformation.NameIsChanged) return;

                _languageService.SetCulture(Options.GeneralOptions.CultureInformation.SelectedCulture.Model.Name);
                // The culture list is rebuilt after SetCulture. SetSelectedLanguage must then pick
                // the entry by name again, because the previously selected wrapper is no longer in
                // the cleared list.
                Options.GeneralOptions.CultureInformation.Cultures.Clear();
                foreach (CultureInfoFlagViewModel cult in _languageService.GetCultures())
                {
                    Options.GeneralOptions.CultureInformation.Cultures.Add(new CultureInfoFlagViewModelWrapper(cult));
                }

                SetSelectedLanguage();
                // Listeners hear of the language change before the command names and the theme
                // lists are refreshed.
                _eventAggregator.GetEvent<LanguageChangedEvent>().Publish(true);
                SetReportInformationCommandLanguage();
                ReloadColors();
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // On any failure the Stimulsoft localization falls back to its default, and
                // applying goes on without rethrowing.
                StiOptions.Localization.LoadDefault();
            }
        }
       
        private void ProcessLibrariesChanges()
        {
            try
            {
                // Nothing is moved or created unless the folder location changed.
                if (Options.LibraryOptions.LibraryFolderLocationIsChanged)
                {

                    // The question is asked only when the old folder exists and holds at least one
                    // entry. If it is missing or empty, the new location is stored without the
                    // folder being created here.
                    if (Directory.Exists(Options.LibraryOptions.LibraryFolderLocationOriginalValue) && Directory.EnumerateFileSystemEntries(Options.LibraryOptions.LibraryFolderLocationOriginalValue).Any())
                    {

                        MessageDialogResult result = _dialogService.ShowYesNoDialog(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_ProcessLibrariesChanges_Question_MoveExistingLibraries_Title"),
                                                                                    LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_ProcessLibrariesChanges_Question_MoveExistingLibraries_Message"),
                                                                                    MessageDialogType.Information);
                        // Yes copies the old contents across. Any other answer only creates the
                        // new folder and leaves the files in the old one.
                        if (result == MessageDialogResult.Yes)
                            MoveExistingLibraryFiles();
                        else
                            CreateNewLibraryFolderLocation();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // On failure the folder setting is restored to its original value before the
                // configuration is saved below. The text shown is the exception message, which for
                // access and path errors is the localized wrapper message.
                Options.LibraryOptions.LibraryFolderLocation = Options.LibraryOptions.LibraryFolderLocationOriginalValue;
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_ProcessLibrariesChanges_Error_Title"), ex.Message);
            }
            
            // This runs after the try in every case, so the configuration gets either the new
            // folder or the restored one.
            _configurationDataFileService.Configuration.LibrarySaveFolder = Options.LibraryOptions.LibraryFolderLocation;
            _configurationDataFileService.SaveToFile(_configurationDataFileService.Configuration);

            // Removed libraries are deleted by id and announced with LibraryDeletedEvent carrying
            // the wrapper, whereas OnLibraryCreated publishes null.
            foreach (LibraryFileWrapper library in Options.LibraryOptions.Libraries.RemovedItems)
            {
                _libraryDataService.Delete(library.Id);
                _eventAggregator.GetEvent<LibraryDeletedEvent>().Publish(library);
            }

            // Added and modified libraries both go through Add with their model.
            foreach (LibraryFileWrapper library in Options.LibraryOptions.Libraries.AddedItems)
                _libraryDataService.Add(library.Model);

            foreach (LibraryFileWrapper library in Options.LibraryOptions.Libraries.ModifiedItems)
                _libraryDataService.Add(library.Model);
        }

        private void ProcessTheme()
        {
            try
            {
                // Nothing happens unless the default theme or the default accent changed.
                if (!Options.ColorSchemeOptions.DefaultThemeIsChanged && !Options.ColorSchemeOptions.DefaultAccentIsChanged) return;

                // Only DefaultAccent is parsed, ignoring case, so "cobalt" yields Cobalt. Null, or
                // a name matching no member, falls back to FallbackThemeStyle.
                if (!Enum.TryParse(Options.ColorSchemeOptions.DefaultAccent, true, out StiOffice2013ThemeStyle selectedTheme))
                    selectedTheme = FallbackThemeStyle;

                // The Stimulsoft theme always uses the White base with the chosen style.
                // DefaultTheme does not enter this call.
                StiThemesHelper.SetOffice2013ThemeInfo(StiOffice2013Theme.White, selectedTheme);
                _eventAggregator.GetEvent<ColorChangedEvent>().Publish(true);
            }
            catch (Exception ex)
            {
                // Theme failures are only logged, so applying continues.
                _log.Error(ex);
            }
        }

        private bool OnApplyChangesCanExecute(object arg)
        {
            return Options.IsValid;
        }

        /// <summary>
        ///     Save the changes. If it fails, then show an error toast and an error dialog.
        /// </summary>
        /// <param name="arg"></param>
        private void OnApplyChangesExecute(object arg)
        {
            try
            {
                // The three steps read change flags and the added, removed and modified items, so
                // they run before Options.AcceptChanges. Each step catches its own errors, except
                // the configuration and library calls that follow the try in
                // ProcessLibrariesChanges.
                ProcessGeneralChanges();
                ProcessLibrariesChanges();
                ProcessTheme();

                // Changes are accepted before the file is written. If SaveToFile then throws, the
                // wrapper already counts them as accepted.
                Options.AcceptChanges();
                _optionsDataService.SaveToFile(Options.Model);

                _eventAggregator.GetEvent<ToastEvent>().Publish(new ToastInformation { Message = LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnApplyChangesExecute_Message") });
            }
            catch (Exception exception)
            {
                _log.Error(exception);
                _eventAggregator.GetEvent<ToastEvent>().Publish(new ToastInformation { Message = LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_OnApplyChangesExecute_Error_Message") });
                // The dialog shows the raw exception message under a fixed English "Error" title.
                _dialogService.ShowError("Error", exception.Message);
            }
            finally
            {
                // Runs on success and on failure, so the commands re-read their state either way.
                InvalidateCommands();
            }


        }

        /// <summary>
        ///     Reject the changes.
        /// </summary>
        /// <param name="arg"></param>
        private void OnRejectChangesExecute(object arg)
        {
            // RejectChanges runs first, so the language and theme below are set from the restored
            // values.
            Options.RejectChanges();
            try
            {
                SetSelectedLanguage();
                // The constructor's handler switches the app theme whenever DefaultTheme or
                // DefaultAccent changes, so the restored pair is applied here explicitly.
                _themeService.ChangeAppTheme(Options.ColorSchemeOptions.DefaultTheme, Options.ColorSchemeOptions.DefaultAccent);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            finally
            {
                InvalidateCommands();
            }
        }


        /// <summary>
        /// Only ApplyChangesCommand and CreateMailTemplateCommand have CanExecute predicates. The
        /// casts rely on every command listed here having been created as a DelegateCommand in the
        /// constructor.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)EditLibraryCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)DeleteLibraryCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ApplyChangesCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)CreateMailTemplateCommand).RaiseCanExecuteChanged();
        }

        private void ReloadColors()
        {
            // Both lists are cleared and refilled from the theme service. Selections are then
            // matched again by name against DefaultTheme and DefaultAccent, and a name with no
            // match leaves the selection null.
            Options.ColorSchemeOptions.AppThemes.Clear();
            Options.ColorSchemeOptions.AccentColors.Clear();

            foreach (ThemeColorDataWrapper theme in _themeService.GetThemes.Select(t => new ThemeColorDataWrapper(t)))
                Options.ColorSchemeOptions.AppThemes.Add(theme);

            foreach (AccentColorDataWrapper accent in _themeService.GetAccent.Select(a => new AccentColorDataWrapper(a)))
                Options.ColorSchemeOptions.AccentColors.Add(accent);

            Options.ColorSchemeOptions.SelectedTheme = Options.ColorSchemeOptions.AppThemes.FirstOrDefault(a => a.Name == Options.ColorSchemeOptions.DefaultTheme);
            Options.ColorSchemeOptions.SelectedAccent =
                Options.ColorSchemeOptions.AccentColors.FirstOrDefault(a => a.Name == Options.ColorSchemeOptions.DefaultAccent);
        }

        private void SetSelectedLanguage()
        {
            // Null when no culture Name equals the stored name.
            Options.GeneralOptions.CultureInformation.SelectedCulture =
                Options.GeneralOptions.CultureInformation.Cultures.FirstOrDefault(c => c.Name == Options.GeneralOptions.CultureInformation.Name);
        }

        private void OnSetLookAndFeelExecute(object value)
        {
            if (value == null) return;

            // Values of any other type are ignored.
            if (value is AccentColorDataWrapper) Options.ColorSchemeOptions.SelectedAccent = (AccentColorDataWrapper)value;
            else if (value is ThemeColorDataWrapper) Options.ColorSchemeOptions.SelectedTheme = (ThemeColorDataWrapper)value;
        }

        private void CreateNewLibraryFolderLocation()
        {
            try
            {
                // The new path is checked for write access first. A failed check, or an
                // UnauthorizedAccessException from CreateDirectory, is rewrapped in an Exception
                // with a localized message, which ProcessLibrariesChanges shows.
                if (!Options.LibraryOptions.LibraryFolderLocation.IsDirectoryWritable())
                    throw new UnauthorizedAccessException(String.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_CreateNewLibraryFolderLocation_UnAuthorizedUserRight_Error_Message"),
                                                                               Options.LibraryOptions.LibraryFolderLocation));

                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Options.LibraryOptions.LibraryFolderLocation);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new Exception(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_CreateNewLibraryFolderLocation_UnAuthorized_Error_Message"), ex);
            }
        }

        private void MoveExistingLibraryFiles()
        {
            try
            {
                if (!Options.LibraryOptions.LibraryFolderLocation.IsDirectoryWritable())
                    throw new UnauthorizedAccessException(String.Format(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_MoveExistingLibraryFiles_UnAuthorizedUserRight_Error_Message"),
                                                                               Options.LibraryOptions.LibraryFolderLocation));
                var originalLocation = new DirectoryInfo(Options.LibraryOptions.LibraryFolderLocationOriginalValue);
                var newLocation = Directory.CreateDirectory(Options.LibraryOptions.LibraryFolderLocation);
                var tempLocation = CommonIoExtensions.GetTempPath();

                // Files are copied from the old folder into a temporary folder, and from there
                // into the new one. The temporary folder is then deleted, while the old folder and
                // its files are left in place.
                originalLocation.CopyAll(tempLocation);
                tempLocation.CopyAll(newLocation);
                Directory.Delete(tempLocation.FullName, true);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new Exception(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_MoveExistingLibraryFiles_UnAuthorized_Error_Message"), ex);
            }
            catch (PathTooLongException ex)
            {
                // A too-long path is rewrapped the same way. Other exceptions pass through
                // unchanged to ProcessLibrariesChanges.
                throw new Exception(LocalizationExtentions.GetLocalizedValue<string>("OptionsViewModel_MoveExistingLibraryFiles_PathToLong_Error_Message"), ex);
            }
        }

        #endregion

        #endregion

        #region Constructor

        public OptionsViewModel(IDialogService dialogService, ILibraryFileDataService libraryDataService, IOptionsDataService optionsDataService,
                                IEventAggregator eventAggregator, IThemeService themeService, ILanguageService languageService, IConfigurationDataFileService configurationDataFileService, ILogger log)
        {
            _dialogService = dialogService;
            _libraryDataService = libraryDataService;
            _optionsDataService = optionsDataService;
            _eventAggregator = eventAggregator;
            _themeService = themeService;
            _languageService = languageService;
            _configurationDataFileService = configurationDataFileService;
            _log = log;
            // Commands and the four named-command lists are built before anything else, because
            // SetReportInformationCommandLanguage walks those lists. The wrapper is created
            // afterwards.
            ChangeValsanixRepositoryConnection = new DelegateCommand(OnChangeValsanixRepositoryExecute);
            EditLibraryCommand = new DelegateCommand(OnEditLibraryExecute);
            CreateLibraryCommand = new DelegateCommand(OnCreateNewLibraryExecute);
            CreateDataSourceCommand = new DelegateCommand(OnCreateNewDataSourceExecute);
            DeleteLibraryCommand = new DelegateCommand(OnDeleteLibraryExecute);
            EditDatasourceCommand = new DelegateCommand(OnEditDatasourceExecute);
            DeleteDatasourceCommand = new DelegateCommand(OnDeleteDatasourceExecute);

            SetLookAndFeelCommand = new DelegateCommand(OnSetLookAndFeelExecute);

            EditMailHostCommand = new DelegateCommand(OnEditMailHostExecute);
            DeleteMailHostCommand = new DelegateCommand(OnDeleteMailHostExecute);
            CreateMailHostCommand = new DelegateCommand(OnCreateMailHostExecute);
            EditMailTemplateCommand = new DelegateCommand(OnEditMailTemplateExecute);
            DeleteMailTemplateCommand = new DelegateCommand(OnDeleteMailTemplateExecute);
            CreateMailTemplateCommand = new DelegateCommand(OnCreateMailTemplateExecute, OnCreateMailTemplateCanExecute);

            ApplyChangesCommand = new DelegateCommand(OnApplyChangesExecute, OnApplyChangesCanExecute);
            RejectChangesCommand = new DelegateCommand(OnRejectChangesExecute);

            const string deleteResourceName = "General_Delete";
            const string editResourceName = "General_Edit";
            LibraryOptionsCommands = new List<NamedCommandViewModel>
            {
                new NamedCommandViewModel
                {
                    Command = EditLibraryCommand,
                    ResourceName = editResourceName,
                },
                new NamedCommandViewModel
                {
                    Command = DeleteLibraryCommand,
                    ResourceName = deleteResourceName,
                }
            };

            DataSourceOptionsCommands = new List<NamedCommandViewModel>
            {
                new NamedCommandViewModel
                {
                    Command = EditDatasourceCommand,
                    ResourceName = editResourceName,
                },
                new NamedCommandViewModel
                {
                    Command = DeleteDatasourceCommand,
                    ResourceName = deleteResourceName,
                }
            };

            EmailHostOptionsCommands = new List<NamedCommandViewModel>
            {
                new NamedCommandViewModel
                {
                    Command = EditMailHostCommand,
                    ResourceName = editResourceName,
                },
                new NamedCommandViewModel
                {
                    Command = DeleteMailHostCommand,
                    ResourceName = deleteResourceName,
                }
            };

            MailTemplateOptionsCommands = new List<NamedCommandViewModel>
            {
                new NamedCommandViewModel
                {
                    Command = EditMailTemplateCommand,
                    ResourceName = editResourceName,
                },
                new NamedCommandViewModel
                {
                    Command = DeleteMailTemplateCommand,
                    ResourceName = deleteResourceName,
                }
            };

            SetReportInformationCommandLanguage();

            Options options = _optionsDataService.Options;
            // The library list in the stored options is replaced with everything GetAll returns
            // before the wrapper is built.
            options.LibraryOptions.Libraries = libraryDataService.GetAll().ToList();

            Options = new OptionsWrapper(options);
            // Cultures, themes and accents are not read from the stored options. They are filled
            // from the language and theme services, and the selections are matched by name to the
            // stored defaults.
            Options.GeneralOptions.CultureInformation.Cultures = new ChangeTrackingCollection<CultureInfoFlagViewModelWrapper>(_languageService.GetCultures().Select(c => new CultureInfoFlagViewModelWrapper(c)));

            Options.ColorSchemeOptions.AppThemes = new ChangeTrackingCollection<ThemeColorDataWrapper>(_themeService.GetThemes.Select(t => new ThemeColorDataWrapper(t)));
            Options.ColorSchemeOptions.AccentColors = new ChangeTrackingCollection<AccentColorDataWrapper>(_themeService.GetAccent.Select(a => new AccentColorDataWrapper(a)));
            Options.ColorSchemeOptions.SelectedAccent = Options.ColorSchemeOptions.AccentColors.FirstOrDefault(a => a.Name == options.ColorSchemeOptions.DefaultAccent);
            Options.ColorSchemeOptions.SelectedTheme = Options.ColorSchemeOptions.AppThemes.FirstOrDefault(a => a.Name == options.ColorSchemeOptions.DefaultTheme);

            // Any change of DefaultAccent or DefaultTheme switches the app theme at once, before
            // changes are applied.
            Options.ColorSchemeOptions.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(ColorSchemeOptionsWrapper.DefaultAccent) || args.PropertyName == nameof(ColorSchemeOptionsWrapper.DefaultTheme))
                    _themeService.ChangeAppTheme(Options.ColorSchemeOptions.DefaultTheme, Options.ColorSchemeOptions.DefaultAccent);
            };

            // Keeps ApplyChangesCommand and the others in step with Options.IsValid.
            Options.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(Options.IsValid))
                    InvalidateCommands();
            };

            // Turning IsUsed off clears Server at once. The connection string is cleared later by
            // ProcessGeneralChanges.
            Options.GeneralOptions.SymmertyRepository.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(SymmertyRepositoryWrapper.IsUsed))
                    if (!Options.GeneralOptions.SymmertyRepository.IsUsed)
                        Options.GeneralOptions.SymmertyRepository.Server = null;
            };

            SetSelectedLanguage();
            // Subscribed last, once Options exists, because OnLibraryCreated works on
            // Options.LibraryOptions.
            _eventAggregator.GetEvent<LibraryCreatorCreateEvent>().Subscribe(OnLibraryCreated);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any answer other than Yes rejects the pending changes.
        /// </summary>
        public void Save()
        {
            MessageDialogResult result = _dialogService.ShowSavePrompt();
            if (result == MessageDialogResult.Yes) OnApplyChangesExecute(null);
            else OnRejectChangesExecute(null);
        }

        /// <summary>
        /// Looks names up in the current culture through LocalizationExtentions, so calling it
        /// after SetCulture renames the Edit and Delete entries.
        /// </summary>
        private void SetReportInformationCommandLanguage()
        {
            LibraryOptionsCommands.ForEach(c => c.Name = LocalizationExtentions.GetLocalizedValue<string>(c.ResourceName));
            DataSourceOptionsCommands.ForEach(c => c.Name = LocalizationExtentions.GetLocalizedValue<string>(c.ResourceName));
            EmailHostOptionsCommands.ForEach(c => c.Name = LocalizationExtentions.GetLocalizedValue<string>(c.ResourceName));
            MailTemplateOptionsCommands.ForEach(c => c.Name = LocalizationExtentions.GetLocalizedValue<string>(c.ResourceName));
        }

        /// <summary>
        /// Title and message are both resource names looked up in the current culture. No
        /// formatting arguments are passed.
        /// </summary>
        private void ShowErrorFromResourceName(string titleResourceName, string messageResourceName)
        {
            _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>(titleResourceName),
                                     LocalizationExtentions.GetLocalizedValue<string>(messageResourceName));
        }

        #endregion
    }
}
