using System.Windows.Controls;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views
{
    /// <summary>
    /// Hosts the viewer control bound to its view model, which renders the report and is disposed
    /// through the DataContext by whoever closes the view.
    /// </summary>
    public partial class UcStimulsoftReportViewer : UserControl, IUcStimulsoftReportViewer
    {
        private readonly IStimulsoftReportViewerViewModel _viewModel;

        public UcStimulsoftReportViewer(IStimulsoftReportViewerViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        public async void Load(ReportInformationFile model)
        {
            await _viewModel.Load(model);
        }
    }
}
