/*
 * Duplicate dialog that takes the report wrapper itself rather than a view-model, and returns a
 * plain bool.
 */
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface IWinReportDuplicate : IView
    {
        bool ShowDialog(ReportInformationFileWrapper reportInformationFileWrapper);
    }
}
