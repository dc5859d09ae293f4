/*
 * A loading indicator that callers show and later close; it holds no other state.
 */
namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface ILoading
    {
        void Show();

        void Close();
    }
}
