/*
 * Mail host configuration dialog that takes its view-model; its ShowDialog returns a non-nullable
 * bool.
 */
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface IWinMailHostConfigurationEditor : IView
    {
        bool ShowDialog(IMailHostConfigurationViewModel viewModel);
    }
}
