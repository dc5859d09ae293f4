using System;
using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.Events;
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
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            viewModel.EventAggregator.GetEvent<MailHostConfigurationCreatorCloseEvent>().Subscribe(OnCloseRequested);
            PasswordInput.Password = viewModel.MailHostConfiguration?.UserCredentials.Password ?? string.Empty;
            ShowDialog();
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
            _viewModel?.EventAggregator.GetEvent<MailHostConfigurationCreatorCloseEvent>().Unsubscribe(OnCloseRequested);
            base.OnClosed(e);
        }
    }
}
