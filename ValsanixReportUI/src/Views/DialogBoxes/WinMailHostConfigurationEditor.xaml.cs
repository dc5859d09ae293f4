using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinMailHostConfigurationEditor : Window, IWinMailHostConfigurationEditor
    {
        private IMailHostConfigurationViewModel _viewModel;

        public WinMailHostConfigurationEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes MailHostConfigurationCreatorCloseEvent.
        /// </summary>
        public bool ShowDialog(IMailHostConfigurationViewModel viewModel)
        {
            _viewModel = viewModel;
            PasswordInput.Password = viewModel.MailHostConfiguration?.UserCredentials.Password ?? string.Empty;
            this.ShowDialogUntil<MailHostConfigurationCreatorCloseEvent>(viewModel, viewModel.EventAggregator, viewModel.OnClosing);
            // True tells the caller the editor was cancelled.
            return viewModel.IsCancelled;
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so the typed password is handed to the credentials here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_viewModel?.MailHostConfiguration != null)
                _viewModel.MailHostConfiguration.UserCredentials.Password = PasswordInput.Password;
        }
    }
}
