using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.Menus.Libraries
{
    /// <summary>
    /// Library screen of the menu; its DataContext is the ILibrariesViewerViewModel.
    /// </summary>
    public interface IUcLibrariesViewer : IView
    {
    }
}
