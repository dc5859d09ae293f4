/*
 * Contract for a dialog that creates a library. Load seeds it from a LibraryFile, and the
 * LibraryCreateWrapper carries the edited values. Commands save, change the report save path or
 * close the dialog.
 */
using Prism.Events;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface ILibraryCreateViewModel : IViewModel
    {
        IEventAggregator EventAggregator { get; }

        LibraryCreateWrapper LibraryCreate { get; }

        bool IsProcessing { get; set; }

        ICommand SaveCommand { get; }

        ICommand ChangeReportSavePathCommand { get; }

        ICommand CloseCommand { get; }

        void Load(LibraryFile libraryFile);

        /// <summary>
        /// Receives the window's CancelEventArgs, so an implementation can set Cancel to keep the
        /// dialog open.
        /// </summary>
        void OnClosing(CancelEventArgs e);
    }
}
