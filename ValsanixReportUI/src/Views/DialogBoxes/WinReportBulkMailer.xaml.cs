using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinReportBulkMailer : Window, IWinReportBulkMailer
    {
        public WinReportBulkMailer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes CloseBulkMailerEvent.
        /// </summary>
        public bool? ShowDialog(IReportBulkMailerViewModel viewModel)
        {
            return this.ShowDialogUntil<CloseBulkMailerEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
        }
    }
}
