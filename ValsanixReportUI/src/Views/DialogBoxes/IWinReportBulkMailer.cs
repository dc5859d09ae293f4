/*
 * Bulk mailer dialog; ShowDialog takes its view-model and returns a nullable bool.
 */
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface IWinReportBulkMailer : IView
    {
        bool? ShowDialog(IReportBulkMailerViewModel viewModel);
    }
}
