/*
 * Contract for editing a mail host configuration. Load takes a MailHostConfigurationWrapper.
 * TestCommand sits beside read-only flags for validation progress, the connection test and the
 * send test, plus a ValidationMessage. SaveCommand and CloseCommand end the dialog.
 */
using Prism.Events;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IMailHostConfigurationViewModel : IViewModel
    {
        IEventAggregator EventAggregator { get; }

        MailHostConfigurationWrapper MailHostConfiguration { get; }

        bool IsValidating { get; }

        bool IsValidated { get; }

        bool HasPassedConnectionTest { get; }

        bool HasPassedSendEmailTest { get; }

        string ValidationMessage { get; }

#pragma warning disable S927, S3442
        ICommand TestCommand { get; }

        ICommand SaveCommand { get; }

        ICommand CloseCommand { get; }

#pragma warning restore S927, S3442
        bool IsCancelled { get; set; }

        void Load(MailHostConfigurationWrapper mailHostConfiguration);

        void OnClosing(CancelEventArgs e);
    }
}
