/*
 * Contract for exporting one or more reports. Load takes ReportInformationFileWrapper items, and
 * ReportExports holds change-tracked export entries. It has two settable mode flags: IsFileExport,
 * paired with a Destination and a browse command, and IsDataExport, paired with a selected export
 * service. IValidatableObject and IsValid sit beside these inputs.
 */
using Prism.Events;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.ViewModels.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IReportExportViewModel : IViewModel, IValidatableObject
    {
        string Destination { get; set; }

        bool IsValid { get; }

        bool IsDataExport { get; set; }

        /// <summary>
        /// Read-only, unlike the settable mode flags, so the view can show this value but not
        /// change it.
        /// </summary>
        bool CanExportToValsanixRepository { get; }

        bool IsFileExport { get; set; }

        ExportTypeContainer SelectedExportType { get; set; }

        List<ExportTypeContainer> ExportTypes { get; set; }

        List<ExportServiceItem> DataExportServices { get; }

        ExportServiceItem SelectedDataExportService { get; set; }

        IEventAggregator EventAggregator { get; }

        ICommand ExportBrowseCommand { get; }

        ICommand ExportCloseCommand { get; }

        ICommand ExportOkCommand { get; }

        bool IsProcessing { get; set; }

        ChangeTrackingCollection<ReportExportWrapper> ReportExports { get; }

        void Load(IEnumerable<ReportInformationFileWrapper> reportInformations);

        void OnClosing(CancelEventArgs e);
    }
}
