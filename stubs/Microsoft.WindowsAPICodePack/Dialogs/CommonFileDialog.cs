// Stand-in for the Windows API Code Pack's common file dialogs (Microsoft.WindowsAPICodePack.Dialogs):
// the shared part of the open and save dialogs, shown through the framework's own dialogs.
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public abstract class CommonFileDialog
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>
        /// The chosen file (or folder), set when the dialog returns Ok.
        /// </summary>
        public string FileName { get; protected set; }

        public CommonFileDialogResult ShowDialog(Window ownerWindow)
        {
            var chosen = Show(ownerWindow);
            if (chosen == null)
                return CommonFileDialogResult.Cancel;

            FileName = chosen;
            return CommonFileDialogResult.Ok;
        }

        /// <summary>
        /// Shows the framework dialog and returns the chosen path, or null when cancelled.
        /// </summary>
        protected abstract string Show(Window ownerWindow);

        protected static string Run(Microsoft.Win32.FileDialog dialog, Window ownerWindow)
        {
            var accepted = ownerWindow != null ? dialog.ShowDialog(ownerWindow) : dialog.ShowDialog();
            return accepted == true ? dialog.FileName : null;
        }
    }
}
