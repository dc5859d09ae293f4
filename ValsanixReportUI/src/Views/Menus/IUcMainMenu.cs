using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.Menus
{
    /// <summary>
    /// Main menu screen; its DataContext is the IMainMenuViewModel.
    /// </summary>
    public interface IUcMainMenu : IView
    {
    }
}
