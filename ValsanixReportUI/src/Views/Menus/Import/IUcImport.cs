using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.Menus.Import
{
    /// <summary>
    /// Import screen of the menu; its DataContext is the IReportImportViewModel.
    /// </summary>
    public interface IUcImport : IView
    {
    }
}
