/*
 * Pairs a NeedSaving flag with a Save method, so a caller can check for pending changes before
 * saving.
 */
namespace Valsanix.Report.UI.ViewModels.Base
{
    public interface ISave
    {
        bool NeedSaving { get; }

        void Save();
    }
}
