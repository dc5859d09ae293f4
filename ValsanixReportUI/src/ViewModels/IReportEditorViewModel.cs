/*
 * Contract for the report editor dialog. Load takes a ReportInformationFileWrapper, edits go to a
 * separate ReportEditWrapper, Ok and Cancel commands end the dialog, and OnClosing can stop it
 * from closing.
 */
using Prism.Events;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IReportEditorViewModel : IViewModel
    {
        IEventAggregator EventAggregator { get; }

        ReportEditWrapper EditedReport { get; }

        ICommand OkCommand { get; }

        ICommand CancelCommand { get; }

        void Load(ReportInformationFileWrapper reportInformationFile);

        void OnClosing(CancelEventArgs e);
    }
}
