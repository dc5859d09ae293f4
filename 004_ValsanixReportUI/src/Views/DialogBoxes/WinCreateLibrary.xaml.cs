using System;
using System.ComponentModel;
using System.Windows;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinCreateLibrary : Window, IWinCreateLibrary
    {
        private ILibraryCreateViewModel _viewModel;

        public WinCreateLibrary()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the creator over the main window until the view model publishes its close event.
        /// </summary>
        public bool? ShowDialog(ILibraryCreateViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            Owner = Application.Current.MainWindow;
            viewModel.EventAggregator.GetEvent<LibraryCreatorCloseEvent>().Subscribe(OnCloseRequested);
            return ShowDialog();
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
            _viewModel?.EventAggregator.GetEvent<LibraryCreatorCloseEvent>().Unsubscribe(OnCloseRequested);
            base.OnClosed(e);
        }
    }
}
