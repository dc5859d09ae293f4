/*
 * Contract for printing reports. Load takes PrintingReportInformationWrapper items, and Reports
 * exposes a change-tracked collection of the same type. A printer is picked from
 * AvailablePrinters, and commands print, open advanced settings or close the dialog.
 */
using Prism.Events;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.ViewModels.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IReportPrintingViewModel : IViewModel
    {
        IEventAggregator EventAggregator { get; }

        List<string> AvailablePrinters { get; }

        /// <summary>
        /// Setter only: the chosen printer name goes in but cannot be read back through this
        /// interface.
        /// </summary>
        string SelectedPrinter { set; }

        bool CanPrint { get; }

        bool IsPrinted { get; set; }

        bool IsPrinting { get; set; }

        ChangeTrackingCollection<PrintingReportInformationWrapper> Reports { get; }

        ICommand PrintSettingAdvanceCommand { get; }

        ICommand PrintReportsCommand { get; }

        ICommand CloseCommand { get; }

        void Load(IEnumerable<PrintingReportInformationWrapper> reports);

        void OnClosing(CancelEventArgs cancelEventArgs);
    }
}
