/*
 * Print dialog that, unlike the other dialogs here, also exposes its printing view-model through a
 * ViewModel property.
 */
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface IWinReportPrint : IView
    {
        IReportPrintingViewModel ViewModel { get; }

        bool? ShowDialog(IReportPrintingViewModel viewModel);
    }
}
