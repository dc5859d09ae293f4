using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.Menus.Options
{
    /// <summary>
    /// Options screen of the menu; its DataContext is the IOptionsViewModel.
    /// </summary>
    public interface IUcOptions : IView
    {
    }
}
