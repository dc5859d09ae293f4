using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinConnectionStringCreate : Window, IWinConnectionStringCreate
    {
        private IConnectionStringCreateViewModel _viewModel;

        public WinConnectionStringCreate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes CloseConnectionStringCreatorEvent.
        /// </summary>
        public bool? ShowDialog(IConnectionStringCreateViewModel viewModel)
        {
            _viewModel = viewModel;
            PasswordInput.Password = viewModel.ConnectionSettings?.Password ?? string.Empty;
            return this.ShowDialogUntil<CloseConnectionStringCreatorEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so the typed password is handed to the settings here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_viewModel?.ConnectionSettings != null)
                _viewModel.ConnectionSettings.Password = PasswordInput.Password;
        }
    }
}
