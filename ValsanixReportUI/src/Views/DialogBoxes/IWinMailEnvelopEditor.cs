/*
 * Mail envelope dialog; unlike several sibling dialogs, its ShowDialog returns a plain bool.
 */
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface IWinMailEnvelopEditor : IView
    {
        bool ShowDialog(IMailEnvelopCreateViewModel viewModel);
    }
}
