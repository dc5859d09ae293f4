/*
 * Contract for a library browser view-model. It holds a change-tracked collection of
 * LibraryFileWrapper items with one selected item, a write-only
 * CurrentLoadedReportInformationFile, and commands that act on report information entries. Through
 * ISave it also reports whether changes are waiting to be saved. ApplyChangesCommand and
 * RejectChangesCommand sit beside the tracked collection.
 */
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.ViewModels.Base;
using System.Collections.Generic;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface ILibrariesViewerViewModel : IViewModel, ISave
    {
        /// <summary>
        /// Setter only: callers can push the loaded file in, but they cannot read it back through
        /// this interface.
        /// </summary>
        ReportInformationFile CurrentLoadedReportInformationFile { set; }

        ChangeTrackingCollection<LibraryFileWrapper> LibraryWrappers { get; }

        LibraryFileWrapper SelectedLibraryWrapper { get; set; }

        /// <summary>
        /// A list of named commands, kept separate from the individual ICommand properties below.
        /// </summary>
        List<NamedCommandViewModel> ReportInformationCommands { get; }

        ICommand DeleteReportInformationCommand { get; }

        ICommand EditReportInformationCommand { get; }

        ICommand ExportReportInformationCommand { get; }

        ICommand PrintReportInformationCommand { get; }

        ICommand EmailReportInformationCommand { get; }

        ICommand ConfigureReportInformationCommand { get; }

        ICommand PreviewReportInformationCommand { get; }

        ICommand ApplyChangesCommand { get; }

        ICommand RejectChangesCommand { get; }

        ICommand ToggleMultiSelectedModeCommand { get; }

        ICommand DuplicateReportCommand { get; }
    }
}
