using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinReportPrint : Window, IWinReportPrint
    {
        private IReportPrintingViewModel _viewModel;

        public WinReportPrint()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model of the last ShowDialog, kept after the dialog closes.
        /// </summary>
        public IReportPrintingViewModel ViewModel => _viewModel;

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes ClosePrinterEvent.
        /// </summary>
        public bool? ShowDialog(IReportPrintingViewModel viewModel)
        {
            _viewModel = viewModel;
            return this.ShowDialogUntil<ClosePrinterEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
        }
    }
}
