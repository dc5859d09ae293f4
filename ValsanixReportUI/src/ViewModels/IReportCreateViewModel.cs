/*
 * Contract for the new-report dialog. A ReportCreateNewWrapper holds the input and GenerateTree is
 * a settable option. CreateCommand and CreateNewLibraryCommand act on the input, and OnClosing can
 * stop the window from closing.
 */
using Prism.Events;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IReportCreateViewModel : IViewModel
    {
        bool GenerateTree { get; set; }

        IEventAggregator EventAggregator { get; }

        ReportCreateNewWrapper NewReportCreate { get; }

#pragma warning disable S927, S3442
        ICommand CreateCommand { get; }

        ICommand CreateNewLibraryCommand { get; }

#pragma warning restore S927, S3442
        void OnClosing(CancelEventArgs e);
    }
}
