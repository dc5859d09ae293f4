/*
 * Shows a rendered Stimulsoft report for a chosen file. Load builds the new report in a separate
 * field and renders it through the dispatcher while IsRendering and RenderingMessage drive a busy
 * indicator. Only after that does it replace and dispose the report on screen, so a failed or
 * cancelled render leaves the previous report and its file in place. Dispose cancels a pending
 * render and releases both reports.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Stimulsoft.Report;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;

namespace Valsanix.Report.UI.ViewModels
{
    public class StimulsoftReportViewerViewModel : ModelWrappers.Wrapper.Base.Observable, IStimulsoftReportViewerViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IReportManipulationService _reportManipulationService;
        private readonly IDialogService _dialogService;
        private readonly ILogger _log;
        private readonly IDispatchService _dispatcher;

        private StiReport _report;
        /// <summary>
        /// Holds the report while it renders, apart from Report, so the view never gets a
        /// half-rendered report and Dispose can stop it.
        /// </summary>
        private StiReport _renderingReport;

        /// <summary>
        /// A new source is made on each Load; Dispose cancels the latest one, and the catch block
        /// reads it to tell a shutdown from a real failure.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private bool _isRendering;
        private string _renderingMessage;

        public bool IsRendering
        {
            get => _isRendering;
            private set
            {
                _isRendering = value;
                OnPropertyChanged(nameof(IsRendering));
            }
        }

        public string RenderingMessage
        {
            get => _renderingMessage;
            private set
            {
                _renderingMessage = value;
                OnPropertyChanged(nameof(RenderingMessage));
            }
        }

        public StiReport Report
        {
            get => _report;
            set
            {
                _report = value;
                OnPropertyChanged(nameof(Report));
            }
        }

        public ReportInformationFile ReportInformationFile { get; set; }

        public StimulsoftReportViewerViewModel(
            IEventAggregator eventAggregator,
            IReportManipulationService reportManipulationService,
            IDialogService dialogService,
            ILogger log,
            IDispatchService dispatcher)
        {
            _eventAggregator = eventAggregator;
            _reportManipulationService = reportManipulationService;
            _dialogService = dialogService;
            _log = log;
            _dispatcher = dispatcher;
        }

        public async Task<bool> Load(ReportInformationFile reportInformationFile)
        {
            // The shown file's Id returns false without re-rendering. Example: A (Id 1) is shown
            // and loading B (Id 2) fails, so the file goes back to A; loading A then returns
            // false, while B can be tried again.
            if (reportInformationFile == null || ReportInformationFile?.Id == reportInformationFile.Id)
                return false;

            // Set before rendering so the loading message and the title event can use the file
            // name; a failed load puts back the file of the report still shown.
            var shownFile = ReportInformationFile;
            ReportInformationFile = reportInformationFile;

            IsRendering = true;
            RenderingMessage = string.Format("StimulsoftReportViewerViewModel_Load_Loading_Message".GetLocalizedValue<string>(), ReportInformationFile.Name);

            try
            {
                _renderingReport = _reportManipulationService.LoadTemplate(ReportInformationFile, false, false);
                _renderingReport.UseProgressInThread = true;
                _cancellationTokenSource = new CancellationTokenSource();

                // The thread-pool task only hands Render to the dispatcher and waits, so Render
                // runs where the dispatcher runs it. The token is checked only before the task
                // starts; Dispose also sets IsStopped on the rendering report.
                await Task.Run(() => _dispatcher.Invoke(() => _renderingReport.Render()), _cancellationTokenSource.Token);
                _eventAggregator.GetEvent<MainTitleChange>().Publish(ReportInformationFile.Name);

                // Swap the finished report in, then clear the field. Otherwise
                // DisposeRenderingReport would later dispose the report that is on screen. The
                // report shown before is stopped and released.
                var shownReport = Report;
                Report = _renderingReport;
                _renderingReport = null;
                if (shownReport != null)
                {
                    shownReport.IsStopped = true;
                    shownReport.Dispose();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Cancel is called only in Dispose, so a cancelled token skips the dialog; the
                // source is null only when the very first Load fails before creating it.
                if (_cancellationTokenSource == null || !_cancellationTokenSource.Token.IsCancellationRequested)
                    _dialogService.ShowError(
                        "StimulsoftReportViewerViewModel_Load_Error_Message_Title".GetLocalizedValue<string>(),
                        "StimulsoftReportViewerViewModel_Load_Error_Message".GetLocalizedValue<string>());

                DisposeRenderingReport();
                // Restores the file of the report still on screen, or null if none was shown yet.
                ReportInformationFile = shownFile;
                _log.Error(ex);

                return false;
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the busy indicator always
                // clears.
                RenderingMessage = string.Empty;
                IsRendering = false;
            }
        }

        public void Dispose()
        {
            // Cancelled first so a Load that fails because of this shutdown shows no error dialog.
            _cancellationTokenSource?.Cancel();

            DisposeRenderingReport();

            if (Report != null)
            {
                Report.IsStopped = true;
                Report.Dispose();
                Report = null;
            }
        }

        /// <summary>
        /// Does nothing when no report is rendering; the field is left set, which is why Load
        /// clears it once the report is shown.
        /// </summary>
        private void DisposeRenderingReport()
        {
            if (_renderingReport != null)
            {
                _renderingReport.IsStopped = true;
                _renderingReport.Dispose();
            }
        }
    }
}
