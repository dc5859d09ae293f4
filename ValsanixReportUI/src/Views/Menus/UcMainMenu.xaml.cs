using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Menus
{
    /// <summary>
    /// The menu; its DataContext is the IMainMenuViewModel, whose current screen shows beside it.
    /// </summary>
    public partial class UcMainMenu : UserControl, IUcMainMenu
    {
        public UcMainMenu()
        {
            InitializeComponent();
        }
    }
}
