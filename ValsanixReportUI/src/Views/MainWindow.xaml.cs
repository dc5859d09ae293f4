using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views
{
    /// <summary>
    /// The main window shows the view model's current control (wizard, menu, viewer or designer)
    /// and hands its closing to the view model.
    /// </summary>
    public partial class MainWindow : Window, IMainWindow
    {
        private readonly IMainViewModel _viewModel;

        public MainWindow(IMainViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            _viewModel.OnClosing(e);
            base.OnClosing(e);
        }
    }
}
