using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Menus.Libraries
{
    /// <summary>
    /// A menu screen; its DataContext is the ILibrariesViewerViewModel the menu hands it.
    /// </summary>
    public partial class UcLibrariesViewer : UserControl, IUcLibrariesViewer
    {
        public UcLibrariesViewer()
        {
            InitializeComponent();
        }
    }
}
