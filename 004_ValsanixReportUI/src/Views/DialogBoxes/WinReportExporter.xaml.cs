using System;
using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinReportExporter : Window, IWinReportExporter
    {
        private IReportExportViewModel _viewModel;

        public WinReportExporter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes CloseExporterEvent.
        /// </summary>
        public bool? ShowDialog(IReportExportViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            viewModel.EventAggregator.GetEvent<CloseExporterEvent>().Subscribe(OnCloseRequested);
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
            _viewModel?.EventAggregator.GetEvent<CloseExporterEvent>().Unsubscribe(OnCloseRequested);
            base.OnClosed(e);
        }
    }
}
