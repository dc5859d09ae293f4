/*
 * Contract for a mail template editor dialog. Load takes a MailTemplateWrapper, while edits live
 * in a separate MailTemplateCreateWrapper. It also has save and close commands, an IsCancelled
 * flag and a cancellable closing hook.
 */
using Prism.Events;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IMailTemplateEditorViewModel : IViewModel
    {
        IEventAggregator EventAggregator { get; }

        MailTemplateCreateWrapper MailTemplateCreate { get; }

        ICommand SaveCommand { get; }

        ICommand CloseCommand { get; }

        bool IsCancelled { get; set; }

        void Load(MailTemplateWrapper mailTemplate);

        void OnClosing(CancelEventArgs e);
    }
}
