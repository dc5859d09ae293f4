using System.Windows;
using System.Windows.Controls;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinReportEditor : Window, IWinReportEditor
    {
        public WinReportEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes CloseReportEditorEvent.
        /// </summary>
        public bool? ShowDialog(IReportEditorViewModel viewModel)
        {
            return this.ShowDialogUntil<CloseReportEditorEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
        }

        /// <summary>
        /// The swap command takes the row's id and the chosen source's id together; the row id
        /// sits in the button's Tag.
        /// </summary>
        private void OnSwapClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var swap = (NamedCommandViewModel)button.DataContext;
            var parameter = new[] { button.Tag, swap.Id };
            if (swap.Command.CanExecute(parameter))
                swap.Command.Execute(parameter);
        }
    }
}
