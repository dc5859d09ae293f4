/*
 * A wizard page needs only a settable DataContext, and this contract is kept separate from IView.
 */
namespace Valsanix.Report.UI.Views.Wizard
{
    public interface IWizardPage
    {
        object DataContext { get; set; }
    }
}
