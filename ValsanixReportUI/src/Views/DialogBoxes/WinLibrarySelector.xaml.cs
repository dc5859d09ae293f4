/*
 * Shows every library in a modal list over the main window and returns the one picked. The list is
 * reloaded from the data service on each call.
 */
using System.Windows;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.UI.Services;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    public partial class WinLibrarySelector : Window, IWinLibrarySelector
    {
        private readonly ILibraryFileDataService _libraryFileDataService;

        public WinLibrarySelector(ILibraryFileDataService libraryFileDataService)
        {
            _libraryFileDataService = libraryFileDataService;
            InitializeComponent();
        }

        /// <summary>
        /// Lists every library and returns the one picked, or null when cancelled or none picked.
        /// </summary>
        public LibraryFile GetLibraryFile()
        {
            LibrariesList.ItemsSource = _libraryFileDataService.GetAll();
            Owner = Application.Current.MainWindow;
            // Only OK sets DialogResult to true. Any other close returns null, and so does OK with
            // no row selected, because SelectedItem is null then.
            return ShowDialog() == true ? LibrariesList.SelectedItem as LibraryFile : null;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it.
            DialogResult = true;
        }
    }
}
