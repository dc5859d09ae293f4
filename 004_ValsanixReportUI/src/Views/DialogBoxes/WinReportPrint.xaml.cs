using System;
using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.Events;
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
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            viewModel.EventAggregator.GetEvent<ClosePrinterEvent>().Subscribe(OnCloseRequested);
            return ShowDialog();
        }

        private void OnCloseRequested(bool close)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            _viewModel?.OnClosing(e);
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            _viewModel?.EventAggregator.GetEvent<ClosePrinterEvent>().Unsubscribe(OnCloseRequested);
            base.OnClosed(e);
        }
    }
}
