/*
 * Dialog that takes a connection-string view-model and returns a nullable bool, as WPF's
 * Window.ShowDialog does.
 */
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface IWinConnectionStringCreate : IView
    {
        bool? ShowDialog(IConnectionStringCreateViewModel viewModel);
    }
}
