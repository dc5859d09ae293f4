using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views
{
    /// <summary>
    /// The application's main window; its DataContext is the IMainViewModel.
    /// </summary>
    public interface IMainWindow : IView
    {
        void Show();
    }
}
