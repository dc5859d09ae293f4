/*
 * Dialog that yields the chosen LibraryFile directly instead of a bool result.
 */
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public interface IWinLibrarySelector : IView
    {
        LibraryFile GetLibraryFile();
    }
}
