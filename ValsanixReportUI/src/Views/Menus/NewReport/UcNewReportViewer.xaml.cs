using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Menus.NewReport
{
    /// <summary>
    /// A menu screen; its DataContext is the IReportCreateViewModel the menu hands it.
    /// </summary>
    public partial class UcNewReportViewer : UserControl, IUcNewReportViewer
    {
        public UcNewReportViewer()
        {
            InitializeComponent();
        }
    }
}
