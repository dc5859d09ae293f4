using System;
using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.Events;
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
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            viewModel.EventAggregator.GetEvent<CloseConnectionStringCreatorEvent>().Subscribe(OnCloseRequested);
            PasswordInput.Password = viewModel.ConnectionSettings?.Password ?? string.Empty;
            return ShowDialog();
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so the typed password is handed to the settings here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_viewModel?.ConnectionSettings != null)
                _viewModel.ConnectionSettings.Password = PasswordInput.Password;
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
            _viewModel?.EventAggregator.GetEvent<CloseConnectionStringCreatorEvent>().Unsubscribe(OnCloseRequested);
            base.OnClosed(e);
        }
    }
}
