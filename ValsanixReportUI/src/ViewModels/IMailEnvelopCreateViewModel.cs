/*
 * Contract for a dialog that composes a mail envelope. Load receives the attachment list and the
 * ReportInformationFile, and the wrapper holds the message being edited. Commands add or delete
 * attachments, send and close, next to the settable IsSending and IsCancelled flags and a Prism
 * event aggregator.
 */
using Prism.Events;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IMailEnvelopCreateViewModel : IViewModel
    {
        IEventAggregator EventAggregator { get; }

        MailEnvelopCreateWrapper MailEnvelopCreateWrapper { get; }

        ICommand DeleteAttachementCommand { get; }

        ICommand AddAttachementCommand { get; }

        ICommand SendCommand { get; }

        ICommand CloseCommand { get; }

        bool IsSending { get; set; }

        bool IsCancelled { get; set; }

        void Load(List<MailAttachment> mailAttachements, ReportInformationFile reportInformationFile);

        /// <summary>
        /// Takes CancelEventArgs, so setting Cancel can stop the window from closing.
        /// </summary>
        void OnClosing(CancelEventArgs e);
    }
}
