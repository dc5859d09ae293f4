/*
 * Runs the application's main menu. Every menu command, and every MainMenuChange event from
 * elsewhere, goes through MenuChange. MenuChange first saves the hosted screen if its data context
 * implements ISave and reports NeedSaving. It then either swaps the view shown in
 * CurrentMenuTransitionControl, resolving it through the IOC service, or publishes aggregator
 * events to save, exit, close the menu or open designer sub-screens. Afterwards it refreshes the
 * commands whose enabled state depends on that state. The library viewer is cached in _loadedViews
 * and reused; the other screens are resolved again each time they are opened.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using System.Linq;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.Views.Menus.Help;
using Valsanix.Report.UI.Views.Menus.Import;
using Valsanix.Report.UI.Views.Menus.Libraries;
using Valsanix.Report.UI.Views.Menus.NewReport;
using Valsanix.Report.UI.Views.Menus.Options;

namespace Valsanix.Report.UI.ViewModels
{
    public partial interface IMainMenuViewModel : IViewModel
    {
    }
    /// <summary>
    /// The View Model for the Menu as a whole
    /// </summary>
    public class MainMenuViewModel : Valsanix.Report.ModelWrappers.Wrapper.Base.Observable, IMainMenuViewModel
    {
        #region Declarations

        /// <summary>
        /// The event aggregrator that allows us to handle pub/sub events.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// A Data service for interrogating the library document folder to determine if a library exists.
        /// </summary>
        private readonly ILibraryFileDataService _libraryFileDataService;

        /// <summary>
        /// Supplies the designer link visibility flags, and writes them back to file when the Show*
        /// properties are set.
        /// </summary>
        private readonly IConfigurationDataFileService _configurationDataFileService;

        /// <summary>
        /// The Ioc service locator is a service that exports any resolvable name from the IOC
        /// </summary>
        private readonly IIocService _iocService;

        /// <summary>
        /// The logger used for diagnostic messages
        /// </summary>
        private readonly ILogger _log;

        #region Private Variables

        /// <summary>
        /// Backing field for the view hosted by the menu. MenuChange inspects its DataContext for
        /// ISave before every switch.
        /// </summary>
        private IView _currentMenuTransitionControl;

        /// <summary>
        /// Views loaded with persist true. LoadView&lt;T&gt; adds a view only when no view of type
        /// T is already present, so this holds at most one view per type. Only ShowLibraryManager
        /// loads with persist true.
        /// </summary>
        private readonly List<IView> _loadedViews;

        private bool _isLibraryOpened;
        private bool _reportNeedSaving;
        private bool _isDesignerOpened;

        #endregion

        #endregion

        #region Enums

        /// <summary>
        /// Each value is handled in MenuChange. About only triggers the save check and the command
        /// refresh.
        /// </summary>
        public enum SelectedMenu
        {
            Library,
            NewReport,
            About,
            Help,
            Import,
            Exit,
            SaveReport,
            Options,
            CloseMenu,
            DesignerOptions,
            DesignerReportSetup,
            DesignerReportChecker
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The default constructor for the main menu view model.
        /// The event aggregator fires the show and close events.
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="libraryFileDataService"></param>
        /// <param name="configurationDataFileService"></param>
        /// <param name="iocService"></param>
        /// <param name="log"></param>
        public MainMenuViewModel(IEventAggregator eventAggregator, ILibraryFileDataService libraryFileDataService, IConfigurationDataFileService configurationDataFileService, IIocService iocService, ILogger log)
        {
            _eventAggregator = eventAggregator;
            _libraryFileDataService = libraryFileDataService;
            _configurationDataFileService = configurationDataFileService;
            _iocService = iocService;
            _log = log;

            // Must be created before any LoadView call, because both overloads read it.
            _loadedViews = new List<IView>();

            CloseMenuCommand = new DelegateCommand(OnCloseMenuExecute, null);
            NewMenuCommand = new DelegateCommand(OnNewMenuExecute, OnNewMenuCanExecute);
            OptionsCommand = new DelegateCommand(OnOptionExecute, null);
            // All three designer commands share OnDesignerOptionsCanExecute, so they are enabled
            // only while IsDesignerOpened is true.
            DesignerOptionsCommand = new DelegateCommand(OnDesignerOptionsExecute, OnDesignerOptionsCanExecute);
            DesignerReportSetupCommand = new DelegateCommand(OnDesignerReportSetupExecute, OnDesignerOptionsCanExecute);
            DesignerReportCheckerCommand = new DelegateCommand(OnDesignerReportCheckerExecute, OnDesignerOptionsCanExecute);
            ViewLibraryCommand = new DelegateCommand(OnViewLibraryExecute, OnViewLibraryCanExecute);
            SaveCommand = new DelegateCommand(OnSaveReportExecute, OnSaveReportCanExecute);
            ImportCommand = new DelegateCommand(OnImportExecute, OnImportCanExecute);
            HelpCommand = new DelegateCommand(OnHelpExecute, OnHelpCanExecute);
            AboutCommand = new DelegateCommand(OnAboutExecute, OnAboutCanExecute);
            ExitCommand = new DelegateCommand(OnExitExecute, null);

            // A deletion can leave no libraries, which changes NewMenuCommand's predicate.
            // MainMenuChange lets other components drive the same MenuChange path as the buttons.
            _eventAggregator.GetEvent<LibraryDeletedEvent>().Subscribe(LibraryDeleted);
            _eventAggregator.GetEvent<MainMenuChange>().Subscribe(MenuChange);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The deleted library itself is ignored. Only the commands are refreshed, so New Report
        /// disables once GetAll returns nothing.
        /// </summary>
        private void LibraryDeleted(LibraryFileWrapper libraryFileWrapper)
        {
            InvalidateCommands();
        }

        #endregion

        #region Logic

        /// <summary>
        /// This handles a transition from one screen to the other, if the current transition view is a save interface then it will save if the model is dirty.
        /// Then based on what has been chosen it will show the next screen or perform a task.
        /// </summary>
        /// <param name="selectedMenu"></param>
        private void MenuChange(SelectedMenu selectedMenu)
        {
            // Saves before switching, so pending edits on the current screen are stored. This also
            // runs for Exit, CloseMenu and when the same screen is chosen again.
            if (CurrentMenuTransitionControl?.DataContext is ISave save && save.NeedSaving) save.Save();
            switch (selectedMenu)
            {
                case SelectedMenu.Library:
                    ShowLibraryManager();
                    break;
                case SelectedMenu.NewReport:
                    ShowNewReport();
                    break;
                case SelectedMenu.About:
                    break;
                case SelectedMenu.Help:
                    ShowHelp();
                    break;
                case SelectedMenu.Import:
                    ShowImport();
                    break;
                case SelectedMenu.Exit:
                    // Exit does not change the view; it only asks the application to close.
                    _eventAggregator.GetEvent<CloseApplicationEvent>().Publish(true);
                    break;
                case SelectedMenu.SaveReport:
                    // The save request is published before the menu is closed.
                    _eventAggregator.GetEvent<SaveReportEvent>().Publish(true);
                    _eventAggregator.GetEvent<CloseMainMenuEvent>().Publish(true);
                    break;
                case SelectedMenu.DesignerOptions:
                    // The designer cases close the menu first, then tell the designer which
                    // sub-screen to show.
                    _eventAggregator.GetEvent<CloseMainMenuEvent>().Publish(true);
                    _eventAggregator.GetEvent<ShowDesignerSubEvent>().Publish(DesignerEventType.Options);
                    break;
                case SelectedMenu.DesignerReportSetup:
                    _eventAggregator.GetEvent<CloseMainMenuEvent>().Publish(true);
                    _eventAggregator.GetEvent<ShowDesignerSubEvent>().Publish(DesignerEventType.ReportSetup);
                    break;
                case SelectedMenu.DesignerReportChecker:
                    _eventAggregator.GetEvent<CloseMainMenuEvent>().Publish(true);
                    _eventAggregator.GetEvent<ShowDesignerSubEvent>().Publish(DesignerEventType.ReprtChecker);
                    break;
                case SelectedMenu.Options:
                    ShowOptions();
                    break;
                case SelectedMenu.CloseMenu:
                    _eventAggregator.GetEvent<CloseMainMenuEvent>().Publish(true);
                    break;
                default:
                    // A value outside the enum, such as a cast integer, throws here. The save
                    // above has already run, and the command refresh below is skipped.
                    throw new ArgumentOutOfRangeException(nameof(selectedMenu), selectedMenu, null);
            }
            // Refreshes the state-dependent commands, since a save or screen change may have
            // altered their predicates.
            InvalidateCommands();
        }

        private bool OnNewMenuCanExecute(object arg)
        {
            // Asks the data service again on each evaluation, so the command becomes enabled as
            // soon as one library exists.
            return _libraryFileDataService.GetAll().Any();
        }

        private bool OnAboutCanExecute(object arg)
        {
            // About and Help are always disabled as commands. Help can still be shown by
            // publishing MainMenuChange with Help.
            return false;
        }

        private void OnAboutExecute(object obj)
        {
            MenuChange(SelectedMenu.About);
        }

        private bool OnHelpCanExecute(object arg)
        {
            return false;
        }

        private void OnHelpExecute(object obj)
        {
            MenuChange(SelectedMenu.Help);
        }

        private bool OnImportCanExecute(object arg)
        {
            return true;
        }

        private void OnImportExecute(object obj)
        {
            MenuChange(SelectedMenu.Import);
        }

        private bool OnSaveReportCanExecute(object arg)
        {
            // Mirrors ReportNeedSaving, whose setter raises CanExecuteChanged so the Save button
            // updates.
            return ReportNeedSaving;
        }

        private void OnSaveReportExecute(object obj)
        {
            MenuChange(SelectedMenu.SaveReport);
        }

        private void OnExitExecute(object obj)
        {
            MenuChange(SelectedMenu.Exit);
        }

        private void OnOptionExecute(object obj)
        {
            MenuChange(SelectedMenu.Options);
        }

        private void OnDesignerReportSetupExecute(object obj)
        {
            MenuChange(SelectedMenu.DesignerReportSetup);
        }

        private void OnDesignerReportCheckerExecute(object obj)
        {
            MenuChange(SelectedMenu.DesignerReportChecker);
        }

        private void OnDesignerOptionsExecute(object obj)
        {
            MenuChange(SelectedMenu.DesignerOptions);
        }

        private bool OnDesignerOptionsCanExecute(object arg)
        {
            return IsDesignerOpened;
        }

        private void OnNewMenuExecute(object obj)
        {
            MenuChange(SelectedMenu.NewReport);
        }

        private void OnCloseMenuExecute(object obj)
        {
            MenuChange(SelectedMenu.CloseMenu);
        }

        private void OnViewLibraryExecute(object obj)
        {
            MenuChange(SelectedMenu.Library);
        }

        private bool OnViewLibraryCanExecute(object arg)
        {
            return true;
        }

        /// <summary>
        /// Shows the help screen.
        /// </summary>
        private void ShowHelp()
        {
            // Returns early when help is already shown, so the view is not rebuilt. The help view
            // is loaded with a null DataContext.
            if (CurrentMenuTransitionControl is IUcHelpViewer) return;

            // Cleared so that bindings on IsLibraryOpened reflect a non-library screen.
            IsLibraryOpened = false;
            IUcHelpViewer help = _iocService.GetView<IUcHelpViewer>();


            LoadView<IUcHelpViewer>(help, null, false);

            IsLibraryOpened = false;

        }

        /// <summary>
        /// Shows the options screen.
        /// </summary>
        private void ShowOptions()
        {
            if (CurrentMenuTransitionControl is IUcOptions) return;

            IsLibraryOpened = false;
            IUcOptions optionsControl = _iocService.GetView<IUcOptions>();
            // Both the view and its model are resolved through the IOC service on every visit.
            // Nothing is cached because persist is false.
            IOptionsViewModel optionsViewModel = _iocService.GetViewModel<IOptionsViewModel>();

            LoadView<IUcOptions>(optionsControl, optionsViewModel, false);

            IsLibraryOpened = false;

        }


        /// <summary>
        /// Shows the import menu screen.
        /// </summary>
        private void ShowImport()
        {
            if (CurrentMenuTransitionControl is IUcImport) return;

            IsLibraryOpened = false;
            IReportImportViewModel reportImport = _iocService.GetViewModel<IReportImportViewModel>();
            // Load runs before the view is attached, so the import data is in place when the view
            // binds to it.
            reportImport.Load();

            IUcImport ucImport = _iocService.GetView<IUcImport>();

            LoadView<IUcImport>(ucImport, reportImport, false);

            IsLibraryOpened = false;

        }

        /// <summary>
        /// Shows the libary screen.
        /// </summary>
        private void ShowLibraryManager()
        {
            // Set before reuse. If a cached library viewer exists, LoadView<T>() shows it with its
            // existing DataContext, so the library screen's state carries over between visits.
            IsLibraryOpened = true;
            if (LoadView<IUcLibrariesViewer>()) return;
            IUcLibrariesViewer libraryView = _iocService.GetView<IUcLibrariesViewer>();
            ILibrariesViewerViewModel libraryViewModel = _iocService.GetViewModel<ILibrariesViewerViewModel>();

            // Uses the default persist of true, so this first library viewer is cached for later
            // visits.
            LoadView<IUcLibrariesViewer>(libraryView, libraryViewModel);
        }

        /// <summary>
        /// Shows the new menu screen.
        /// </summary>
        private void ShowNewReport()
        {
            // Returns early when the new report screen is already shown, keeping its current
            // model.
            if (CurrentMenuTransitionControl is IUcNewReportViewer) return;


            IsLibraryOpened = false;
            IUcNewReportViewer newReport = _iocService.GetView<IUcNewReportViewer>();
            IReportCreateViewModel reportModel = _iocService.GetViewModel<IReportCreateViewModel>();

            LoadView<IUcNewReportViewer>(newReport, reportModel, false);
        }

        /// <summary>
        /// Basic load method that assigns the view and the model then sets the current transition control to the view
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="view"></param>
        /// <param name="model"></param>
        /// <param name="persist"> </param>
        private void LoadView<T>(IView view, IViewModel model, bool persist = true)
        {
            // The model is assigned before the view becomes current, so observers of
            // CurrentMenuTransitionControl see the view with its model already attached.
            view.DataContext = model;
            CurrentMenuTransitionControl = view;
            // Only the first view of type T is cached. A later view of the same type is shown but
            // not added.
            if (persist && !_loadedViews.Any(v => v is T)) _loadedViews.Add(view);
            _log.Debug($"Loading Menu - {view.GetType()}");
        }

        private bool LoadView<T>()
        {
            // Finds the cached view by type. When one is found it becomes the current control
            // unchanged, without a new model.
            var ucView = _loadedViews.FirstOrDefault(v => v is T);
            if (ucView != null)
            {
                CurrentMenuTransitionControl = ucView;
                _log.Debug($"Loading Menu - {ucView.GetType()}");
            }
            // True tells the caller that a cached view was shown and nothing new needs resolving.
            return ucView != null;
        }


        /// <summary>
        /// Goes through all commands that are based on condition and invalidates them
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)SaveCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)NewMenuCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)DesignerOptionsCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)DesignerReportSetupCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)DesignerReportCheckerCommand).RaiseCanExecuteChanged();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Version property provides the application version and will be used in the title
        /// </summary>
        public string Version => $"{CommonFunctions.ApplicationVersion()}";

        /// <summary>
        /// The view hosted inside the menu. The setter raises PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public IView CurrentMenuTransitionControl
        {
            get { return _currentMenuTransitionControl;}
            set { _currentMenuTransitionControl = value; OnPropertyChanged(nameof(CurrentMenuTransitionControl));}
        }

        #endregion

        #region Commands

        public ICommand CloseMenuCommand { get; }
        public ICommand NewMenuCommand { get; }
        public ICommand ViewLibraryCommand { get; }
        public ICommand ImportCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand OptionsCommand { get; }
        public ICommand DesignerOptionsCommand { get; }
        public ICommand DesignerReportSetupCommand { get; }
        public ICommand DesignerReportCheckerCommand { get; }
        public ICommand AboutCommand { get; }
        public ICommand HelpCommand { get; }
        public ICommand ExitCommand { get; }

        #endregion

        /// <summary>
        /// Set true only by ShowLibraryManager; the other Show methods set it false.
        /// </summary>
        public bool IsLibraryOpened

        {
            get { return _isLibraryOpened;}
            set { _isLibraryOpened = value;OnPropertyChanged(nameof(IsLibraryOpened));}
        }

        /// <summary>
        /// Changing this flag refreshes the commands, which enables or disables SaveCommand.
        /// </summary>
        public bool ReportNeedSaving
        {
            get { return _reportNeedSaving;}
            set { _reportNeedSaving = value; InvalidateCommands(); OnPropertyChanged(nameof(ReportNeedSaving));}
        }

        /// <summary>
        /// Every derived Show* value depends on this flag, so the setter notifies all of them and
        /// refreshes the three designer commands.
        /// </summary>
        public bool IsDesignerOpened
        {
            get { return _isDesignerOpened;}
            set
            {
                _isDesignerOpened = value; InvalidateCommands();
                OnPropertyChanged(nameof(IsDesignerOpened));
                OnPropertyChanged(nameof(ShowDesignerOptions));
                OnPropertyChanged(nameof(ShowDesignerReportSetup));
                OnPropertyChanged(nameof(ShowDesignerReportChecker));
                OnPropertyChanged(nameof(ShowDesignerLinks));
            }
        }

        /// <summary>
        /// True when at least one designer link is visible. For example, with the designer open and
        /// only ShowDesignerOptions set in the configuration, this is true. With the designer
        /// closed it is always false.
        /// </summary>
        public bool ShowDesignerLinks => ShowDesignerOptions || ShowDesignerReportSetup || ShowDesignerReportChecker;

        public bool ShowDesignerOptions 
        {
            // The getter combines the designer state with the stored flag. The setter writes the
            // configuration file immediately, so setting true while the designer is closed still
            // reads back as false.
            get { return IsDesignerOpened && _configurationDataFileService.Configuration.ShowDesignerOptions;}
            set
            {
                _configurationDataFileService.Configuration.ShowDesignerOptions = value;
                _configurationDataFileService.SaveToFile(_configurationDataFileService.Configuration);
                OnPropertyChanged(nameof(ShowDesignerOptions));
                OnPropertyChanged(nameof(ShowDesignerLinks));
            }
        }

        public bool ShowDesignerReportSetup
        {
            // Same rule as ShowDesignerOptions: visible only when the designer is open and the
            // saved flag is set.
            get { return IsDesignerOpened && _configurationDataFileService.Configuration.ShowDesignerReportSetup;}
            // Each assignment saves the whole configuration to file before notifying the bindings.
            set { _configurationDataFileService.Configuration.ShowDesignerReportSetup = value;
                _configurationDataFileService.SaveToFile(_configurationDataFileService.Configuration);
                OnPropertyChanged(nameof(ShowDesignerReportSetup));
                OnPropertyChanged(nameof(ShowDesignerLinks));
            }
        }

        public bool ShowDesignerReportChecker
        {
            // Reads false whenever the designer is closed, whatever the stored flag holds.
            get { return IsDesignerOpened && _configurationDataFileService.Configuration.ShowDesignerReportChecker;}
            set
            {
                // Persisted at once, so the choice is kept across runs, then both this property
                // and ShowDesignerLinks are notified.
                _configurationDataFileService.Configuration.ShowDesignerReportChecker = value;
                _configurationDataFileService.SaveToFile(_configurationDataFileService.Configuration);
                OnPropertyChanged(nameof(ShowDesignerReportChecker));
                OnPropertyChanged(nameof(ShowDesignerLinks));
            }
        }
    }
}
