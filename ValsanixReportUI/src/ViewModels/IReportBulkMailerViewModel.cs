/*
 * Contract for mailing several reports in one pass. Load takes the ReportInformationFileWrapper
 * items to work on, and ReportExports holds change-tracked export entries. The user picks an
 * export type or a data export service, and OkCommand or CloseCommand ends the dialog.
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
    /// <summary>
    /// Also implements IValidatableObject, whose Validate method yields ValidationResult items;
    /// IsValid sits beside it as a plain flag.
    /// </summary>
    public interface IReportBulkMailerViewModel : IViewModel, IValidatableObject
    {
        bool IsValid { get; }

        bool IsDataExport { get; set; }

        ExportTypeContainer SelectedExportType { get; set; }

        List<ExportTypeContainer> ExportTypes { get; set; }

        List<ExportServiceItem> DataExportServices { get; }

        ExportServiceItem SelectedDataExportService { get; set; }

        IEventAggregator EventAggregator { get; }

        ICommand CloseCommand { get; }

        ICommand OkCommand { get; }

        bool IsProcessing { get; set; }

        ChangeTrackingCollection<ReportExportWrapper> ReportExports { get; }

        void Load(IEnumerable<ReportInformationFileWrapper> reportInformations);

        void OnClosing(CancelEventArgs e);
    }
}
