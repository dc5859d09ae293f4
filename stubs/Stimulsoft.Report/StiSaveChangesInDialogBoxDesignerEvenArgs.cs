// Stand-in for the reporting engine's "save changes?" event data of a designer shown in a dialog
// box: the answer to use and whether the designer should still ask the user itself.
using System;
using System.Windows.Forms;

namespace Stimulsoft.Report
{
    public class StiSaveChangesInDialogBoxDesignerEvenArgs : EventArgs
    {
        public DialogResult DialogResult { get; set; } = DialogResult.None;

        public bool ShowDefaultDialogBox { get; set; } = true;
    }
}
