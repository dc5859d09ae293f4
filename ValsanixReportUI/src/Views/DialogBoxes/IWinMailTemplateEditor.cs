/*
 * Mail template editor dialog bound to its view-model; its ShowDialog returns a plain bool.
 */
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface IWinMailTemplateEditor : IView
    {
        bool ShowDialog(IMailTemplateEditorViewModel viewModel);
    }
}
