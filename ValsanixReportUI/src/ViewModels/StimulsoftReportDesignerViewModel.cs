/*
 * Keeps one Stimulsoft report template open for editing and writes it back through the report
 * manipulation service. Load disposes any open report, loads the template for the given file,
 * updates the main title and subscribes to app-wide save requests. Saves from the designer's own
 * command arrive through a static Stimulsoft event hooked in the constructor. Both save paths end
 * in SaveReport, which reports the outcome as a toast and never throws, and Dispose detaches both
 * handlers.
 */
using System;
using System.Threading.Tasks;
using Prism.Events;
using Stimulsoft.Report;
using Stimulsoft.Report.Design;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.ViewModels
{
    public class StimulsoftReportDesignerViewModel : ModelWrappers.Wrapper.Base.Observable, IStimulsoftReportDesignerViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IReportManipulationService _reportManipulationService;
        private readonly IDialogService _dialogService;
        private readonly ILogger _log;

        private StiReport _report;

        public StiReport Report
        {
            get => _report;
            set
            {
                _report = value;
                OnPropertyChanged(nameof(Report));
            }
        }

        /// <summary>
        /// False when no report is loaded; otherwise it follows the report's own IsModified flag.
        /// </summary>
        public bool NeedSaving => Report != null && Report.IsModified;

        public ReportInformationFile ReportInformationFile { get; set; }

        public StimulsoftReportDesignerViewModel(
            IEventAggregator eventAggregator,
            IReportManipulationService reportManipulationService,
            IDialogService dialogService,
            ILogger log)
        {
            _eventAggregator = eventAggregator;
            _reportManipulationService = reportManipulationService;
            _dialogService = dialogService;
            _log = log;

            // GlobalEvents is static, so this handler runs for designer saves until Dispose
            // removes it, and the static event keeps this instance reachable until then.
            StiOptions.Engine.GlobalEvents.SavingReportInDesigner += GlobalEventsOnSavingReportInDesigner;
        }

        public async Task<bool> Load(ReportInformationFile reportInformationFile)
        {
            if (reportInformationFile == null)
                return false;

            try
            {
                // Loading the same Id again while its report is open returns false and keeps the
                // open report, including any unsaved edits.
                if (ReportInformationFile?.Id == reportInformationFile.Id && Report != null)
                    return await Task.FromResult(false);

                // The file is recorded before loading, so if LoadTemplate throws, Report stays
                // null while ReportInformationFile names the new file, and a retry with the same
                // Id passes the check above.
                ReportInformationFile = reportInformationFile;

                DisposeReport();
                Report = _reportManipulationService.LoadTemplate(ReportInformationFile, false, false);

                _eventAggregator.GetEvent<MainTitleChange>().Publish(ReportInformationFile.Name);
                // A SaveReportEvent from anywhere in the app saves without asking first; the
                // handler is subscribed once, however many templates are loaded.
                _eventAggregator.GetEvent<SaveReportEvent>().Unsubscribe(OnSaveReportEvent);
                _eventAggregator.GetEvent<SaveReportEvent>().Subscribe(OnSaveReportEvent);

                // Task.FromResult is already complete, so Load runs to the end synchronously on
                // the caller's thread.
                return await Task.FromResult(true);
            }
            catch (Exception ex)
            {
                _dialogService.ShowError(
                    "StimulsoftReportDesignerViewModel_Load_Error_Message_Title".GetLocalizedValue<string>(),
                    "StimulsoftReportDesignerViewModel_Load_Error_Message".GetLocalizedValue<string>());
                _log.Error(ex);

                return false;
            }
        }

        public void Save()
        {
            // Needs a loaded report because Report is dereferenced here; only a Yes answer saves.
            var messageDialogResult = _dialogService.ShowSavePrompt(
                string.Format("StimulsoftReportDesignerViewModel_Save_Question_Message".GetLocalizedValue<string>(), Report.PropName));

            if (messageDialogResult == MessageDialogResult.Yes)
                SaveReport();
        }

        private void SaveReport()
        {
            try
            {
                // Ordinal, case-sensitive comparison: a report renamed in the designer updates the
                // title, but the save still goes to ReportInformationFile.
                if (!string.Equals(Report.ReportName, ReportInformationFile.Name))
                    _eventAggregator.GetEvent<MainTitleChange>().Publish(Report.ReportName);

                _reportManipulationService.SaveTemplateToFile(Report, ReportInformationFile);
                StiSettings.Save();

                _eventAggregator.GetEvent<ToastEvent>().Publish(new ToastInformation
                {
                    Message = string.Format("StimulsoftReportDesignerViewModel_SaveReport_Success_Message".GetLocalizedValue<string>(), ReportInformationFile.Name)
                });
            }
            catch (Exception ex)
            {
                // Errors are logged and shown as a toast, never rethrown, so the event handlers
                // that call this never see an exception.
                _log.Error(ex);

                _eventAggregator.GetEvent<ToastEvent>().Publish(new ToastInformation
                {
                    Message = string.Format("StimulsoftReportDesignerViewModel_SaveReport_Fail_Message".GetLocalizedValue<string>(), ReportInformationFile.Name)
                });
            }
        }

        /// <summary>
        /// The bool payload is ignored; every event saves without a prompt.
        /// </summary>
        private void OnSaveReportEvent(bool save)
        {
            SaveReport();
        }

        private void GlobalEventsOnSavingReportInDesigner(object sender, StiSavingObjectEventArgs stiSavingObjectEventArgs)
        {
            SaveReport();
            // Set after SaveReport, which catches its own errors, so Stimulsoft is told this
            // handler took care of the save even when writing failed.
            stiSavingObjectEventArgs.Processed = true;
        }

        public void Dispose()
        {
            // ReportInformationFile is kept while Report becomes null, so a later Load of the same
            // Id reloads it.
            DisposeReport();
            StiOptions.Engine.GlobalEvents.SavingReportInDesigner -= GlobalEventsOnSavingReportInDesigner;
            _eventAggregator.GetEvent<SaveReportEvent>().Unsubscribe(OnSaveReportEvent);
        }

        private void DisposeReport()
        {
            if (Report != null)
            {
                // Setting Report to null raises PropertyChanged so bindings drop the disposed
                // report; the null check makes a second call do nothing.
                Report.IsStopped = true;
                Report.Dispose();
                Report = null;
            }
        }
    }
}
