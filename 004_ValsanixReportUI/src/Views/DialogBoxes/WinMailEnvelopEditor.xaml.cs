using System;
using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinMailEnvelopEditor : Window, IWinMailEnvelopEditor
    {
        private IMailEnvelopCreateViewModel _viewModel;

        public WinMailEnvelopEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes MailEnvelopCreatorCloseEvent.
        /// </summary>
        public bool ShowDialog(IMailEnvelopCreateViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            viewModel.EventAggregator.GetEvent<MailEnvelopCreatorCloseEvent>().Subscribe(OnCloseRequested);
            ShowDialog();
            // True tells the caller the mail was not sent.
            return viewModel.IsCancelled;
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
            _viewModel?.EventAggregator.GetEvent<MailEnvelopCreatorCloseEvent>().Unsubscribe(OnCloseRequested);
            base.OnClosed(e);
        }
    }
}
