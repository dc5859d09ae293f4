/*
 * Drives a dialog for editing one mail host configuration and checking it against the server
 * before it can be saved. Load attaches the wrapper and hooks its change notifications, so any
 * reported edit clears the test flags and re-queries the commands. The Test command runs a
 * connection check and reads the server's maximum size, and it sends a test email only when the
 * connection passed. The email's result comes through the SendCompleted handler, not from the
 * awaited call. Save and Close accept or reject the wrapper's changes and publish a close event,
 * and OnClosing reads IsCancelled to decide whether to ask first.
 */
using System;
using System.ComponentModel;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows.Input;
using Valsanix.Report.Common;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.EmailManager;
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
    public class MailHostConfigurationViewModel : ModelWrappers.Wrapper.Base.Observable, IMailHostConfigurationViewModel
    {
        #region Fields

        private readonly IDialogService _dialogService;
        private readonly IHostConfigurationManager _hostConfigurationManager;
        private readonly IEmailSender _emailSender;
        private readonly ILogger _log;
        /// <summary>
        /// Backing fields for the bindable status flags below; each setter raises PropertyChanged
        /// on every assignment, even when the value is unchanged.
        /// </summary>
        private bool _isValidating;
        private bool _hasPassedConnectionTest;
        private bool _hasPassedSendEmailTest;
        private bool _isValidated;
        private string _validationMessage;

        #endregion

        #region Properties

        public IEventAggregator EventAggregator { get; }
        public MailHostConfigurationWrapper MailHostConfiguration { get; private set; }

        public bool IsValidating
        {
            get { return _isValidating; }
            set
            {
                _isValidating = value;
                OnPropertyChanged();
            }
        }

        public bool IsValidated
        {
            get { return _isValidated; }
            set
            {
                _isValidated = value;
                OnPropertyChanged();
            }
        }

        public bool HasPassedConnectionTest
        {
            get { return _hasPassedConnectionTest; }
            set
            {
                _hasPassedConnectionTest = value;
                OnPropertyChanged();
            }
        }

        public bool HasPassedSendEmailTest
        {
            get { return _hasPassedSendEmailTest; }
            set
            {
                _hasPassedSendEmailTest = value;
                OnPropertyChanged();
            }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                _validationMessage = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        public ICommand TestCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Close sets this to true and Save sets it to false; OnClosing skips its prompt when it is
        /// true.
        /// </summary>
        public bool IsCancelled { get; set; }

        #endregion

        #region Constructors

        public MailHostConfigurationViewModel(IDialogService dialogService, IEventAggregator eventAggregator, IHostConfigurationManager hostConfigurationManager,
            IEmailSender emailSender, ILogger log)
        {
            _dialogService = dialogService;
            _hostConfigurationManager = hostConfigurationManager;
            _emailSender = emailSender;
            _log = log;

            EventAggregator = eventAggregator;
            TestCommand = new DelegateCommand(OnTestCommandExecute, OnTestCommandCanExecute);
            CloseCommand = new DelegateCommand(OnCloseCommandExecute);
            SaveCommand = new DelegateCommand(OnSaveCommandExecute, OnSaveCommandCanExecute);

            // Both sources report through one handler, so whichever raises SendCompleted sets
            // HasPassedSendEmailTest and the shown message.
            _emailSender.SendCompleted += OnSendCompleted;
            _hostConfigurationManager.SendCompleted += OnSendCompleted;
        }

        private void OnSendCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // A send passes only if it was neither cancelled nor failed; a cancelled send with no
            // error clears the flag but sets no message.
            HasPassedSendEmailTest = !args.Cancelled && args.Error == null;

            if (args.Error == null) return;

            // The shown text comes from the event's UserState, not from the exception, so a null
            // UserState leaves ValidationMessage null.
            ValidationMessage = args.UserState?.ToString();
            _log.Error(args.UserState?.ToString(), args.Error);
        }

        #endregion

        #region Methods

        public void Load(MailHostConfigurationWrapper mailHostConfiguration)
        {
            MailHostConfiguration = mailHostConfiguration;
            // Authorisation is inferred from the stored user name: a blank or whitespace name
            // turns it off, and any other name turns it on.
            MailHostConfiguration.UserCredentials.AuthorisationRequired = !string.IsNullOrWhiteSpace(MailHostConfiguration.UserCredentials.UserName);

            MailHostConfiguration.PropertyChanged += (sender, args) =>
            {
                // Only IsChanged notifications count as edits; each one discards earlier test
                // results, so Save stays disabled until Test passes on the edited values.
                if (args.PropertyName != nameof(MailHostConfiguration.IsChanged)) return;

                IsValidated = false;
                HasPassedConnectionTest = false;
                HasPassedSendEmailTest = false;
                InvalidateCommands();
            };

            MailHostConfiguration.UserCredentials.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != nameof(MailHostConfiguration.UserCredentials.AuthorisationRequiredIsChanged)) return;

                // Clears the user name and password only when authorisation has just been switched
                // off.
                if (MailHostConfiguration.UserCredentials.AuthorisationRequired) return;

                MailHostConfiguration.UserCredentials.UserName = null;
                MailHostConfiguration.UserCredentials.Password = null;
            };
        }

        public void OnClosing(CancelEventArgs e)
        {
            // Closes without asking after Close or when the configuration is valid; otherwise a No
            // answer keeps the dialog open and a Yes closes it with the invalid values.
            if (IsCancelled || MailHostConfiguration.IsValid) return;

            MessageDialogResult result = _dialogService.ShowYesNoDialog("MailHostConfigurationViewModel_OnClosing_Question_Title".GetLocalizedValue<string>(),
                "MailHostConfigurationViewModel_OnClosing_Question_Message".GetLocalizedValue<string>(), MessageDialogType.Warning);
            e.Cancel = result == MessageDialogResult.No;
        }

        private bool OnTestCommandCanExecute(object arg)
        {
            return MailHostConfiguration.IsValid;
        }

        /// <summary>
        /// The test runs on the thread pool, so the flag setters raise their notifications from
        /// there. InvalidateCommands runs after the await, so Save's CanExecute sees the final
        /// connection result.
        /// </summary>
        private async void OnTestCommandExecute(object arg)
        {
            await Task.Run(async () =>
            {
                HasPassedConnectionTest = false;
                HasPassedSendEmailTest = false;
                ValidationMessage = null;

                IsValidating = true;
                // IsValidated becomes true after every run, whatever the outcome, so it marks that
                // a test finished, not that it passed.
                IsValidated = false;
                await TestSmtpServerConnection();

                // When the connection check fails, no email is sent and HasPassedSendEmailTest
                // keeps the false set above.
                if (HasPassedConnectionTest) await SendTestEmail();
                IsValidated = true;
                IsValidating = false;
            });

            InvalidateCommands();
        }

        private async Task TestSmtpServerConnection()
        {
            try
            {
                // The manager checks whichever configuration it holds, so the current edited model
                // is handed over first.
                _hostConfigurationManager.MailHostConfiguration = MailHostConfiguration.Model;
                HasPassedConnectionTest = await _hostConfigurationManager.CheckConnectionAsync();

                if (HasPassedConnectionTest)
                {
                    // The result is cast to int and negative values are stored as 0: a reported -1
                    // becomes 0, while 10485760 is kept.
                    var maxSize = (int)await _hostConfigurationManager.GetMaxSizeAsync();
                    MailHostConfiguration.MaxSize = maxSize > 0 ? maxSize : 0;
                    // Writing MaxSize counts as an edit, which clears the test flags.
                    HasPassedConnectionTest = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. If the connection check throws, the flag keeps the false
                // set before the test; if reading the size throws, it keeps the true already
                // assigned.
                _log.Error(ex);
            }
            finally
            {
                // Runs on every path, including a failed or throwing check: whenever no positive
                // size is stored, ValidateMaxSize is switched on and the wrapper is validated
                // again.
                if (MailHostConfiguration.MaxSize <= 0)
                {
                    MailHostConfiguration.ValidateMaxSize = true;
                    MailHostConfiguration.Validate();
                }
            }
        }

        private async Task SendTestEmail()
        {
            try
            {
                // Builds a plain-text message from the edited host model, with the configuration's
                // DefaultRecipient as its only recipient.
                var envelop = new Envelop(MailHostConfiguration.Model, new Models.Emails.MailMesssageConfiguration()
                {
                    HtmlBody = false,
                }, new Models.Emails.MailMessage
                {
                    Subject = "MailHostConfigurationViewModel_SendTestEmail_Subject".GetLocalizedValue<string>(),
                    Body = "MailHostConfigurationViewModel_SendTestEmail_Message".GetLocalizedValue<string>(),
                    Recipients = new System.Collections.Generic.List<Models.Emails.MailRecipient>()
                    {
                        new Models.Emails.MailRecipient()
                        {
                            Email = MailHostConfiguration.Model.DefaultRecipient,
                        }
                    }
                });

                // Success is not recorded here; OnSendCompleted sets it when SendCompleted is
                // raised, and only an exception from this call forces it to false.
                await _emailSender.SendAsync(envelop);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                HasPassedSendEmailTest = false;
            }
        }

        private bool OnSaveCommandCanExecute(object arg)
        {
            // Saving needs only the connection test; a failed test email does not block it.
            return HasPassedConnectionTest;
        }

        private void OnSaveCommandExecute(object arg)
        {
            IsCancelled = false;
            // The edits are committed before the close event is published, so its subscribers see
            // the accepted values.
            MailHostConfiguration.AcceptChanges();
            EventAggregator.GetEvent<MailHostConfigurationCreatorCloseEvent>().Publish(true);
        }

        private void OnCloseCommandExecute(object arg)
        {
            IsCancelled = true;
            // Rolls the wrapper back to its last accepted values; IsCancelled, set first, lets
            // OnClosing close without a prompt.
            MailHostConfiguration.RejectChanges();
            EventAggregator.GetEvent<MailHostConfigurationCreatorCloseEvent>().Publish(true);
        }

        /// <summary>
        /// Both commands are created as DelegateCommand in the constructor, so these casts hold;
        /// bound controls then re-query IsValid and HasPassedConnectionTest.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)TestCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)SaveCommand).RaiseCanExecuteChanged();
        }

        #endregion
    }
}
