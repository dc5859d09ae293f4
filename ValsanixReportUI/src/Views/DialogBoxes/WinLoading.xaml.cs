using System.Windows;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    /// <summary>
    /// Busy window showing the LoadingInfo message; Show and Close come from Window.
    /// </summary>
    public partial class WinLoading : Window, ILoading
    {
        public WinLoading()
        {
            InitializeComponent();
        }
    }
}
