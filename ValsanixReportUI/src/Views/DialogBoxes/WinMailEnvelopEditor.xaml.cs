using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinMailEnvelopEditor : Window, IWinMailEnvelopEditor
    {
        public WinMailEnvelopEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes MailEnvelopCreatorCloseEvent.
        /// </summary>
        public bool ShowDialog(IMailEnvelopCreateViewModel viewModel)
        {
            this.ShowDialogUntil<MailEnvelopCreatorCloseEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
            // True tells the caller the mail was not sent.
            return viewModel.IsCancelled;
        }
    }
}
