using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinMailTemplateEditor : Window, IWinMailTemplateEditor
    {
        public WinMailTemplateEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes MailTemplateEditorCloseEvent.
        /// </summary>
        public bool ShowDialog(IMailTemplateEditorViewModel viewModel)
        {
            this.ShowDialogUntil<MailTemplateEditorCloseEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
            // True tells the caller the editor was cancelled.
            return viewModel.IsCancelled;
        }
    }
}
