/*
 * Extension that opens the printer driver's document properties dialog for a PrinterSettings
 * object. If the user accepts, it writes the edited DEVMODE back into the settings and their
 * default page settings. The work goes through Win32: the GetHdevmode handle is locked, unlocked
 * and freed, and DocumentPropertiesW is called twice, first to get the buffer size and then to
 * prompt.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Valsanix.Report.UI.Helpers.Printing
{
    /// <summary>
    ///  Contains helper methods for getting printer info
    /// </summary>
    public static class Printer
    {
        /// <summary>
        /// fMode flags for DocumentProperties: prompt the user, fill the output buffer, and read
        /// the input DEVMODE. All three are combined for the second call.
        /// </summary>
        private const int DmPrompt = 4;
        private const int DmOutBuffer = 2;
        private const int DmInBuffer = 8;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalFree(IntPtr hMem);

        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true,
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter,
            [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName,
            IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        public static System.Windows.Forms.DialogResult EditPrinterSettings(this PrinterSettings printerSettings, Window window = null)
        {
            System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.Cancel;

            IntPtr hDevMode = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);
            IntPtr pDevMode = GlobalLock(hDevMode);

            // The dialog is owned by the given window, or by the application's main window when
            // none is passed.
            IntPtr owner = new WindowInteropHelper(window ?? Application.Current.MainWindow).Handle;

            // With fMode 0 and no output buffer, DocumentProperties returns the DEVMODE size the
            // driver needs.
            int sizeneeded = DocumentProperties(owner, IntPtr.Zero, printerSettings.PrinterName, IntPtr.Zero, pDevMode, 0);

            // A non-positive size still allocates one byte.
            IntPtr devModeData = Marshal.AllocHGlobal((sizeneeded > 0) ? sizeneeded : 1);
            int outvalue = DocumentProperties(owner, IntPtr.Zero, printerSettings.PrinterName, devModeData, pDevMode, DmPrompt | DmOutBuffer | DmInBuffer);

            GlobalUnlock(hDevMode);

            // 1 is IDOK. Any other result, including an error, leaves the settings untouched and
            // returns Cancel.
            if (outvalue == 1)
            {
                dialogResult = System.Windows.Forms.DialogResult.OK;
                printerSettings.SetHdevmode(devModeData);
                printerSettings.DefaultPageSettings.SetHdevmode(devModeData);
            }
            // Both the GetHdevmode handle and the output buffer are freed on the OK and cancel
            // paths alike.
            GlobalFree(hDevMode);
            Marshal.FreeHGlobal(devModeData);

            return dialogResult;
        }
    }
}
