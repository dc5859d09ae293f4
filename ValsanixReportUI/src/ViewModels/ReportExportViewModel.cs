/*
 * Drives a dialog that exports a batch of report information files, either as serialized templates
 * (to a file or to a database) or as rendered data documents through a chosen Stimulsoft export
 * service. Property setters re-run validation, which rebuilds the error dictionary and raises
 * IsValid; a PropertyChanged handler turns that into command re-evaluation and saves the chosen
 * export type to the options file. Load must run before ExportReports, because it creates the
 * ReportExports collection that export iterates. ExportReports handles the reports one at a time
 * on worker threads. It records each failure on that report's wrapper, then shows one summary
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Stimulsoft.Base.Services;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Wpf;
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.ViewModels
{
    /// <summary>
    /// Implementing IValidatableObject lets Validator.TryValidateObject in the private Validate
    /// call the rule method below, and NotifyDataErrorInfoBase publishes the resulting messages per
    /// property.
    /// </summary>
    public class ReportExportViewModel : NotifyDataErrorInfoBase, IReportExportViewModel, IValidatableObject
    {
        private readonly IDialogService _dialogService;
        private readonly IReportManipulationService _reportManipulationService;
        private readonly IDispatchService _dispatchService;
        private readonly ILogger _log;
        private string _destination;
        /// <summary>
        /// Set for the whole of ExportReports; it disables the OK and Browse commands and makes
        /// OnClosing ask before closing.
        /// </summary>
        private bool _isProcessing;
        /// <summary>
        /// Follows SelectedExportType: true for Report (rendered data), false for Template
        /// (serialized template).
        /// </summary>
        private bool _isDataExport;
        private ExportTypeContainer _selectedExportType;
        private ExportServiceItem _selectedDataExportService;
        /// <summary>
        /// Chooses between file and database for template exports, and makes Destination required
        /// in validation.
        /// </summary>
        private bool _isFileExport;

        public IEventAggregator EventAggregator { get; }

        public ReportExportViewModel(IDialogService dialogService,
            IOptionsDataService optionDataService,
            IReportManipulationService reportManipulationService,
            IEventAggregator eventAggregator, IDispatchService dispatchService, ILogger log,
            IOptionsDataService optionsDataService)

        {
            _dialogService = dialogService;
            _reportManipulationService = reportManipulationService;
            _dispatchService = dispatchService;
            _log = log;
            EventAggregator = eventAggregator;

            // The commands are created before any setter below runs, so the casts in
            // InvalidateCommands always find a DelegateCommand.
            ExportBrowseCommand = new DelegateCommand(OnExportBrowseExecute, OnExportBrowseCanExecute);
            ExportOkCommand = new DelegateCommand(OnExportOkExecute, OnExportOkCanExecute);
            ExportCloseCommand = new DelegateCommand(OnExportCloseExecute);

            // Export services whose ServiceName is in this list are left out of
            // DataExportServices.
            List<string> unUsedServices = new List<string>()
            {
                "StiHtml5ExportService",
                "StiMhtExportService",
                "StiExcel2007ExportService",
                "StiImageExportService"
            };

            // Read once from options; the property has no setter, so the value holds for this
            // instance's lifetime.
            CanExportToValsanixRepository = optionDataService.Options.GeneralOptions.SymmertyRepository.IsUsed;
            IsFileExport = true;
            ExportTypes = new List<ExportTypeContainer>()

                {
                    new ExportTypeContainer()
                    {
                        // The list is sorted by the localized display names, so the order of Data
                        // and Template depends on the current language.
                        DisplayName = LocalizationExtentions.GetLocalizedValue<string>("General_Data"),
                        ExportType = ExportType.Report
                    },
                    new ExportTypeContainer()
                    {
                        DisplayName = LocalizationExtentions.GetLocalizedValue<string>("General_Template"),
                        ExportType = ExportType.Template
                    },
                }.OrderBy(s => s.DisplayName).ToList();


            DataExportServices = StiOptions.Services.Exports
                .Where(s => !unUsedServices.Contains(s.ServiceName)).Select(e => new ExportServiceItem()
                {
                    Icon = StiImageHelper.GetImageOffice2013FromBitmapService(e),
                    Service = e
                }).ToList();


            // The handler is attached before Destination and SelectedExportType are assigned
            // below, so the constructor's own assignment of SelectedExportType already saves
            // options and re-evaluates commands.
            PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(IsValid))
                {
                    InvalidateCommands();
                }

                if (args.PropertyName == nameof(SelectedExportType))
                {
                    // A null selection is stored as Report, so the saved option always holds a
                    // defined export type.
                    optionsDataService.Options.GeneralOptions.SelectedExportType = SelectedExportType?.ExportType ?? ExportType.Report;
                    // The options file is written on every change of the selection, including the
                    // initial assignment at the end of the constructor.
                    optionsDataService.SaveToFile(optionsDataService.Options);
                }
            };

            // Starts from the last directory used for opening files; the setter validates it
            // immediately.
            Destination = optionsDataService.Options.GeneralOptions.FileOpenLastDirectory;

            // If no entry matches the saved type, the selection stays null and validation reports
            // ExportTypeRequired.
            SelectedExportType = ExportTypes.FirstOrDefault(t => t.ExportType == optionsDataService.Options.GeneralOptions.SelectedExportType);
        }

        /// <summary>
        /// Replaces ReportExports with a fresh wrapper per input, each around a new ReportExport
        /// holding the input's model; validation then runs again for the new batch.
        /// </summary>
        public void Load(IEnumerable<ReportInformationFileWrapper> reportInformations)
        {
            ReportExports = new ChangeTrackingCollection<ReportExportWrapper>(
                reportInformations.Select(r => new ReportExportWrapper(new ReportExport() { ReportInformation = r.Model })));


            Validate();
        }

        /// <summary>
        /// Asks only while an export runs; answering No cancels the close, while Yes lets the
        /// window close with the export still running.
        /// </summary>
        public void OnClosing(CancelEventArgs e)
        {

            if (!IsProcessing)
                return;

            MessageDialogResult result = _dialogService.ShowYesNoDialog(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_Closing_Message_Title"), LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_Closing_Message"), MessageDialogType.Information);

            e.Cancel = result == MessageDialogResult.No;


        }

        public bool IsFileExport
        {
            get { return _isFileExport; }
            set
            {
                _isFileExport = value;
                OnPropertyChanged();
                Validate();
            }
        }

        public ExportTypeContainer SelectedExportType
        {
            get { return _selectedExportType; }
            set
            {
                _selectedExportType = value;
                // A null or unrecognized export type leaves IsDataExport as it was; choosing
                // Template turns it off, so validation stops requiring a data export service.
                switch (_selectedExportType?.ExportType)
                {
                    case ExportType.Report:
                        IsDataExport = true;
                        break;
                    case ExportType.Template:
                        IsDataExport = false;
                        break;
                    default:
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
                Validate();
            }
        }

        public bool CanExportToValsanixRepository { get; }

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

        public ChangeTrackingCollection<ReportExportWrapper> ReportExports { get; private set; }

        public bool IsValid => !HasErrors;

        public string Destination
        {
            get { return _destination; }
            set
            {
                _destination = value;
                OnPropertyChanged();
                Validate();
            }
        }

        public ICommand ExportBrowseCommand { get; }
        public ICommand ExportOkCommand { get; }
        public ICommand ExportCloseCommand { get; }

        /// <summary>
        /// Builds the rules that the private Validate collects. Example: with IsDataExport true, an
        /// empty Destination and no selected service, two results come back, one for Destination
        /// and one for SelectedDataExportService.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (IsDataExport || IsFileExport)
            {
                if (string.IsNullOrWhiteSpace(Destination))
                    yield return
                    new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_Validate_DestinationRequired"), new[] { nameof(Destination) });

                // This check and the one above exclude each other, so Destination never gets both
                // messages at once.
                if (!string.IsNullOrWhiteSpace(Destination) && !Destination.IsDirectoryWritable())
                    yield return
                      new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_Validate_NoAccessRight"), new[] { nameof(Destination) });
            }


            if (SelectedExportType == null)
                yield return
                    new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_Validate_ExportTypeRequired"), new[] { nameof(SelectedExportType) });

            // A service is only needed for data export; template export does not use
            // SelectedDataExportService.
            if (IsDataExport)
            {
                if (SelectedDataExportService == null)
                    yield return
                        new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_Validate_ExportServiceRequired"), new[] { nameof(SelectedDataExportService) });
            }
        }

        private bool OnExportBrowseCanExecute(object obj)
        {
            return !IsProcessing;
        }

        private void OnExportBrowseExecute(object obj)
        {
            // Whatever the folder dialog returns goes through the Destination setter and is
            // validated like a typed value.
            Destination = _dialogService.ShowFolderBrowse("Export");
            InvalidateCommands();
        }

        private void OnExportOkExecute(object obj)
        {
            ExportReports();
        }

        private bool OnExportOkCanExecute(object arg)
        {
            // OK needs a fully valid state and no export already running.
            return IsValid && !IsProcessing;
        }

        private void OnExportCloseExecute(object obj)
        {
            // Closing is left to whoever subscribes to CloseExporterEvent; this view model only
            // publishes it.
            EventAggregator.GetEvent<CloseExporterEvent>().Publish(true);
        }

        /// <summary>
        /// Runs the export for every wrapper in ReportExports and reports the outcome in a single
        /// dialog. On success it also publishes the close event, while on any error the dialog
        /// stays open.
        /// </summary>
        private async void ExportReports()
        {

            IsProcessing = true;

            StringBuilder errors = new StringBuilder();

            try
            {
                // Creates the destination on demand; a failure here lands in the catch below and
                // stops the whole batch before any report is processed.
                if (!string.IsNullOrWhiteSpace(Destination) && !Directory.Exists(Destination))
                    Directory.CreateDirectory(Destination);

                // Clears state from any earlier run, so the summary after this run lists only
                // failures from this run.
                foreach (ReportExportWrapper reportExport in ReportExports)
                {
                    reportExport.IsProccessed = false;
                    reportExport.IsProccessing = false;
                    reportExport.ExportErrored = false;
                    reportExport.Message = string.Empty;
                }

                foreach (ReportExportWrapper reportExport in ReportExports)
                {

                    // Each report is awaited before the next one starts, so the reports are
                    // exported one after another and the UI thread stays free. IsDataExport is
                    // read for every report.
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
                _log.Error($"An error occured creating destination directory '{Destination}'", ex);
                errors.AppendLine(ex.Message);
            }
            finally
            {
                // Runs even when directory creation failed, so the commands are re-enabled in
                // every case.
                IsProcessing = false;
                InvalidateCommands();
            }

            // Failures inside the per-report methods are caught there and stored on the wrapper;
            // they are gathered here as "Name Message" lines.
            foreach (ReportExportWrapper reportExport in ReportExports.Where(r => r.ExportErrored))
            {
                errors.AppendLine($"{reportExport.ReportInformation.Name} {reportExport.Message}");
            }

            if (errors.Length > 0)
            {
                _dialogService.ShowError(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ExportReports_Error_Message_Title"), errors.ToString());
            }
            else
            {
                _dialogService.ShowInfo(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ExportReports_Success_Message_Title"), LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ExportReports_Success_Message"));
                // Only a run with no errors at all closes the exporter.
                EventAggregator.GetEvent<CloseExporterEvent>().Publish(true);
            }
        }

        /// <summary>
        /// Serializes the template without its mail template id and stores the string on the
        /// wrapper. It then writes it to the database when IsFileExport is false, or to a file in
        /// Destination otherwise. Any exception marks only this wrapper as errored.
        /// </summary>
        private async Task ProcessReportExportTemplate(ReportExportWrapper reportExport)
        {
            try
            {
                reportExport.IsProccessing = true;

                // The mail template id is cleared only for serialization, so the exported template
                // does not carry it. AcceptChanges after both the change and the restore keeps the
                // wrapper from reporting the temporary change as an edit; the restore runs even
                // when serialization fails.
                Guid tempMailId = reportExport.ReportInformation.MailTemplateId;
                reportExport.ReportInformation.MailTemplateId = Guid.Empty;


                //AcceptChanges but with proper model only
                reportExport.ReportInformation.AcceptChanges();

                try
                {
                    reportExport.ReportString = GetReportTemplateString(reportExport.ReportInformation.Model);
                }
                finally
                {
                    //revert back
                    reportExport.ReportInformation.MailTemplateId = tempMailId;

                    //AcceptChanges but with proper model only
                    reportExport.ReportInformation.AcceptChanges();
                }

                // An empty serialization result is treated as a failure and goes through the same
                // catch as other errors.
                if (string.IsNullOrWhiteSpace(reportExport.ReportString))
                    throw new Exception(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ProcessReportExportTemplate_Error_NoReportString_Message"));

                if (!IsFileExport)
                    await _reportManipulationService.ExportReportToDatabase(reportExport, reportExport.ReportString);
                else
                    _reportManipulationService.ExportReportToFile(reportExport, Destination);
            }
            catch (Exception ex)
            {
                reportExport.Message = ex.Message;
                reportExport.ExportErrored = true;
                _log.Error($"An error occured exporting report id {reportExport.ReportInformation.Id}", ex);
            }
            finally
            {
                // Every wrapper ends as processed, whether it succeeded or not.
                reportExport.IsProccessed = true;
                reportExport.IsProccessing = false;
            }
        }

        /// <summary>
        /// Loads the template from the report's SavePath, renders it, and writes the document
        /// through the selected export service. The render runs on the calling worker thread, and
        /// the export runs through the dispatch service.
        /// </summary>
        private async Task ProcessReportExportData(ReportExportWrapper reportExport)
        {
            try
            {
                reportExport.IsProccessing = true;

                // The report name is the file name; the extension is appended only at export time.
                string fileName = $@"{reportExport.ReportInformation.Name}";

                // Example: Destination "Out", name "Sales" and extension "pdf" give "Out\Sales",
                // then "Out\Sales.pdf" when the document is exported.
                string savePath = Path.Combine(Destination, fileName);

                // Write access is checked again per report, because it may have changed since
                // validation.
                if (!Destination.IsDirectoryWritable()) throw new Exception(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ProcessReportExportData_Error_AccessRight_Message"));

                StiReport report = _reportManipulationService.LoadTemplate(reportExport.ReportInformation.SavePath);
                report.Render();
                await _dispatchService.InvokeAsync(() =>
                {
                    StiExportFormat format = StiExportFormat.Csv;

                    // The generic data export service always writes CSV; any other service uses
                    // its own ExportFormat. The name comparison ignores case.
                    if (!SelectedDataExportService.Service.ServiceName.Equals(nameof(StiDataExportService), StringComparison.InvariantCultureIgnoreCase))
                        format = SelectedDataExportService.Service.ExportFormat;

                    report.ExportDocument(format, $"{savePath}.{SelectedDataExportService.Service.DefaultExtension}");
                });
            }
            catch (Exception ex)
            {
                reportExport.Message = ex.Message;
                reportExport.ExportErrored = true;
                _log.Error(LocalizationExtentions.GetLocalizedValue<string>($"An error occured exporting report id {reportExport.ReportInformation.Id}"), ex);
            }
            finally
            {
                reportExport.IsProccessed = true;
                reportExport.IsProccessing = false;
            }
        }

        /// <summary>
        /// Serialization is delegated to the report manipulation service.
        /// </summary>
        private string GetReportTemplateString(ReportInformationFile reportInformation)
        {
            return _reportManipulationService.SerializeTemplateToString(reportInformation);

        }

        /// <summary>
        /// Makes bound controls query CanExecute again; it is called whenever validity changes and
        /// after browsing and exporting.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)ExportBrowseCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ExportCloseCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ExportOkCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Rebuilds all errors from scratch, so errors that no longer apply disappear after any
        /// property change.
        /// </summary>
        private void Validate()
        {

            ClearErrors();

            var results = new List<ValidationResult>();
            var ctx = new ValidationContext(this);
            // The last argument requests validation of all properties.
            Validator.TryValidateObject(this, ctx, results, true);

            if (results.Any())
            {
                // A result can name several members, so the names are flattened and de-duplicated
                // before grouping.
                List<string> propertyNames = results.SelectMany(r => r.MemberNames).Distinct().ToList();
                foreach (string propertyName in propertyNames)
                {
                    // Each property gets its distinct messages, and ErrorsChanged is raised for it
                    // so bound fields update.
                    Errors[propertyName] = results
                        .Where(r => r.MemberNames.Contains(propertyName))
                            .Select(r => r.ErrorMessage)
                            .Distinct().ToList();
                    OnErrorsChanged(propertyName);
                }
            }
            // IsValid is raised on every run, even with no errors, so the handler in the
            // constructor always re-evaluates the commands.
            OnPropertyChanged(nameof(IsValid));
        }
    }
}
