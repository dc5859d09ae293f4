/*
 * Builds one e-mail from a report's mail template and a set of attachment files, lets the user
 * edit it, and sends it through the chosen mail server. Load must run first: it creates the
 * wrapper, adds the attachments, picks the server and hooks change events so that Send is enabled
 * only while the envelope is valid and nothing is sending. While a send runs, IsSending blocks
 * both Send and closing the window. A successful send clears IsCancelled and publishes the close
 * event, and Close publishes the same event with IsCancelled left true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.EmailManager;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;

namespace Valsanix.Report.UI.ViewModels
{
    /// <summary>
    /// Writes and sends one e-mail carrying report files. The report's mail template, when it has
    /// one, fills in the message and the mail server. IsCancelled stays true until a send succeeds.
    /// </summary>
    public class MailEnvelopCreateViewModel : ModelWrappers.Wrapper.Base.Observable, IMailEnvelopCreateViewModel
    {
        #region Fields

        private readonly IDialogService _dialogService;
        private readonly IOptionsDataService _optionsDataService;
        private readonly IEmailSender _emailSender;
        private readonly ILogger _log;
        private MailEnvelopCreateWrapper _mailEnvelopCreateWrapper;
        /// <summary>
        /// True from the start to the end of SendAsync; OnSendCanExecute and OnClosing read it.
        /// </summary>
        private bool _isSending;

        #endregion

        #region Properties

        public IEventAggregator EventAggregator { get; }

        public MailEnvelopCreateWrapper MailEnvelopCreateWrapper
        {
            get { return _mailEnvelopCreateWrapper; }
            private set
            {
                _mailEnvelopCreateWrapper = value;
                OnPropertyChanged();
            }
        }

        public bool IsSending
        {
            get { return _isSending; }
            set
            {
                _isSending = value;
                OnPropertyChanged();
                // Send's CanExecute depends on this flag, so the button is disabled during a send
                // and enabled again afterwards.
                InvalidateCommands();
            }
        }

        public bool IsCancelled { get; set; }

        #endregion

        #region Commands

        public ICommand DeleteAttachementCommand { get; }

        public ICommand AddAttachementCommand { get; }

        public ICommand SendCommand { get; }

        public ICommand CloseCommand { get; }

        #endregion

        #region Constructors

        public MailEnvelopCreateViewModel(IDialogService dialogService, IEventAggregator eventAggregator,
            IOptionsDataService optionsDataService, IEmailSender emailSender, ILogger log)
        {
            _dialogService = dialogService;
            _optionsDataService = optionsDataService;
            _emailSender = emailSender;
            _log = log;

            EventAggregator = eventAggregator;
            DeleteAttachementCommand = new DelegateCommand(OnDeleteAttachementExecute);
            AddAttachementCommand = new DelegateCommand(OnAddAttachementExecute);
            SendCommand = new DelegateCommand(OnSendExecute, OnSendCanExecute);
            CloseCommand = new DelegateCommand(OnCloseExecute);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The message starts from the report's mail template (a copy, so the template stays as
        /// stored) or empty; the server is the template's, else the first configured one.
        /// </summary>
        public void Load(List<MailAttachment> mailAttachements, ReportInformationFile reportInformationFile)
        {
            // Set first so that any close except a successful send reports cancellation.
            IsCancelled = true;
            var emailHostOptions = _optionsDataService.Options.EmailHostOptions;
            // With no report file there is no template, and an id that matches no template also
            // gives null, so the message starts empty.
            var mailTemplate = reportInformationFile == null
                ? null
                : emailHostOptions.MailTemplates.FirstOrDefault(t => t.Id == reportInformationFile.MailTemplateId);

            var message = new MailMessage();
            if (mailTemplate != null)
            {
                message.Subject = mailTemplate.MailMessage.Subject;
                message.Body = mailTemplate.MailMessage.Body;
                message.Recipients = mailTemplate.MailMessage.Recipients
                    .Select(r => new MailRecipient { Id = r.Id, Name = r.Name, Email = r.Email }).ToList();
            }

            MailEnvelopCreateWrapper = new MailEnvelopCreateWrapper(new MailEnvelopCreate
            {
                MailMessage = message,
                HostConfigurations = emailHostOptions.MailHostConfigurations.ToList()
            });

            // A null attachment list counts as empty. Attachments are added only after the wrapper
            // exists, because AddAttachment writes into its message.
            foreach (var attachment in mailAttachements ?? new List<MailAttachment>())
                AddAttachment(attachment);

            // The template's host is used when it is found. With no template, or an id that
            // matches no host, the first configured host is taken, and with no hosts configured
            // the selection stays null.
            MailEnvelopCreateWrapper.SelectedMailHostConfiguration =
                MailEnvelopCreateWrapper.HostConfigurations.FirstOrDefault(h => h.Id == mailTemplate?.MailHostConfigurationId)
                ?? MailEnvelopCreateWrapper.HostConfigurations.FirstOrDefault();
            // Validating after the host is chosen makes IsValid match the loaded state before Send
            // is first queried.
            MailEnvelopCreateWrapper.Validate();

            // The server choice is plain state, so its validation is rerun here when it changes.
            MailEnvelopCreateWrapper.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(MailEnvelopCreateWrapper.SelectedMailHostConfiguration))
                    MailEnvelopCreateWrapper.Validate();
                else if (args.PropertyName == nameof(MailEnvelopCreateWrapper.IsValid))
                    InvalidateCommands();
            };
            // Any edit to the message fields asks Send to check its state again.
            MailEnvelopCreateWrapper.MailMessage.PropertyChanged += (sender, args) => InvalidateCommands();
            // Adding or removing recipients raises no property change on the message, so
            // validation is run here by hand.
            MailEnvelopCreateWrapper.MailMessage.Recipients.CollectionChanged += (sender, args) =>
            {
                MailEnvelopCreateWrapper.MailMessage.Validate();
                InvalidateCommands();
            };
        }

        /// <summary>
        /// The window cannot close while the message is being sent.
        /// </summary>
        public void OnClosing(CancelEventArgs e)
        {
            // IsSending is only true while SendAsync is awaited, so at any other time the window
            // closes normally.
            if (IsSending)
                e.Cancel = true;
        }

        private void AddAttachment(MailAttachment attachment)
        {
            // Each attachment gets its own id, which its delete button hands back.
            if (attachment.Id == Guid.Empty)
                attachment.Id = Guid.NewGuid();
            // A size of 0 is read from the file when it exists. A missing file keeps size 0.
            if (attachment.Size == 0 && File.Exists(attachment.Path))
                attachment.Size = new FileInfo(attachment.Path).Length;

            // Every wrapper shares one delete command, so each delete button ends up in
            // OnDeleteAttachementExecute with its own id.
            MailEnvelopCreateWrapper.MailMessage.Attachments.Add(new MailAttachmentWrapper(attachment) { DeleteCommand = DeleteAttachementCommand });
        }

        private void OnAddAttachementExecute(object arg)
        {
            // The picker hands back null when cancelled.
            var path = _dialogService.ShowFileOpen("MailEnvelopCreateViewModel_OnAddAttachmentCommandExecute_ShowFileOpen_Title".GetLocalizedValue<string>());
            // File.Exists is false for null, so a cancelled picker adds nothing, and neither does
            // a path that has vanished.
            if (!File.Exists(path)) return;

            // Only the file name is shown. The size is filled in by AddAttachment.
            AddAttachment(new MailAttachment { Name = Path.GetFileName(path), Path = path });
        }

        /// <summary>
        /// The parameter is the attachment's id.
        /// </summary>
        private void OnDeleteAttachementExecute(object id)
        {
            // Guid.Equals(object) is true only for a boxed Guid of the same value, so a parameter
            // of any other type matches nothing and nothing is removed.
            var attachment = MailEnvelopCreateWrapper.MailMessage.Attachments.FirstOrDefault(a => a.Id.Equals(id));
            if (attachment != null)
                MailEnvelopCreateWrapper.MailMessage.Attachments.Remove(attachment);
        }

        private bool OnSendCanExecute(object arg)
        {
            // Before Load the wrapper is null, so Send stays disabled.
            return MailEnvelopCreateWrapper != null && MailEnvelopCreateWrapper.IsValid && !IsSending;
        }

        /// <summary>
        /// A failed send is shown and leaves the window open for another try.
        /// </summary>
        private async void OnSendExecute(object arg)
        {
            // Set before the await so that the button and window closing are blocked for the whole
            // send.
            IsSending = true;
            bool sent;
            try
            {
                // The envelope pairs the selected host's model with the message's model.
                sent = await _emailSender.SendAsync(new Envelop(MailEnvelopCreateWrapper.SelectedMailHostConfiguration.Model,
                    new MailMesssageConfiguration(), MailEnvelopCreateWrapper.MailMessage.Model));
            }
            finally
            {
                // Reset in finally so that Send and closing come back even when SendAsync throws.
                IsSending = false;
            }

            if (!sent)
            {
                // The dialog shows UserState when it is set, otherwise the exception's message; if
                // both are null, the text is empty.
                _log.Error("Sending the e-mail failed", _emailSender.LastException);
                _dialogService.ShowError("WinMailEnvelopEditor_Title".GetLocalizedValue<string>(),
                    $"{_emailSender.UserState ?? _emailSender.LastException?.Message}");
                return;
            }

            // This is the only place IsCancelled becomes false, so the editor reports success only
            // after a send that returned true.
            IsCancelled = false;
            EventAggregator.GetEvent<MailEnvelopCreatorCloseEvent>().Publish(true);
        }

        private void OnCloseExecute(object arg)
        {
            IsCancelled = true;
            // The same event closes the window for both Send and Close; IsCancelled tells the two
            // apart.
            EventAggregator.GetEvent<MailEnvelopCreatorCloseEvent>().Publish(true);
        }

        /// <summary>
        /// SendCommand is the only command built with a CanExecute check, so it is the only one
        /// queried again.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)SendCommand).RaiseCanExecuteChanged();
        }

        #endregion
    }
}
