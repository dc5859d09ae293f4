using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Common;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;

namespace Valsanix.Report.UI.ViewModels
{
    public class ReportEditorViewModel : Observable, IReportEditorViewModel
    {
        #region Private Fields

        private readonly IDialogService _dialogService;
        private readonly ILibraryFileDataService _libraryDataService;
        private readonly IOptionsDataService _optionsDataService;
        private readonly IReportManipulationService _reportManipulationService;

        #endregion

        #region Public Properties

        public IEventAggregator EventAggregator { get; }

        public ReportEditWrapper EditedReport { get; private set; }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand SwappDataSourceCommand { get; }

        #endregion

        #region Constructors

        public ReportEditorViewModel(IDialogService dialogService, ILibraryFileDataService libraryDataService, IOptionsDataService optionsDataService, IReportManipulationService reportManipulationService, IEventAggregator eventAggregator)
        {
            _dialogService = dialogService;
            _libraryDataService = libraryDataService;
            _optionsDataService = optionsDataService;
            _reportManipulationService = reportManipulationService;
            EventAggregator = eventAggregator;
            OkCommand = new DelegateCommand(OnOkExecute, OnOkCanExecute);
            CancelCommand = new DelegateCommand(OnCancelExecute, null);
            SwappDataSourceCommand = new DelegateCommand(OnSwappExecute, OnSwappCanExecute);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This builds a fresh EditedReport every time. Handlers hooked up here capture
        /// reportInformationFile for the warning check.
        /// </summary>
        public void Load(ReportInformationFileWrapper reportInformationFile)
        {
            // A null argument throws before any state is built, so EditedReport keeps its previous
            // value.
            if (reportInformationFile == null) throw new ArgumentNullException(nameof(reportInformationFile));

            var mailTemplates = _optionsDataService.Options.EmailHostOptions.MailTemplates.Select(t => new MailTemplateWrapper(t)).ToList();
            // The empty-Guid entry is only added when real templates exist. The SelectedMailTemplate
            // lookup below never matches it, so an empty selection stands for "none".
            if (mailTemplates.Any()) mailTemplates.Insert(0, new MailTemplateWrapper(new MailTemplate { Id = Guid.Empty, Name = "General_None".GetLocalizedValue<string>() }));

            EditedReport = new ReportEditWrapper(new ReportEdit())
            {
                ReportInformation = reportInformationFile,
                LibraryGroups = _libraryDataService.GetGroupNameByLibraryId(reportInformationFile.LibraryId),
                MailTemplates = new ChangeTrackingCollection<MailTemplateWrapper>(mailTemplates),
                DataSources = new ChangeTrackingCollection<ValsanixConnectionWrapper>(_optionsDataService.Options.DataSourcesOptions.ValsanixConnections.Select(c => new ValsanixConnectionWrapper(c)))
            };

            // adding missing optional (reports template) data sources
            foreach (var template in EditedReport.ReportInformation.ValsanixConnections)
                if (EditedReport.DataSources.All(d => d.Id != template.Id))
                    EditedReport.DataSources.Add(template);
            // Accepting here makes the template sources added above part of the baseline, so they
            // are not counted as user edits.
            EditedReport.DataSources.AcceptChanges();

            EditedReport.SelectedMailTemplate = EditedReport.MailTemplates.FirstOrDefault(t => t.Id == reportInformationFile.MailTemplateId && reportInformationFile.MailTemplateId != Guid.Empty);

            foreach (var reportDataSource in EditedReport.DataSources)
            {
                // Only saved sources that are also ticked start selected. A saved but unticked one
                // is offered like any other option.
                var isCurrentReportDataSource = reportInformationFile.ValsanixConnections.Any(c => c.Id == reportDataSource.Id && c.IsSelected); // current saved and ticked datasource
                reportDataSource.IsSelected = isCurrentReportDataSource;
                // Ticked report sources are locked and can only be swapped; unticked ones can be
                // ticked freely.
                reportDataSource.CanBeSelected = !reportDataSource.IsSelected;
                reportDataSource.DataSourceSwapCommands = new List<NamedCommandViewModel>();
                if (!reportDataSource.CanBeSelected)
                {
                    // Swap targets are limited to configured connections of the same
                    // ConnectionType. The list includes the source itself when it is configured,
                    // which is what the "reselect the same" entry is.
                    foreach (var dataSource in _optionsDataService.Options.DataSourcesOptions.ValsanixConnections.Where(c => c.ConnectionType == reportDataSource.ConnectionType))
                        reportDataSource.DataSourceSwapCommands.Add(new NamedCommandViewModel { Id = dataSource.Id, Name = dataSource.Name, Command = SwappDataSourceCommand });

                    reportDataSource.CanBeSwapped = reportDataSource.DataSourceSwapCommands.Count >= 1;
                }

                reportDataSource.PropertyChanged += (sender, args) =>
                {
                    // show warning about the fact that if the datasource has been removed - there's a chance the report will stop working
                    if (args.PropertyName == nameof(reportDataSource.IsSelected) && !reportDataSource.IsSelected)
                    {
                        // Unlike the initial selection above, this ignores the saved tick state, so
                        // unticking any source the report lists raises the warning.
                        var isCurrentReportDataSourceLocal = reportInformationFile.ValsanixConnections.Any(c => c.Id == reportDataSource.Id); // current saved datasource - no matter ticked or not

                        if (isCurrentReportDataSourceLocal)
                            _dialogService.ShowWarning("Warning", $"Removing {reportDataSource.Name} datasource may stop the report from working correctly!");
                    }
                };
            }

            // IsValid changes do not re-query commands by themselves, so Ok is refreshed here.
            EditedReport.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(EditedReport.IsValid))
                    InvalidateCommands();
            };
        }

        public void OnClosing(CancelEventArgs e)
        {
            
        }

        #endregion

        #region Private Methods

        private bool OnSwappCanExecute(object args)
        {
            // The view passes a two-element array: the row being swapped first, the candidate
            // second. Anything else disables the command.
            if (!(args is object[] objects)) return false;

            var idToChange = (Guid)objects[0];
            // SwapWith, when set, replaces the row's own id, so picking the entry already chosen
            // as its swap is disabled. First throws if the row id is not in DataSources.
            var swapWithId = EditedReport.DataSources.First(c => c.Id == idToChange).SwapWith?.Id;
            idToChange = swapWithId ?? idToChange;
            var idToCompare = (Guid)objects[1];
            return idToChange != idToCompare;
        }

        private void OnSwappExecute(object args)
        {
            if (!(args is object[] objects)) return;

            var idToChange = (Guid)objects[0];
            var idToChangeWith = (Guid)objects[1];
            var item = EditedReport.DataSources.First(c => c.Id == idToChange);
            var itemToChangeWith = EditedReport.DataSources.First(c => c.Id == idToChangeWith); // a child item that we will swap with
            // Choosing the row's own id from its swap list clears the swap instead of pointing the
            // row at itself.
            var reselectTheSame = itemToChangeWith.Equals(item); // the user wants to reselect the same item from start

            // The previously chosen partner was locked when picked, so it is unlocked before the
            // swap is cleared or moved to another partner.
            if (item.SwapWith != null)
                item.SwapWith.CanBeSelected = true; // the old partner is released to be selectable again

            item.SwapWith = !reselectTheSame ? itemToChangeWith : null;

            // A swap partner is unticked and locked so the same source cannot be both the
            // replacement and a separately added source.
            if (item.SwapWith != null)
            {
                itemToChangeWith.IsSelected = false;
                itemToChangeWith.CanBeSelected = false;
            }

            // SwapWith changed, so Ok and every row's swap entries must re-query CanExecute.
            InvalidateCommands();
        }

        private bool OnOkCanExecute(object arg)
        {
            return EditedReport.IsValid && EditedReport.ReportInformation.IsValid;
        }

        private void OnOkExecute(object obj)
        {
            // Newly ticked sources are added to the report. Existing ones get their pending swap
            // copied over, and a null swap clears an earlier one. Unticked existing sources are
            // not removed here.
            foreach (var reportDataSource in EditedReport.DataSources) // swapping data sources -> copying from temp to actual
            {
                var existingSameDataSource = EditedReport.ReportInformation.ValsanixConnections.FirstOrDefault(c => c.Id == reportDataSource.Id);

                // a ticked connection that the report doesn't have yet is a new data source. We have to add it to the report
                if (reportDataSource.IsSelected && existingSameDataSource == null)
                    EditedReport.ReportInformation.ValsanixConnections.Add(reportDataSource);

                // there is a connection we want to replace - copy child connection if any
                if (existingSameDataSource != null)
                    existingSameDataSource.SwapWith = reportDataSource.SwapWith;
            }

            // The swaps must be copied onto the report's connections first, because this call
            // reads them.
            _reportManipulationService.UpdateTemplateConnections(EditedReport.ReportInformation, false);
            // Changes are accepted only after the connections are updated, so everything done
            // above counts as saved.
            EditedReport.ReportInformation.AcceptChanges(); // process VM ok - report information file (yes)
            EventAggregator.GetEvent<CloseReportEditorEvent>().Publish(true);
        }

        private void OnCancelExecute(object arg)
        {
            // This reverts only the report information; the option-derived wrappers are rebuilt on
            // the next Load.
            EditedReport.ReportInformation.RejectChanges(); // process VM cancel - report information file (no)
            EventAggregator.GetEvent<CloseReportEditorEvent>().Publish(true);
        }

        private void InvalidateCommands()
        {
            ((DelegateCommand)OkCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)SwappDataSourceCommand).RaiseCanExecuteChanged();
        }

        #endregion
    }
}
