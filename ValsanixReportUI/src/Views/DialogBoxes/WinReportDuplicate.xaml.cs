using System.Windows;
using Valsanix.Report.ModelWrappers.Wrapper;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinReportDuplicate : Window, IWinReportDuplicate
    {
        public WinReportDuplicate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edits the copy's name; returns true when cancelled, so the caller stops the
        /// duplication, and false once confirmed with a valid name.
        /// </summary>
        public bool ShowDialog(ReportInformationFileWrapper reportInformationFileWrapper)
        {
            DataContext = reportInformationFileWrapper;
            Owner = Application.Current.MainWindow;
            return ShowDialog() != true;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (((ReportInformationFileWrapper)DataContext).IsValid)
                DialogResult = true;
        }
    }
}
