using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinCreateLibrary : Window, IWinCreateLibrary
    {
        public WinCreateLibrary()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the creator over the main window until the view model publishes its close event.
        /// </summary>
        public bool? ShowDialog(ILibraryCreateViewModel viewModel)
        {
            return this.ShowDialogUntil<LibraryCreatorCloseEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
        }
    }
}
