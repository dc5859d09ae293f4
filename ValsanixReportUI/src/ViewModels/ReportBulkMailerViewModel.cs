/*
 * Exports a list of reports one after another and emails each result as an attachment, either as a
 * serialized template file or as a rendered Stimulsoft export in the chosen format. Load wraps the
 * supplied report information into ReportExports and validates. The export-type and export-service
 * setters validate again, and the IsValid notification refreshes both commands, so OK is enabled
 * only while the view model is valid and idle. ExportReports resets every row and processes the
 * rows in sequence on background tasks. Each row writes its file into a temp directory, hands it
 * to SendEmail, then empties that directory, and all failures end up in a single error dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.EmailManager;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.Annotations;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;
using Stimulsoft.Base.Services;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Wpf;
using Task = System.Threading.Tasks.Task;

namespace Valsanix.Report.UI.ViewModels
{
    public class ReportBulkMailerViewModel : NotifyDataErrorInfoBase, IReportBulkMailerViewModel, IValidatableObject
    {
        public ReportBulkMailerViewModel(IDialogService dialogService, IReportManipulationService reportManipulationService, IEventAggregator eventAggregator, IDispatchService dispatchService, IOptionsDataService optionsDataService, IEmailSender emailSender, ILogger log)
        {
            _dialogService = dialogService;
            _reportManipulationService = reportManipulationService;
            _dispatchService = dispatchService;
            _optionsDataService = optionsDataService;
            _emailSender = emailSender;
            _log = log;
            EventAggregator = eventAggregator;
            OkCommand = new DelegateCommand(OnOkExecute, OnOkCanExecute);
            CloseCommand = new DelegateCommand(OnCloseExecute);

            // Services whose names are in this list are dropped from the data-export choices. Each
            // remaining registered Stimulsoft export service is paired with its icon.
            var unUsedServices = new List<string> {"StiHtml5ExportService", "StiMhtExportService", "StiExcel2007ExportService", "StiImageExportService" };

            // The two choices are sorted by their localized display name, so their order depends
            // on the current language. That is why the default below is found by ExportType rather
            // than by position.
            ExportTypes = new List<ExportTypeContainer>() { new ExportTypeContainer() { DisplayName = "General_Data".GetLocalizedValue<string>(), ExportType = ExportType.Data },
                                                  new ExportTypeContainer() {DisplayName = "General_Template".GetLocalizedValue<string>(), ExportType = ExportType.Template}}.OrderBy(s => s.DisplayName).ToList();

            // Assigning through the property sets IsDataExport, which runs Validate. With no
            // export service chosen yet, this records the missing-service error from the start.
            SelectedExportType = ExportTypes.FirstOrDefault(t => t.ExportType == ExportType.Data);
            DataExportServices = StiOptions.Services.Exports.Where(s => !unUsedServices.Contains(s.ServiceName)).Select(e => new ExportServiceItem
           {
               Icon = StiImageHelper.GetImageOffice2013FromBitmapService(e),
               Service = e
           }).ToList();

            // Validate raises IsValid on every run, so each validation pass also re-evaluates
            // whether OK can execute.
            PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == "IsValid")
                        InvalidateCommands();
                };
        }

        #region properties
        
        public IEventAggregator EventAggregator { get; }

        public ExportTypeContainer SelectedExportType
        {
            get { return _selectedExportType; }
            set
            {
                _selectedExportType = value;
                // Any ExportType other than Data or Template leaves IsDataExport at its previous
                // value.
                switch (_selectedExportType.ExportType)
                {
                    case ExportType.Data:
                        IsDataExport = true;
                        break;
                    case ExportType.Template:
                        IsDataExport = false;
                        break;
                }
                OnPropertyChanged();
            }
        }

        public bool IsDataExport
        {
            get { return _isDataExport; }
            set
            {
                _isDataExport = value;
                OnPropertyChanged();
                // The export-type setter relies on this call, so switching between Data and
                // Template is re-validated here.
                Validate();
            }
        }

        public List<ExportTypeContainer> ExportTypes { get; set; }
        public List<ExportServiceItem> DataExportServices { get; }


        public ExportServiceItem SelectedDataExportService
        {
            get { return _selectedDataExportService; }
            set
            {
                _selectedDataExportService = value;
                OnPropertyChanged();
                Validate();
            }
        }

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Created only by Load, and ExportReports iterates it, so Load has to run before OK is
        /// executed.
        /// </summary>
        public ChangeTrackingCollection<ReportExportWrapper> ReportExports { get; private set; }

        /// <summary>
        /// HasErrors reflects the errors recorded by Validate, so IsValid changes only when
        /// Validate runs.
        /// </summary>
        public bool IsValid
        {
            get { return !HasErrors; }
        }

        #endregion properties

        #region Commands

        public ICommand OkCommand { get; }
        public ICommand CloseCommand { get; }

        #endregion

        #region methods

        public void Load(IEnumerable<ReportInformationFileWrapper> reportInformations)
        {
            // Creates one row per input, in input order, each wrapping a new ReportExport built
            // from the file wrapper's Model.
            ReportExports = new ChangeTrackingCollection<ReportExportWrapper>(
               reportInformations.Select(r => new ReportExportWrapper(new ReportExport
                                                                                 {
                                                                                     ReportInformation = r.Model
                                                                                 })));
            Validate();
        }

        /// <summary>
        /// When nothing is processing, the window closes without a prompt. During processing,
        /// answering No cancels the close.
        /// </summary>
        public void OnClosing(CancelEventArgs e)
        {
            if (!IsProcessing)
                return;

            var result = _dialogService.ShowYesNoDialog("ReportBulkMailerViewModel_Closing_Message_Title".GetLocalizedValue<string>(),
                                        "ReportBulkMailerViewModel_Closing_Message".GetLocalizedValue<string>(), MessageDialogType.Information);
            e.Cancel = result == MessageDialogResult.No;
        }

        /// <summary>
        /// Called by Validator.TryValidateObject from the private Validate. A missing export type
        /// is always an error. A missing export service counts only for data exports, so switching
        /// to Template removes that error.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (SelectedExportType == null)
                yield return new ValidationResult("ReportBulkMailerViewModel_Validate_NoSelectedExportType".GetLocalizedValue<string>(), new[] { "SelectedExportType" });

            if (IsDataExport)
            {
                if (SelectedDataExportService == null)
                    yield return new ValidationResult("ReportBulkMailerViewModel_Validate_NoSelectedDataExportService".GetLocalizedValue<string>(), new[] { "SelectedDataExportService" });
            }
        }
        private void OnOkExecute(object obj)
        {
            ExportReports();
        }

        private bool OnOkCanExecute(object arg)
        {
            // Changing IsProcessing does not raise CanExecuteChanged itself. ExportReports does
            // that in its finally block once processing has ended.
            return IsValid && !IsProcessing;
        }

        private void OnCloseExecute(object obj)
        {
            EventAggregator.GetEvent<CloseBulkMailerEvent>().Publish(true);
        }

        /// <summary>
        /// Runs as async void from the command, so every exception has to be handled in here. Rows
        /// are awaited one at a time, and each row method catches its own failures, so one failed
        /// report does not stop the rest.
        /// </summary>
        private async void ExportReports()
        {
            IsProcessing = true;
            var errors = new StringBuilder();

            try
            {
                // Every row is reset before any work begins, so a second run starts from a clean
                // status.
                foreach (var reportExport in ReportExports)
                {
                    reportExport.IsProccessed = false;
                    reportExport.IsProccessing = false;
                    reportExport.ExportErrored = false;
                    reportExport.Message = string.Empty;
                }

                foreach (var reportExport in ReportExports)
                {
                    // The body runs on the thread pool while this method resumes after each row,
                    // so rows never overlap.
                    await Task.Run(async () =>
                        {
                            if (!IsDataExport)
                                await ProcessReportExportTemplate(reportExport);
                            else
                                await ProcessReportExportData(reportExport);
                        });
                }
            }

            catch (Exception ex)
            {
                _log.Error("ReportBulkMailerViewModel_ExportReports_Error_Message".GetLocalizedValue<string>(), ex);
                errors.AppendLine(ex.Message);
            }
            finally
            {
                // This runs whether the loop finished or threw, so OK becomes available again in
                // both cases.
                IsProcessing = false;
                InvalidateCommands();
            }

            // Each row whose wrapper reports HasErrors adds one line of name and message. For
            // example, a report named Sales with the message Timeout adds "Sales Timeout".
            foreach (var reportExport in ReportExports.Where(r => r.HasErrors))
                errors.AppendLine(string.Format("{0} {1}", reportExport.ReportInformation.Name, reportExport.Message));


            if (errors.Length > 0)
                _dialogService.ShowError("ReportBulkMailerViewModel_ExportReports_Error_Title".GetLocalizedValue<string>(), errors.ToString());
        }


        /// <summary>
        /// Template export writes Name plus ".arx" into the temp directory. The file holds the XML
        /// of the whole ReportExport model, whose ReportString is first filled with the serialized
        /// template.
        /// </summary>
        private async Task ProcessReportExportTemplate(ReportExportWrapper reportExport)
        {
            try
            {
                reportExport.IsProccessing = true;
                var fileName = string.Format("{0}{1}", reportExport.ReportInformation.Name, ".arx");
                var temp = GetTempPath();
                var savePath = Path.Combine(temp, fileName);

                // An empty or whitespace template string throws here. The catch below turns it
                // into an errored row.
                reportExport.ReportString = GetReportTemplateString(reportExport.ReportInformation.Model);

                if (String.IsNullOrWhiteSpace(reportExport.ReportString))
                    throw new Exception("ReportBulkMailerViewModel_ProcessReportExportTemplate_Error_NoReportString_Message".GetLocalizedValue<string>());

                string xmlReportExport = XmlSerialisation.Serialize(reportExport.Model);

                if (String.IsNullOrWhiteSpace(xmlReportExport))
                    throw new Exception("ReportBulkMailerViewModel_ProcessReportExportTemplate_Error_SerialisingFailed_Message".GetLocalizedValue<string>());

                // The second argument false overwrites any existing file of the same name.
                using (var sw = new StreamWriter(savePath, false))
                {
                    sw.Write(xmlReportExport);
                }

                await SendEmail(savePath, reportExport.ReportInformation.Model);

                // Runs only after SendEmail returns. Any exception before this point goes straight
                // to the catch and skips the deletion.
                DeleteTempPath(temp);
            }

            catch (Exception ex)
            {
                reportExport.Message = ex.Message;
                reportExport.ExportErrored = true;
                _log.Error(string.Format("An error occured exporting report id {0}", reportExport.ReportInformation.Id), ex);
            }
            finally
            {
                // IsProccessed is set even after a failure, so it means the row was attempted.
                // ExportErrored tells the outcome.
                reportExport.IsProccessed = true;
                reportExport.IsProccessing = false;
            }
        }

        /// <summary>
        /// Data export loads the template from the report's SavePath and renders it on the
        /// background thread. It then exports the result through the dispatch service into the temp
        /// directory.
        /// </summary>
        private async Task ProcessReportExportData(ReportExportWrapper reportExport)
        {
            try
            {
                reportExport.IsProccessing = true;
                var fileName = String.Format("{0}", reportExport.ReportInformation.Name);
                var temp = GetTempPath();
                var savePath = Path.Combine(temp, fileName);
                var report = _reportManipulationService.LoadTemplate(reportExport.ReportInformation.SavePath);
                report.Render();

                // The export step reads SelectedDataExportService, which is bound to the UI, and
                // runs through the dispatch service rather than the worker thread.
                await _dispatchService.InvokeAsync(() =>
                {
                    var exportFormat = StiExportFormat.Data;

                    // The generic data export service, matched case-insensitively by type name,
                    // keeps StiExportFormat.Data. Every other service supplies its own
                    // ExportFormat.
                    if (!SelectedDataExportService.Service.ServiceName.Equals(typeof(StiDataExportService).Name, StringComparison.InvariantCultureIgnoreCase))
                        exportFormat = SelectedDataExportService.Service.ExportFormat;

                    // Appends the service's default extension. For example, a report named Sales
                    // with extension pdf becomes "<temp>\Sales.pdf". SendEmail reads this
                    // reassigned path after the await.
                    savePath = string.Format("{0}.{1}", savePath, SelectedDataExportService.Service.DefaultExtension);

                    report.ExportDocument(exportFormat, savePath);
                });

                await SendEmail(savePath, reportExport.ReportInformation.Model);

                DeleteTempPath(temp);
            }

            catch (Exception ex)
            {
                reportExport.Message = ex.Message;
                reportExport.ExportErrored = true;
                _log.Error(string.Format("An error occured exporting report id {0}", reportExport.ReportInformation.Id), ex);
            }
            finally
            {
                reportExport.IsProccessed = true;
                reportExport.IsProccessing = false;
            }
        }

        private string GetReportTemplateString(ReportInformationFile reportInformation)
        {
            return _reportManipulationService.SerializeTemplateToString(reportInformation);
        }

        private void InvalidateCommands()
        {
            ((DelegateCommand)CloseCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)OkCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clears the old errors and runs full object validation. It then stores, per member name,
        /// the distinct messages that name that member. For example, no export type plus a missing
        /// data service gives two keys with one message each. IsValid is raised every time, even
        /// when nothing changed.
        /// </summary>
        private void Validate()
        {
            ClearErrors();
            var results = new List<ValidationResult>();
            var context = new ValidationContext(this);
            Validator.TryValidateObject(this, context, results, true);
            if (results.Any())
            {
                var propertyNames = results.SelectMany(r => r.MemberNames).Distinct().ToList();
                foreach (var propertyName in propertyNames)
                {
                    Errors[propertyName] = results.Where(r => r.MemberNames.Contains(propertyName)).Select(r => r.ErrorMessage).Distinct().ToList();
                    OnErrorsChanged(propertyName);
                }
            }
            OnPropertyChanged("IsValid");
        }


        private string GetTempPath()
        {
            return CommonIoExtensions.GetTempPath().FullName;
        }

        /// <summary>
        /// Empties the directory but keeps the directory itself. A failure is only logged as a
        /// warning and does not mark the row as errored.
        /// </summary>
        private void DeleteTempPath(string path)
        {
            try
            {
                var exportDirectory = new DirectoryInfo(path);

                foreach (var file in exportDirectory.GetFiles())
                    file.Delete();

                foreach (var subDirectory in exportDirectory.GetDirectories())
                    subDirectory.Delete(true);
            }
            catch (Exception ex)
            {
                _log.Warning(string.Format("Failed to delete temp directory {0}", path), ex);
            }


        }

        /// <summary>
        /// Looks up the mail template by the report's MailTemplateId. If one is found, the file is
        /// sent through the host configuration named by that template, and a false result becomes
        /// an exception. If none is found, the user edits the envelope instead, and cancelling
        /// throws. Either exception marks the calling row as errored.
        /// </summary>
        private async Task SendEmail(string filePath, ReportInformationFile reportInformationFile)
        {
            var attachment = new MailAttachment
            {
                Id = Guid.NewGuid(),
                Path = filePath,
                Name = Path.GetFileName(filePath)
            };

            var mailTemplate = _optionsDataService.Options.EmailHostOptions.MailTemplates.FirstOrDefault(t => t.Id == reportInformationFile.MailTemplateId);


            if (mailTemplate != null)
            {

                // The template object held in the options is changed in place. Clearing it first
                // leaves only the current file attached, not the files from earlier rows.
                mailTemplate.MailMessage.Attachments.Clear();
                mailTemplate.MailMessage.Attachments.Add(attachment);


                // FirstOrDefault yields null when no configuration has the template's id, and that
                // value is passed into the Envelop unchanged.
                var hostConfiguration =
                    _optionsDataService.Options.EmailHostOptions.MailHostConfigurations.FirstOrDefault(
                        h => h.Id == mailTemplate.MailHostConfigurationId);



                var success = await _emailSender.SendAsync(new Envelop(hostConfiguration, new MailMesssageConfiguration(), mailTemplate.MailMessage));



                if (!success)
                    throw new Exception(string.Format("{0}", _emailSender.UserState ?? _emailSender.LastException?.Message), _emailSender.LastException);
            }
            else
            {
                // A true return means the user cancelled the editor.
                var cancel = _dialogService.ShowEmailEnvelopEditor(new List<MailAttachment>
            {
                new MailAttachment
                {
                    Id = Guid.NewGuid(),
                    Path = filePath,
                    Name = Path.GetFileName(filePath)
                }

            }, reportInformationFile);

                if (cancel)
                    throw new Exception("ReportBulkMailerViewModel_SendEmail_UserCancelled_Message".GetLocalizedValue<string>());

            }
        }


        #endregion methods

        #region Fields
        private readonly IDialogService _dialogService;
        readonly IReportManipulationService _reportManipulationService;
        readonly IDispatchService _dispatchService;
        readonly IOptionsDataService _optionsDataService;
        private readonly IEmailSender _emailSender;
        private readonly ILogger _log;
        private bool _isProcessing;
        private bool _isDataExport;
        private ExportTypeContainer _selectedExportType;
        private ExportServiceItem _selectedDataExportService;

        #endregion fields

    }


    
}
