using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.Shared
{
    /// <summary>
    /// Theme and accent picker shared by the options screen and the wizard.
    /// </summary>
    public interface IUcThemeSelector : IView
    {
    }
}
