/*
 * Drives a dialog that edits one SQL connection wrapper and lets the user test it. Load attaches
 * the wrapper and fills in its connection-type choices, a default server and a database, and it
 * hooks the wrapper's change notifications. The commands then fill a flyout list with server or
 * database names, run a cancellable connection test, and close the dialog. The test and both
 * browses share one CancellationTokenSource field, so starting a browse cancels whatever is still
 * running. Load must run before any command, because the commands use ConnectionSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Common.Logging;
using Valsanix.Report.DataAccess;
using Valsanix.Report.DataAccess.Extentions;
using Valsanix.Report.DataAccess.Models;
using Valsanix.Report.Languages;
using Valsanix.Report.Models;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.ModelWrappers.Extentions;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;

namespace Valsanix.Report.UI.ViewModels
{
    public class ConnectionStringCreateViewModel : Observable, IConnectionStringCreateViewModel
    {
        private readonly IDialogService _dialogService;
        private readonly IConfigurationDataFileService _configurationDataFileService;
        private readonly IOptionsDataService _optionsDataService;

        /// <summary>
        /// The source for the operation that is running now, shared by the test and both browses.
        /// The cancel command is enabled only while this is non-null.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;


        private bool _isValid;
        private bool _isValidating;
        private bool _flyoutIsOpened;
        private string _flyoutHeader;
        private List<string> _currentList;
        /// <summary>
        /// True while the flyout lists servers and false while it lists databases. It decides which
        /// setting CurrentListSelectedCommand writes.
        /// </summary>
        private bool _currentListIsServerList;
        private bool _currentListLoading;
        private string _currentListSelectedItem;

        public IEventAggregator EventAggregator { get; }

        public ValsanixConnectionWrapper ConnectionSettings { get; set; }

        /// <summary>
        /// True only after a connection test has succeeded for the current settings. Select is
        /// enabled only while this is true.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            // Re-queries every command so that Select follows each change of the tested result.
            set { _isValid = value; OnPropertyChanged(); this.InvalidateCommands(); }
        }
        public bool FlyoutIsOpened { get { return _flyoutIsOpened; } set { _flyoutIsOpened = value; OnPropertyChanged(); } }
        public string FlyoutHeader { get { return _flyoutHeader; } set { _flyoutHeader = value; OnPropertyChanged(); } }
        public List<string> CurrentList { get { return _currentList; } set { _currentList = value; OnPropertyChanged(); } }
        /// <summary>
        /// Raising the commands here matters because CurrentListSelectedCommand is enabled only
        /// while an item is selected.
        /// </summary>
        public string CurrentListSelectedItem { get { return _currentListSelectedItem; } set { _currentListSelectedItem = value; OnPropertyChanged(); this.InvalidateCommands(); } }
        public bool CurrentListLoading { get { return _currentListLoading; } set { _currentListLoading = value; OnPropertyChanged(); } }
        /// <summary>
        /// ValidateCommand is disabled while this is true, so only one test runs from this view at
        /// a time.
        /// </summary>
        public bool IsValidating { get { return _isValidating; } set { _isValidating = value; OnPropertyChanged(); this.InvalidateCommands(); } }

        public ICommand ServerBrowseCommand { get; }

        public ICommand DatabaseBrowseCommand { get; }

        public ICommand CurrentListSelectedCommand { get; }

        public ICommand CurrentListCancelledCommand { get; }

        public ICommand ValidateCommand { get; }

        public ICommand CancelValidateCommand { get; }

        public ICommand SelectCommand { get; }

        public ICommand CloseCommand { get; }


        public ConnectionStringCreateViewModel(IDialogService dialogService, IEventAggregator eventAggregator, IConfigurationDataFileService configurationDataFileService, IOptionsDataService optionsDataService)
        {
            _dialogService = dialogService;
            _configurationDataFileService = configurationDataFileService;
            _optionsDataService = optionsDataService;
            EventAggregator = eventAggregator;

            SelectCommand = new DelegateCommand(OnSelectExecute, OnSelectCanExecute);
            ValidateCommand = new DelegateCommand(OnValidateExecute, OnValidateCanExecute);
            CancelValidateCommand = new DelegateCommand(OnCancelValidateExecute, OnCancelValidateCanExecute);
            CloseCommand = new DelegateCommand(OnCloseExecute, null);
            ServerBrowseCommand = new DelegateCommand(OnServerBrowseExecute, null);
            DatabaseBrowseCommand = new DelegateCommand(OnDatabaseBrowseExecute, null);
            // Writes the chosen entry to Server or Database, as _currentListIsServerList says. It
            // then clears the selection and the list and closes the flyout.
            CurrentListSelectedCommand = new DelegateCommand((o) =>
            {
                if (_currentListIsServerList)
                    this.ConnectionSettings.Server = this.CurrentListSelectedItem;
                else
                    this.ConnectionSettings.Database = this.CurrentListSelectedItem;

                this.CurrentListSelectedItem = null;
                CurrentList = null;
                this.FlyoutIsOpened = false;
            }, (o) => this.CurrentListSelectedItem != null);
            // Closes the flyout in the same way but copies nothing, so the settings are left as
            // they were.
            CurrentListCancelledCommand = new DelegateCommand((o) =>
            {
                this.CurrentListSelectedItem = null;
                CurrentList = null;
                this.FlyoutIsOpened = false;
            }, null);
        }

        /// <summary>
        /// While the flyout is open, a window close only folds the flyout and cancels the close. A
        /// second close then goes through.
        /// </summary>
        public void OnClosing(CancelEventArgs e)
        {
            if (FlyoutIsOpened == false) return;

            FlyoutIsOpened = false;
            e.Cancel = true;
        }

        /// <summary>
        /// Throws on a null wrapper. The type list is built only when the wrapper has none, so a
        /// reused wrapper keeps its existing list.
        /// </summary>
        public void Load(ValsanixConnectionWrapper valsanixConnection)
        {
            if (valsanixConnection == null) throw new ArgumentNullException(nameof(valsanixConnection));

            ConnectionSettings = valsanixConnection;

            if (ConnectionSettings.ConnectionTypes == null)
            {
                // Makes one DisplayConnectionType for each enum value and labels it with the
                // value's description.
                ConnectionSettings.ConnectionTypes = ((ReportSqlConnectionType[])Enum.GetValues(typeof(ReportSqlConnectionType)))
                    .Select((c) => new DisplayConnectionType()
                    {
                        ConnectionType = c,
                        DisplayName = c.GetEnumDescription()
                    })
                    .ToList();
            }

            // An empty or whitespace server is replaced with the name read by the registry helper.
            if (string.IsNullOrWhiteSpace(ConnectionSettings.Server)) ConnectionSettings.Server = CommonFunctions.GetMultimaxServerNameFromRegistry();

            // A change of ConnectionType re-derives Database from the loaded configuration. A
            // change of the wrapper's own IsValid clears the tested IsValid, so edited settings
            // must be tested again before Select works.
            ConnectionSettings.PropertyChanged += (sender, args) =>
                                                 {
                                                     if (args.PropertyName == nameof(ValsanixConnectionWrapper.ConnectionType))
                                                         ConnectionSettings.Database =
                                                             ConnectionSettings.ConnectionType.GetDatabaseName(this._configurationDataFileService.Configuration);

                                                     if (args.PropertyName != nameof(ValsanixConnectionWrapper.IsValid)) return;

                                                     this.InvalidateCommands();
                                                     this.IsValid = false;
                                                 };
            // Picks the list entry that matches the stored type, or null if none matches.
            ConnectionSettings.SelectedConnectionType = ConnectionSettings.ConnectionTypes.FirstOrDefault((c) => c.ConnectionType == ConnectionSettings.ConnectionType);

            // Every type except Other has its database name taken from configuration, which
            // overwrites any stored value. Other keeps what the wrapper already holds.
            if (ConnectionSettings.ConnectionType != ReportSqlConnectionType.Other)
                ConnectionSettings.Database = ConnectionSettings.ConnectionType.GetDatabaseName(this._configurationDataFileService.Configuration);

            // Copies the saved connections from options into a new list on the wrapper.
            ConnectionSettings.CurrentValsanixConnections = this._optionsDataService.Options.DataSourcesOptions.ValsanixConnections.ToList();
        }

        private void OnSelectExecute(object args)
        {
            this.EventAggregator.GetEvent<Events.CloseConnectionStringCreatorEvent>().Publish(true);
        }

        private bool OnSelectCanExecute(object args)
        {
            return this.IsValid;
        }

        private void OnCancelValidateExecute(object args)
        {
            // The can-execute check makes sure a source exists before this runs.
            this._cancellationTokenSource.Cancel();
        }

        private bool OnCancelValidateCanExecute(object args)
        {
            return this._cancellationTokenSource != null && this._cancellationTokenSource.Token.CanBeCanceled;
        }

        /// <summary>
        /// Keeps its own reference to the new source, so that at the end it can tell whether a
        /// browse has replaced the shared field in the meantime.
        /// </summary>
        private async void OnValidateExecute(object args)
        {
            var cancellationTokenSource = this._cancellationTokenSource = new CancellationTokenSource();
            // This disables Validate for the length of the test, through the IsValidating setter.
            this.IsValidating = true;
            ValidityResult validityResult = await this.ConnectionSettings.Model.CanConnectAsync(_cancellationTokenSource.Token);
            this.IsValidating = false;
            this.IsValid = validityResult.IsValid;

            // An error dialog appears only for a failed test that carries an exception. A failure
            // without one simply leaves Select disabled.
            if (this.IsValid == false && validityResult.Exception != null)
                this._dialogService.ShowError("ConnectionStringCreateViewModel_OnValidateExecute_Error_Title".GetLocalizedValue<string>(),
                    validityResult.Exception.Message);

            // Clearing the source disables the cancel command again after the test ends; the
            // commands are re-queried so the cancel button follows. A source that a browse has
            // put in its place meanwhile stays for that browse.
            if (this._cancellationTokenSource == cancellationTokenSource)
                this._cancellationTokenSource = null;
            this.InvalidateCommands();
        }

        private bool OnValidateCanExecute(object args)
        {
            // Needs the wrapper's field-level validity to hold and no test to be running.
            return ConnectionSettings.IsValid && this.IsValidating == false;
        }

        private void OnCloseExecute(object args)
        {
            // Discards the unsaved edits on the wrapper before the close event is published.
            this.ConnectionSettings.RejectChanges();
            this.EventAggregator.GetEvent<Events.CloseConnectionStringCreatorEvent>().Publish(true);
        }

        /// <summary>
        /// Cancels any running test or browse, then shows the flyout in its loading state before
        /// awaiting the lookup.
        /// </summary>
        private async void OnServerBrowseExecute(object args)
        {
            this._cancellationTokenSource?.Cancel();
            this._cancellationTokenSource = new CancellationTokenSource();

            this._currentListIsServerList = true;
            this.FlyoutIsOpened = true;
            FlyoutHeader = "General_Server".GetLocalizedValue<string>();
            CurrentListLoading = true;

            SqlObjectList result = await SqlExtentions.GetServerNamesAsync(this._cancellationTokenSource.Token);

            // A cancelled lookup returns without touching the list or the loading flag. The
            // operation that cancelled it now owns both.
            if (result.IsCancelled)
                return;

            // If the user closed the flyout while the lookup ran, the result is dropped.
            CurrentList = FlyoutIsOpened ? result.Values : null;

            // Preselects the entry that matches the current server, ignoring case. For example,
            // "srv01" matches "SRV01", and if nothing matches the selection is null.
            CurrentListSelectedItem = CurrentList?.FirstOrDefault((i) => i.Equals(ConnectionSettings.Server, StringComparison.InvariantCultureIgnoreCase));
            CurrentListLoading = false;
        }

        /// <summary>
        /// Lists the databases reachable through the model's connection string. The flyout header
        /// shows the server being queried.
        /// </summary>
        private async void OnDatabaseBrowseExecute(object args)
        {
            this._cancellationTokenSource?.Cancel();
            this._cancellationTokenSource = new CancellationTokenSource();

            this._currentListIsServerList = false;
            this.FlyoutIsOpened = true;
            FlyoutHeader = this.ConnectionSettings.Server;
            CurrentListLoading = true;

            SqlObjectList result = await ConnectionSettings.Model.GetConnectionString().GetDatabaseNamesAsync(this._cancellationTokenSource.Token);

            if (result.IsCancelled)
                return;

            // A null list means the lookup failed. In that case the flyout is closed and an error
            // naming the server is shown.
            CurrentList = result.Values;

            if (CurrentList == null)
            {
                this.FlyoutIsOpened = false;
                this._dialogService.ShowError("ConnectionStringCreateViewModel_OnDatabaseBrowseExecute_Error_Title".GetLocalizedValue<string>(),
                    string.Format("ConnectionStringCreateViewModel_OnDatabaseBrowseExecute_Error_Message".GetLocalizedValue<string>(), ConnectionSettings.Server));
            }

            // Preselects the current database in the same case-insensitive way as the server
            // browse.
            CurrentListSelectedItem = CurrentList?.FirstOrDefault((i) => i.Equals(ConnectionSettings.Database, StringComparison.InvariantCultureIgnoreCase));
            CurrentListLoading = false;
        }

        /// <summary>
        /// Raises CanExecuteChanged on all seven commands so that bound controls re-query their
        /// enabled state.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)ServerBrowseCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)DatabaseBrowseCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)CurrentListSelectedCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)CancelValidateCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)SelectCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ValidateCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)CloseCommand).RaiseCanExecuteChanged();
        }
    }
}
