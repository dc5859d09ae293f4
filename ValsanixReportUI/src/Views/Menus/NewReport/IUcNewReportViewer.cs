using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.Menus.NewReport
{
    /// <summary>
    /// New report screen of the menu; its DataContext is the IReportCreateViewModel.
    /// </summary>
    public interface IUcNewReportViewer : IView
    {
    }
}
