using System;
using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinMailTemplateEditor : Window, IWinMailTemplateEditor
    {
        private IMailTemplateEditorViewModel _viewModel;

        public WinMailTemplateEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog over the main window until the view model publishes MailTemplateEditorCloseEvent.
        /// </summary>
        public bool ShowDialog(IMailTemplateEditorViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            viewModel.EventAggregator.GetEvent<MailTemplateEditorCloseEvent>().Subscribe(OnCloseRequested);
            ShowDialog();
            // True tells the caller the editor was cancelled.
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
            _viewModel?.EventAggregator.GetEvent<MailTemplateEditorCloseEvent>().Unsubscribe(OnCloseRequested);
            base.OnClosed(e);
        }
    }
}
