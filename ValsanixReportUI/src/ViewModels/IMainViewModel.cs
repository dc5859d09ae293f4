/*
 * Main window contract: a title, a settable toast message with its command, the menu-open state
 * with its command, the current IView and a cancellable closing hook.
 */
using Valsanix.Report.UI.Views.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IMainViewModel
    {
        string Title { get; }

        string ToastMessage { get; set; }

        bool IsMenuOpened { get; }

        ICommand OpenMenuCommand { get; }

        ICommand ToastCommand { get; }

        IView CurrentTransitionControl { get; }

        void OnClosing(CancelEventArgs e);
    }
}
