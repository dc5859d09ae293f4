// Stand-in for the Windows API Code Pack's open dialog: picks a file through
// Microsoft.Win32.OpenFileDialog, or a folder (IsFolderPicker) through the Windows Forms folder
// browser.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        public bool EnsureFileExists { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool EnsureValidNames { get; set; }

        public bool EnsureReadOnly { get; set; }

        // The framework dialogs always list recent files and the places bar and show only file
        // system items, so these three are kept but change nothing.
        public bool AddToMostRecentlyUsedList { get; set; }

        public bool AllowNonFileSystemItems { get; set; }

        public bool ShowPlacesList { get; set; }

        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();

        protected override string Show(Window ownerWindow)
        {
            if (IsFolderPicker)
            {
                using (var browser = new Forms.FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? string.Empty, ShowNewFolderButton = true })
                {
                    var result = ownerWindow != null
                        ? browser.ShowDialog(new Owner(new WindowInteropHelper(ownerWindow).Handle))
                        : browser.ShowDialog();
                    return result == Forms.DialogResult.OK ? browser.SelectedPath : null;
                }
            }

            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = Title,
                InitialDirectory = InitialDirectory,
                Multiselect = Multiselect,
                CheckFileExists = EnsureFileExists,
                CheckPathExists = EnsurePathExists,
                ValidateNames = EnsureValidNames,
                ReadOnlyChecked = EnsureReadOnly
            };
            if (Filters.Any())
                dialog.Filter = string.Join("|", Filters.Select(f => f.ToFilterString()));
            return Run(dialog, ownerWindow);
        }

        private class Owner : Forms.IWin32Window
        {
            public Owner(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
