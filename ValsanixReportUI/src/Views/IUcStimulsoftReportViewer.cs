using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views
{
    /// <summary>
    /// Viewer view; Load shows a report file in the hosted Stimulsoft viewer.
    /// </summary>
    public interface IUcStimulsoftReportViewer : IUStimulsoftReport
    {
    }
}
