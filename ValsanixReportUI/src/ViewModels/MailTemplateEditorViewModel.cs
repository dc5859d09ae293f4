/*
 * Runs an editor for one mail template together with a choice among the configured mail hosts.
 * Load refuses to start when no host configuration exists, wraps each stored host configuration,
 * and preselects the template's host or the first one. Save is enabled while the template is valid
 * and is re-queried when the template's Name changes. Save and Close accept or reject the
 * template's edits and publish a close event, and OnClosing asks before closing an invalid
 * template that was not cancelled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;
using Prism.Events;

namespace Valsanix.Report.UI.ViewModels
{
    public class MailTemplateEditorViewModel : ModelWrappers.Wrapper.Base.Observable, IMailTemplateEditorViewModel
    {
        #region Fields

        private readonly IDialogService _dialogService;
        private readonly IOptionsDataService _optionsDataService;
        private MailTemplateCreateWrapper _mailTemplateCreate;

        #endregion

        #region Properties

        public IEventAggregator EventAggregator { get; }

        public MailTemplateCreateWrapper MailTemplateCreate
        {
            get { return _mailTemplateCreate; }
            private set
            {
                _mailTemplateCreate = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; }

        public ICommand CloseCommand { get; }

        public bool IsCancelled { get; set; }

        #endregion

        #region Constructors

        public MailTemplateEditorViewModel(IDialogService dialogService, IEventAggregator eventAggregator, IOptionsDataService optionsDataService)
        {
            _dialogService = dialogService;
            _optionsDataService = optionsDataService;

            EventAggregator = eventAggregator;
            CloseCommand = new DelegateCommand(OnCloseCommandExecute);
            SaveCommand = new DelegateCommand(OnSaveCommandExecute, OnSaveCommandCanExecute);
        }

        #endregion

        #region Methods

        public void Load(MailTemplateWrapper mailTemplate)
        {
            // This check comes first, so the fallback to First() below always has a host to pick.
            if (!_optionsDataService.Options.EmailHostOptions.MailHostConfigurations.Any())
                throw new Exception("MailTemplateEditorViewModel_Load_Error_NoMailHost".GetLocalizedValue<string>());

            if (mailTemplate == null)
                mailTemplate = new MailTemplateWrapper(new Models.Emails.MailTemplate());

            MailTemplateCreate = new MailTemplateCreateWrapper
            {
                MailTemplate = mailTemplate,
                MailHostConfigurations = new ModelWrappers.Wrapper.Base.ChangeTrackingCollection<MailHostConfigurationWrapper>(
                _optionsDataService.Options.EmailHostOptions.MailHostConfigurations.Select(c => new MailHostConfigurationWrapper(c)))
            };

            // Matches hosts on the template's MailHostConfigurationId; when none has that id, as
            // for a new template, the first host is selected instead.
            MailHostConfigurationWrapper item = MailTemplateCreate.MailHostConfigurations.FirstOrDefault(c => c.Id == mailTemplate.MailHostConfigurationId);
            MailTemplateCreate.SelectedMailHostConfiguration = item ?? MailTemplateCreate.MailHostConfigurations.First();

            MailTemplateCreate.MailTemplate.PropertyChanged += (sender, args) =>
            {
                // Only changes to Name make Save re-check the template's IsValid.
                if (args.PropertyName != nameof(MailTemplateCreate.MailTemplate.Name)) return;
                InvalidateCommands();
            };
        }

        public void OnClosing(CancelEventArgs e)
        {
            // Closes without asking after Close or when the template is valid.
            if (IsCancelled || MailTemplateCreate.MailTemplate.IsValid) return;

            MessageDialogResult result = _dialogService.ShowYesNoDialog("MailTemplateEditorViewModel_OnClosing_Question_Exit_Title".GetLocalizedValue<string>(),
                "MailTemplateEditorViewModel_OnClosing_Question_Exit_Message".GetLocalizedValue<string>(), MessageDialogType.Warning);

            // A Yes answer marks the editor as cancelled and lets the close go ahead; a No answer
            // keeps it open.
            if (result == MessageDialogResult.Yes) IsCancelled = true;

            e.Cancel = result == MessageDialogResult.No;
        }

        private bool OnSaveCommandCanExecute(object arg)
        {
            return MailTemplateCreate.MailTemplate.IsValid;
        }

        private void OnSaveCommandExecute(object arg)
        {
            IsCancelled = false;
            // The edits are committed before the close event is published, so its subscribers see
            // the accepted template.
            MailTemplateCreate.MailTemplate.AcceptChanges();
            EventAggregator.GetEvent<MailTemplateEditorCloseEvent>().Publish(true);
        }


        private void OnCloseCommandExecute(object arg)
        {
            IsCancelled = true;
            // The template returns to its last accepted values; IsCancelled, set first, lets
            // OnClosing close without a prompt.
            MailTemplateCreate.MailTemplate.RejectChanges();
            EventAggregator.GetEvent<MailTemplateEditorCloseEvent>().Publish(true);
        }

        private void InvalidateCommands()
        {
            ((DelegateCommand)SaveCommand).RaiseCanExecuteChanged();
        }

        #endregion
    }
}
