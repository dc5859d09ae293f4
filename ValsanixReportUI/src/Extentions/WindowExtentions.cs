/*
 * Moves a window by half its size change so its centre stays in place. For example, a height
 * change from 600 to 400 adds 100 to Top.
 */
using System.Windows;

namespace Valsanix.Report.UI.Extentions
{
    public static class WindowExtentions
    {
        public static void ReCenterForm(this Window window, SizeChangedInfo sizeInfo)
        {
            if (sizeInfo.HeightChanged)
                window.Top += (sizeInfo.PreviousSize.Height - sizeInfo.NewSize.Height) / 2;
            if (sizeInfo.WidthChanged)
                window.Left += (sizeInfo.PreviousSize.Width - sizeInfo.NewSize.Width) / 2;
        }
    }
}
