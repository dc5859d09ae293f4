using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Menus.Import
{
    /// <summary>
    /// A menu screen; its DataContext is the IReportImportViewModel the menu hands it.
    /// </summary>
    public partial class UcImport : UserControl, IUcImport
    {
        public UcImport()
        {
            InitializeComponent();
        }
    }
}
