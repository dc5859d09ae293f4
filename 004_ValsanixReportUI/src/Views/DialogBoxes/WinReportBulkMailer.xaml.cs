using System;
using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinReportBulkMailer : Window, IWinReportBulkMailer
    {
        private IReportBulkMailerViewModel _viewModel;

        public WinReportBulkMailer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes CloseBulkMailerEvent.
        /// </summary>
        public bool? ShowDialog(IReportBulkMailerViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            viewModel.EventAggregator.GetEvent<CloseBulkMailerEvent>().Subscribe(OnCloseRequested);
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
            _viewModel?.EventAggregator.GetEvent<CloseBulkMailerEvent>().Unsubscribe(OnCloseRequested);
            base.OnClosed(e);
        }
    }
}
