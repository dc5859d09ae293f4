using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinReportExporter : Window, IWinReportExporter
    {
        public WinReportExporter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes CloseExporterEvent.
        /// </summary>
        public bool? ShowDialog(IReportExportViewModel viewModel)
        {
            return this.ShowDialogUntil<CloseExporterEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
        }
    }
}
