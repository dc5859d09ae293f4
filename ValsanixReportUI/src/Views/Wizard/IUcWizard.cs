using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.Wizard
{
    /// <summary>
    /// First-run wizard screen; its DataContext is the IWizardViewModel.
    /// </summary>
    public interface IUcWizard : IView
    {
    }
}
