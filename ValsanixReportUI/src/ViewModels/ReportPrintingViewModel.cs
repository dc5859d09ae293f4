/*
 * Prints a list of reports to one selected printer and tracks each report's progress. The printer
 * starts as the default name from the options. Choosing a printer builds a new PrinterSettings and
 * refreshes CanPrint and the commands. PrintReportsCommand prints the reports one after another on
 * a background task, updating each row's status, message and error flag. While IsPrinting is true,
 * printing cannot start again and closing asks for confirmation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.Annotations;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Helpers.Printing;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;
using Stimulsoft.Report;
using Stimulsoft.Report.Wpf;

# pragma warning disable 1998

namespace Valsanix.Report.UI.ViewModels
{
    public class ReportPrintingViewModel : Observable, IReportPrintingViewModel
    {
        public ReportPrintingViewModel(IReportManipulationService reportManipulationService, IDialogService dialogService,IOptionsDataService optionsDataService,
            IEventAggregator eventAggregator)
        {
            _reportManipulationService = reportManipulationService;
            _dialogService = dialogService;
            _optionsDataService = optionsDataService;
            EventAggregator = eventAggregator;

            PrintReportsCommand = new DelegateCommand(PrintReportExecute, PrintReportCanExecute);
            CloseCommand = new DelegateCommand(CloseExecute);
            PrintSettingAdvanceCommand = new DelegateCommand(PrintSettingAdvanceExecute, PrintSettingAdvanceCanExecute);
            // Assigned through the property, so PrinterSettings exists from construction. The
            // commands have to be created first, because this setter calls InvalidateCommands.
            SelectedPrinter = _optionsDataService.Options.GeneralOptions.PrinterInformation.DefaultPrinterName;
        }

        private void CloseExecute(object obj)
        {
            EventAggregator.GetEvent<ClosePrinterEvent>().Publish(true);
        }

        #region properties
        public PrinterSettings PrinterSettings { get; set; }
        public IEventAggregator EventAggregator { get; }

        public ChangeTrackingCollection<PrintingReportInformationWrapper> Reports { get; private set; }

        /// <summary>
        /// Reads the installed printer names anew each time the property is read.
        /// </summary>
        public List<string> AvailablePrinters => PrinterSettings.InstalledPrinters.Cast<string>().ToList();

        public string SelectedPrinter
        {
            get { return _selectedPrinter; }
            set
            {
                _selectedPrinter = value;
                // Each change of printer replaces the whole settings object, so anything set
                // through the advanced settings dialog is discarded.
                PrinterSettings = new PrinterSettings { PrinterName = SelectedPrinter };
                OnPropertyChanged();
                OnPropertyChanged("CanPrint");
                InvalidateCommands();
            }
        }

        /// <summary>
        /// Printing is blocked when no printer name is set, for example when the options hold no
        /// default printer, and during a print run.
        /// </summary>
        public bool CanPrint => SelectedPrinter != null && !IsPrinting;

        public bool IsPrinting
        {
            get { return _isPrinting; }
            set
            {
                _isPrinting = value;
                OnPropertyChanged();
                // CanPrint depends on IsPrinting as well.
                OnPropertyChanged("CanPrint");
                InvalidateCommands();
            }
        }

        public bool IsPrinted
        {
            get { return _isPrinted; }
            set
            {
                _isPrinted = value;
                OnPropertyChanged();
            }
        }


        #endregion properties

        #region methods

        public void Load(IEnumerable<PrintingReportInformationWrapper> reports)
        {
            Reports = new ChangeTrackingCollection<PrintingReportInformationWrapper>(reports);
        }

        public void OnClosing(CancelEventArgs e)
        {
            if (!IsPrinting)
                return;

            var result = _dialogService.ShowYesNoDialog("ReportPrintingViewModel_Closing_Message_Title".GetLocalizedValue<string>(),
                                        "ReportPrintingViewModel_Closing_Message".GetLocalizedValue<string>(), MessageDialogType.Information);
            // Answering No keeps the window open while printing continues. When idle, the close
            // always proceeds.
            e.Cancel = result == MessageDialogResult.No;
        }

        private bool PrintReportCanExecute(object arg)
        {
            return CanPrint;
        }



        private void PrintSettingAdvanceExecute(object parameter)
        {
            // Passes the current PrinterSettings object, the same one later handed to PrintReport.
            Helpers.Printing.Printer.EditPrinterSettings(PrinterSettings, null);
        }

        private bool PrintSettingAdvanceCanExecute(object parameter)
        {
            // Enabled only once the settings name a printer.
            return PrinterSettings?.PrinterName != null;
        }

        /// <summary>
        /// Runs as async void from the command. IsPrinting blocks a second run until all reports
        /// have been attempted, and each report's errors are caught inside the loop.
        /// </summary>
        private async void PrintReportExecute(object parameter)
        {
            IsPrinting = true;
            await Task.Run(() =>
                {
                    // Copies the collection first and prints the reports strictly in order on the
                    // background task.
                    Reports.ToList().ForEach(r =>
                        {
                            // IsPrinted becomes true only if the global printed event fires while
                            // this report is printing.
                            EventHandler printed = (sender, args) => r.IsPrinted = true;
                            try
                            {
                                r.IsPrinting = true;
                                r.IsPrinted = false;
                                r.HasErrored = false;
                                r.Message = "General_Printing".GetLocalizedValue<string>();

                                // ReportPrinted is a global Stimulsoft event and is not tied to
                                // this report, so the handler is attached only while it prints.
                                StiOptions.Engine.GlobalEvents.ReportPrinted += printed;

                                _reportManipulationService.PrintReport(r.ReportInformation.Model, PrinterSettings);
                                // The success message depends only on PrintReport returning
                                // without an exception, not on the printed event.
                                r.Message = "ReportPrintingViewModel_PrintReportExecute_Success".GetLocalizedValue<string>();
                            }
                            catch (Exception ex)
                            {
                                r.Message = ex.Message;
                                r.HasErrored = true;
                            }
                            finally
                            {
                                // Detaching in finally, even after a failure, keeps each handler
                                // from firing for later reports.
                                StiOptions.Engine.GlobalEvents.ReportPrinted -= printed;
                                r.IsPrinting = false;
                            }
                        });
                });
            IsPrinting = false;
        }

        #endregion methods   

        #region Fields
    

        private readonly IReportManipulationService _reportManipulationService;
        private readonly IDialogService _dialogService;

        private readonly IOptionsDataService _optionsDataService;
        private string _selectedPrinter;

        private bool _isPrinted;
        private bool _isPrinting;

        #endregion Fields

        #region commands

        public ICommand PrintReportsCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand PrintSettingAdvanceCommand { get; }

        /// <summary>
        /// Only these two commands have CanExecute conditions. CloseCommand is always enabled.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)PrintReportsCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)PrintSettingAdvanceCommand).RaiseCanExecuteChanged();
        }

        #endregion commands
    }
}
