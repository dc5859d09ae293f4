/*
 * Main-window view model that shows one view at a time, switching between a setup wizard, the main
 * menu and a Stimulsoft report viewer or designer in response to Prism events. It holds two view
 * slots: CurrentTransitionControl, which is displayed, and _previousLoadedControl, which is the
 * view it replaced, so closing the menu can return to the report underneath. Before a view is
 * dropped or the app closes, any view whose data context implements ISave and reports NeedSaving
 * is saved, and disposable views or view models are disposed. It also takes over Stimulsoft's
 * global send-email step and publishes LoadReportInfoChanged whenever the loaded report changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Prism.Events;
using Stimulsoft.Report;
using Stimulsoft.Report.Events;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views;
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.Views.Menus;
using Valsanix.Report.UI.Views.Wizard;

namespace Valsanix.Report.UI.ViewModels
{
    public class MainViewModel : Observable, IMainViewModel
    {
        #region "==================== PRIVATE MEMBERS ===================="

        private readonly IEventAggregator _eventAggregator;
        private readonly IOptionsDataService _optionsDataService;
        private readonly IDispatchService _dispatchService;
        private readonly IIocService _iocService;
        private readonly ILogger _log;
        /// <summary>
        /// The view currently bound to the window; its setter also raises a change for
        /// IsMenuOpened, which derives from it.
        /// </summary>
        private IView _currentTransitionControl;
        /// <summary>
        /// The view that was displayed before the current one; the menu swaps back to it, and
        /// LoadStimulsoftControl and ShowMainMenu can reuse it instead of resolving a new view.
        /// </summary>
        private IView _previousLoadedControl;

        private string _title;
        private string _toastMessage;
        /// <summary>
        /// The report file last loaded into the viewer or designer; it is passed to the email
        /// editor and checked when report controls are unloaded.
        /// </summary>
        private ReportInformationFile _currentLoadedReportInformationFile;

        #endregion

        #region "==================== OBSERVABLE PROPERTIES ===================="

        public string Title
        {
            get { return _title; }
            private set
            {
                _title = value;
                OnPropertyChanged();
            }
        }
        public string ToastMessage
        {
            get { return _toastMessage; }
            set
            {
                _toastMessage = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// True while the main menu or the wizard is displayed, and false for report views or when
        /// nothing is shown yet.
        /// </summary>
        public bool IsMenuOpened => (CurrentTransitionControl is IUcMainMenu) || (CurrentTransitionControl is IUcWizard);
        public IView CurrentTransitionControl
        {
            get { return _currentTransitionControl; }
            private set
            {
                _currentTransitionControl = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsMenuOpened));
            }
        }

        #endregion

        #region "==================== COMMANDS ===================="

        /// <summary>
        /// The open menu command
        /// </summary>
        public ICommand OpenMenuCommand { get; }
        public ICommand ToastCommand { get; }

        #endregion

        #region "==================== CONSTRUCTORS ===================="

        public MainViewModel(IEventAggregator eventAggregator,
        IOptionsDataService optionsDataService, IDispatchService dispatchService, IConfigurationDataFileService configurationDataFileService,
        IIocService iocService, ILogger log)
        {
            _eventAggregator = eventAggregator;
            _optionsDataService = optionsDataService;
            _dispatchService = dispatchService;
            _iocService = iocService;
            _log = log;
            Title = UiConfigurationHelper.Settings.ApplicationName;

            //On SendMail
            StiOptions.Engine.GlobalEvents.SendEMailProcess += GlobalEventsOnSendEmailProcess;

            // Subscriptions for navigation, title and toast events; the handlers below are reached
            // only through these events or the command.
            _eventAggregator.GetEvent<PreviewReportEvent>().Subscribe(OnPreviewReport);
            _eventAggregator.GetEvent<EditReportEvent>().Subscribe(OnEditReport);
            _eventAggregator.GetEvent<CloseMainMenuEvent>().Subscribe(OnCloseMainMenuReport);
            _eventAggregator.GetEvent<MainTitleChange>().Subscribe(OnMainTitleChanged);

            _eventAggregator.GetEvent<CloseWizardEvent>().Subscribe(OnWizardClose);
            _eventAggregator.GetEvent<ToastEvent>().Subscribe(OnToasting);
            _eventAggregator.GetEvent<UnloadReportControls>().Subscribe(OnUnloadReportControls);



            OpenMenuCommand = new DelegateCommand(OnOpenMenuExecute);



            // The wizard is shown when options are new or the configuration asks for it; otherwise
            // the menu is shown. Either way _previousLoadedControl starts out null.
            if (optionsDataService.IsNew || configurationDataFileService.Configuration.ShowWizard)
                ShowWizard();
            else
                ShowMainMenu();
        }

        /// <summary>
        /// Replaces Stimulsoft's own email sending, so nothing is sent by the library. With no mail
        /// host configured, only an error dialog is shown. Otherwise the envelope editor opens with
        /// the exported file as its single attachment, named by its file name, together with the
        /// loaded report info, which can still be null.
        /// </summary>
        private void GlobalEventsOnSendEmailProcess(object sender, StiSendEMailEventArgs args)
        {
            //Suppress default reporting process
            args.CallStandardHandler = false;

            var dialogService = _iocService.Get<IDialogService>();
            if (!_optionsDataService.Options.EmailHostOptions.MailHostConfigurations.Any())
            {
                dialogService.ShowError("MainViewModel_GlobalEventsOnSendEmailProcess_Error_NoMailServer_Title".GetLocalizedValue<string>(),
                    "MainViewModel_GlobalEventsOnSendEmailProcess_Error_NoMailServer_Message".GetLocalizedValue<string>());
                return;
            }

            dialogService.ShowEmailEnvelopEditor(
                new List<MailAttachment>()
                    {new MailAttachment() {Name = Path.GetFileName(args.FilePath), Path = args.FilePath}},
                _currentLoadedReportInformationFile);
        }

        #endregion

        #region "==================== PRIVATE EVENTS ===================="

        /// <summary>
        /// Sets the message through the dispatch service so the bound property changes on the UI
        /// dispatcher whatever thread published the event; it is also called directly by the
        /// preview and edit handlers.
        /// </summary>
        private async void OnToasting(ToastInformation toastInformation)
        {
            await _dispatchService.InvokeAsync(() => ToastMessage = toastInformation.Message);
        }

        #endregion

        #region "==================== PUBLIC METHODS ===================="

        /// <summary>
        /// Saves the previous view and then the current one if either needs saving, then disposes
        /// each one, using the control itself when it is IDisposable and otherwise its data
        /// context. Cancel is set to false so the window always closes.
        /// </summary>
        public void OnClosing(CancelEventArgs e)
        {
            //Saving Current Report
            var openedDataContext = _previousLoadedControl?.DataContext as ISave;
            if (openedDataContext != null && openedDataContext.NeedSaving)
                openedDataContext.Save();

            openedDataContext = CurrentTransitionControl?.DataContext as ISave;
            if (openedDataContext != null && openedDataContext.NeedSaving)
                openedDataContext.Save();

            //Dispose current Control
            (_previousLoadedControl as IDisposable ?? _previousLoadedControl?.DataContext as IDisposable)?.Dispose();
            (CurrentTransitionControl as IDisposable ?? CurrentTransitionControl?.DataContext as IDisposable)?.Dispose();

            _log.Info("Closing Application");
            e.Cancel = false;
        }

        #endregion

        #region "==================== COMMAND EVENTS ===================="

        private void OnOpenMenuExecute(object obj)
        {
            ShowMainMenu();
        }

        private void OnPreviewReport(ReportInformationFile reportInformation)
        {
            _log.Debug($"Previewing report {reportInformation.Id}");
            // Shows a localized toast built from the report name before the viewer is loaded.
            OnToasting(new ToastInformation() { Message = string.Format("MainViewModel_OnPreviewReport_Message".GetLocalizedValue<string>(), reportInformation.Name) });

            LoadStimulsoftControl<IUcStimulsoftReportViewer>(reportInformation);
        }

        private void OnEditReport(ReportInformationFile reportInformation)
        {
            _log.Debug($"Editing report {reportInformation.Id}");
            // Shows a localized toast built from the report name before the designer is loaded.
            OnToasting(new ToastInformation() {Message = string.Format("MainViewModel_OnEditReport_Message".GetLocalizedValue<string>(), reportInformation.Name) });

            LoadStimulsoftControl<IUcStimulsoftReportDesigner>(reportInformation);
        }

        private void OnMainTitleChanged(string title)
        {
            // For example, the title "Sales" gives "ApplicationName - Sales", while an empty or
            // whitespace title leaves only the application name.
            Title = $"{UiConfigurationHelper.Settings.ApplicationName}{(string.IsNullOrWhiteSpace(title) ? "" : $" - {title}")}";
        }

        /// <summary>
        /// If the menu is showing, the previous view is displayed again. In every case the view
        /// that was current becomes the previous one, so a later ShowMainMenu can recycle the menu.
        /// </summary>
        private void OnCloseMainMenuReport(bool arg)
        {
            var oldControl = CurrentTransitionControl;

            if (CurrentTransitionControl is IUcMainMenu)
                CurrentTransitionControl = _previousLoadedControl;

            _previousLoadedControl = oldControl;
        }

        private void OnWizardClose(bool arg)
        {
            // ShowMainMenu stores the wizard as the previous view, so it is cleared here to keep
            // the wizard from being returned to or reused.
            ShowMainMenu();
            _previousLoadedControl = null;
        }

        /// <summary>
        /// Does nothing unless the loaded report's id is in the list. Only the previous view is
        /// saved and disposed. When that view is a report viewer or designer, the slot and the
        /// loaded report are cleared, null is published and the title resets to the application
        /// name.
        /// </summary>
        private void OnUnloadReportControls(List<Guid> ids)
        {
            if (_currentLoadedReportInformationFile == null || !ids.Contains(_currentLoadedReportInformationFile.Id))
                return;

            //Save the previous control to avoid try to load it later
            var openedDataContext = _previousLoadedControl?.DataContext as ISave;
            if (openedDataContext != null && openedDataContext.NeedSaving)
                openedDataContext.Save();

            //Dispose previous Control
            (_previousLoadedControl as IDisposable ?? _previousLoadedControl?.DataContext as IDisposable)?.Dispose();

            if (_previousLoadedControl is IUStimulsoftReport)
            {
                _previousLoadedControl = null;
                _currentLoadedReportInformationFile = null;
                _eventAggregator.GetEvent<LoadReportInfoChanged>().Publish(_currentLoadedReportInformationFile);
                OnMainTitleChanged("");
            }
        }

        #endregion

        #region "==================== PRIVATE METHODS ===================="

        private void LoadStimulsoftControl<T>(ReportInformationFile model)
            where T : class, IUStimulsoftReport
        {
            // When a view of type T is already displayed, the call returns here, so the new model
            // is not loaded and the loaded report does not change.
            if (CurrentTransitionControl is T)
                return;

            // The previous view is about to be replaced, so its pending changes are saved first.
            var openedDataContext = _previousLoadedControl?.DataContext as ISave;
            if (openedDataContext != null && openedDataContext.NeedSaving)
                openedDataContext.Save();

            // A previous control that is disposable, or whose view model is, is never reused: it is
            // disposed and cleared, so a fresh view is resolved below. Only a control with nothing
            // to dispose is recycled.
            T control = _previousLoadedControl as T;
            var disposable = _previousLoadedControl as IDisposable ?? _previousLoadedControl?.DataContext as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
                control = null;
                _previousLoadedControl = null;
            }


            // The view being left, usually the menu, becomes the previous one.
            _previousLoadedControl = CurrentTransitionControl;



            if (control == null)
                control = _iocService.GetView<T>();
            // Load runs on a recycled or new view before it is displayed, so the window never
            // shows it empty.
            control.Load(model);


            CurrentTransitionControl = control;
            _currentLoadedReportInformationFile = model;
            // Listeners are told which report is now loaded; OnUnloadReportControls later matches
            // against this id.
            _eventAggregator.GetEvent<LoadReportInfoChanged>().Publish(_currentLoadedReportInformationFile);

            _log.Debug($"Loading {control.GetType().Name}");
        }

        private void ShowMainMenu()
        {
            // Returns when the menu is already displayed, so repeated commands don't stack menus.
            if (CurrentTransitionControl is IUcMainMenu)
                return;

            IMainMenuViewModel viewModel;
            // A menu kept as the previous view is reused with its existing view model; otherwise a
            // new view and view model are resolved.
            IUcMainMenu control = _previousLoadedControl as IUcMainMenu;
            _previousLoadedControl = CurrentTransitionControl;
            if (control != null)
                viewModel = (IMainMenuViewModel)control.DataContext;
            else
            {
                control = _iocService.GetView<IUcMainMenu>();
                viewModel = _iocService.GetViewModel<IMainMenuViewModel>();
            }

            var openedDataContext = _previousLoadedControl?.DataContext as ISave;
            // These flags tell the menu whether the view being left has unsaved changes and
            // whether it is the designer.
            viewModel.ReportNeedSaving = openedDataContext != null && openedDataContext.NeedSaving;
            viewModel.IsDesignerOpened = _previousLoadedControl is IUcStimulsoftReportDesigner;

            control.DataContext = viewModel;
            CurrentTransitionControl = control;
            // The menu is always opened on its Library section.
            _eventAggregator.GetEvent<MainMenuChange>().Publish(MainMenuViewModel.SelectedMenu.Library);

            _log.Debug("Menu Loaded");
        }

        /// <summary>
        /// Resolves a new wizard view and view model on each call and leaves _previousLoadedControl
        /// unchanged.
        /// </summary>
        private void ShowWizard()
        {
            IWizardViewModel viewModel = _iocService.GetViewModel<IWizardViewModel>();
            CurrentTransitionControl = _iocService.GetView<IUcWizard>();
            CurrentTransitionControl.DataContext = viewModel;

            _log.Debug("Wizard Loaded");

        }

        #endregion
    }
}
