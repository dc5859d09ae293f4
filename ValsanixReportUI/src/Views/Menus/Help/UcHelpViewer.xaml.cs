using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Menus.Help
{
    /// <summary>
    /// The help screen of the menu; it needs no DataContext.
    /// </summary>
    public partial class UcHelpViewer : UserControl, IUcHelpViewer
    {
        public UcHelpViewer()
        {
            InitializeComponent();
        }
    }
}
