using System.Windows.Controls;

namespace Valsanix.Report.UI.Views.Wizard
{
    /// <summary>
    /// A wizard page; the wizard sets its DataContext to the options being edited.
    /// </summary>
    public partial class UcWizLanguage : UserControl, IWizardPage
    {
        public UcWizLanguage()
        {
            InitializeComponent();
        }
    }
}
