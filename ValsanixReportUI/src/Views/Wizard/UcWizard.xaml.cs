using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Wizard
{
    /// <summary>
    /// The first-run wizard; its DataContext is the IWizardViewModel, which swaps the pages.
    /// </summary>
    public partial class UcWizard : UserControl, IUcWizard
    {
        public UcWizard()
        {
            InitializeComponent();
        }
    }
}
