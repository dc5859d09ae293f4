using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.Menus.Help
{
    /// <summary>
    /// Help screen of the menu; shown with a null DataContext.
    /// </summary>
    public interface IUcHelpViewer : IView
    {
    }
}
