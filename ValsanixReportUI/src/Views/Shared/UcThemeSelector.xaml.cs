using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Shared
{
    /// <summary>
    /// Theme and accent picker used by the options screen and the wizard.
    /// </summary>
    public partial class UcThemeSelector : UserControl, IUcThemeSelector
    {
        public UcThemeSelector()
        {
            InitializeComponent();
        }
    }
}
