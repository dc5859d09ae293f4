/*
 * Minimal view abstraction: only a settable DataContext, with no concrete window type required.
 */
namespace Valsanix.Report.UI.Views.Base
{
    public interface IView
    {
        object DataContext
        {
            get;
            set;
        }
    }
}
