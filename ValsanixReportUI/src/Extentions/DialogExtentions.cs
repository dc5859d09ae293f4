using System;
using System.ComponentModel;
using System.Windows;
using Prism.Events;

namespace Valsanix.Report.UI.Extentions
{
    public static class DialogExtentions
    {
        /// <summary>
        /// Shows the window modal over the main window with the view model as its DataContext,
        /// closes it when the view model publishes TCloseEvent, and lets the view model handle the
        /// window's closing.
        /// </summary>
        public static bool? ShowDialogUntil<TCloseEvent>(this Window window, object viewModel,
            IEventAggregator eventAggregator, Action<CancelEventArgs> onClosing)
            where TCloseEvent : PubSubEvent<bool>, new()
        {
            window.DataContext = viewModel;
            window.Owner = Application.Current.MainWindow;

            // Held in locals until the window is closed, as the aggregator keeps subscribers weakly.
            Action<bool> close = c => window.Close();
            CancelEventHandler closing = (sender, e) => onClosing(e);
            var closeEvent = eventAggregator.GetEvent<TCloseEvent>();
            closeEvent.Subscribe(close);
            window.Closing += closing;
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                closeEvent.Unsubscribe(close);
                window.Closing -= closing;
            }
        }
    }
}
