// Stand-in for the Windows API Code Pack's save dialog, shown through
// Microsoft.Win32.SaveFileDialog.
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonSaveFileDialog : CommonFileDialog
    {
        protected override string Show(Window ownerWindow)
        {
            return Run(new Microsoft.Win32.SaveFileDialog { Title = Title, InitialDirectory = InitialDirectory }, ownerWindow);
        }
    }
}
