using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Menus.Options
{
    /// <summary>
    /// A menu screen; its DataContext is the IOptionsViewModel the menu hands it.
    /// </summary>
    public partial class UcOptions : UserControl, IUcOptions
    {
        public UcOptions()
        {
            InitializeComponent();
        }
    }
}
