/*
 * Drives the dialog that creates a new report inside a chosen library. The constructor builds a
 * ReportCreateNewWrapper from the stored libraries, data source connections and mail templates. It
 * watches that wrapper so validity changes re-query the create command and choosing a library
 * loads its groups. Running the create command fills in id, library and creation time, copies the
 * chosen data sources into the report, and writes those choices back to the options file. It then
 * saves the template and publishes create and edit events. A library made through the creator
 * dialog comes back through an aggregated event and becomes the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Exceptions;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.UI.Commands;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;

namespace Valsanix.Report.UI.ViewModels
{
    public class ReportCreateViewModel : Observable, IReportCreateViewModel
    {
        #region Fields

        private readonly IDialogService _dialogService;
        private readonly ILibraryFileDataService _libraryDataService;
        private readonly IOptionsDataService _optionsDataService;
        private readonly IReportManipulationService _reportManipulationService;
        private readonly ILogger _log;

        #endregion

        #region Constructors

        public ReportCreateViewModel(IDialogService dialogService, ILibraryFileDataService libraryDataService, 
            IOptionsDataService optionsDataService, IReportManipulationService reportManipulationService, 
            IEventAggregator eventAggregator, ILogger log)
        {
            _dialogService = dialogService;
            _libraryDataService = libraryDataService;
            _optionsDataService = optionsDataService;
            _reportManipulationService = reportManipulationService;
            _log = log;
            
            EventAggregator = eventAggregator;
            // Libraries created from CreateNewLibraryCommand's dialog return through this event
            // and are added to the list here.
            EventAggregator.GetEvent<LibraryCreatorCreateEvent>().Subscribe(OnLibraryCreated);
            
            CreateCommand = new DelegateCommand(OnCreateExecute, OnCreateCanExecute);
            // No can-execute predicate is given, unlike CreateCommand, which is gated on validity.
            CreateNewLibraryCommand = new DelegateCommand(OnCreateNewLibraryExecute, null);

            NewReportCreate = new ReportCreateNewWrapper(new ReportCreateNew
            {
                LibraryList = _libraryDataService.GetLibraryNames(),
                ReportInformation = new ReportInformationFile()
            });
            // Property names are matched as strings. A change to IsValid re-queries CreateCommand,
            // and a non-null SelectedLibrary reloads LibraryGroups for that library id. Clearing
            // the selection leaves the previous groups in place.
            NewReportCreate.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "IsValid") InvalidateCommands();
                if(args.PropertyName == "SelectedLibrary" && NewReportCreate.SelectedLibrary!=null)NewReportCreate.LibraryGroups =
                    _libraryDataService.GetGroupNameByLibraryId(NewReportCreate.SelectedLibrary.Id);
            };

            // Each stored connection is wrapped, so the IsSelected flags kept in the options
            // become the dialog's starting selection.
            NewReportCreate.DataSources =
                new ChangeTrackingCollection<ValsanixConnectionWrapper>(
                    _optionsDataService.Options.DataSourcesOptions.ValsanixConnections.Select(
                        c => new ValsanixConnectionWrapper(c)));
            // A library is preselected only when exactly one exists; with zero or several the user
            // must choose.
            NewReportCreate.SelectedLibrary = NewReportCreate.LibraryList.Count == 1
                ? NewReportCreate.LibraryList.First()
                : null;

            //Add None MailTemplate
            List<MailTemplateWrapper> mailTemplates = optionsDataService.Options.EmailHostOptions.MailTemplates
                .Select(t => new MailTemplateWrapper(t)).ToList();
            // The None entry, with Guid.Empty as its id, is put first only when at least one real
            // template exists; otherwise the list stays empty.
            if(mailTemplates.Any())
                mailTemplates.Insert(0, new MailTemplateWrapper(new MailTemplate
                {
                    Id = Guid.Empty,
                    Name = "General_None".GetLocalizedValue<string>()
                }));
            NewReportCreate.MailTemplates = new ChangeTrackingCollection<MailTemplateWrapper>(mailTemplates);

            // Defaults to true and is handed to SaveTemplateToFile when the report is created.
            GenerateTree = true;
        }

        #endregion

        #region OnCloseActions

        public void OnClosing(CancelEventArgs e)
        {
        }

        #endregion

        #region Events Actions
        
        /// <summary>
        /// A null item is ignored. Otherwise the new library is appended and selected, which
        /// through the PropertyChanged handler also loads its groups, and a toast shows its name.
        /// </summary>
        private void OnLibraryCreated(LibraryListItem libraryListItem)
        {
            if (libraryListItem == null) return;

            LibraryListItemWrapper libraryItemWrapper = new LibraryListItemWrapper(libraryListItem);
            NewReportCreate.LibraryList.Add(libraryItemWrapper);
            NewReportCreate.SelectedLibrary = libraryItemWrapper;
            EventAggregator.GetEvent<ToastEvent>().Publish(new ToastInformation
            {
                Message = string.Format("ReportCreateViewModel_OnLibraryCreated_Message".GetLocalizedValue<string>(),
                    libraryListItem.Name)
            });
        }

        #endregion

        #region Command Actions

        private void OnCreateNewLibraryExecute(object obj)
        {
            _dialogService.ShowLibraryCreator(null);
        }

        private bool OnCreateCanExecute(object arg)
        {
            return NewReportCreate.IsValid;
        }

        private void OnCreateExecute(object obj)
        {
            // Reads SelectedLibrary.Id, so this relies on a library being selected whenever the
            // command can run.
            LibraryFile library = _libraryDataService.GetById(NewReportCreate.SelectedLibrary.Id);
            NewReportCreate.ReportInformation.Id = library.CreateNewReportId();
            NewReportCreate.ReportInformation.LibraryId = library.Id;
            NewReportCreate.ReportInformation.CreatedDate = DateTime.Now;
            // Confirms the user's check state before the selected connections are copied and
            // persisted.
            NewReportCreate.DataSources.AcceptChanges();
            GetSelectedDatasources();
            // Runs before the try block, so the new default selections are saved to the options
            // file even if the template save below fails.
            ResetDefaultDatasources();

            // The file is named after the new report id with an .mrt extension inside the
            // library's ReportSavePath, e.g. folder Reports and id X give Reports\X.mrt.
            NewReportCreate.ReportInformation.SavePath =
                Path.Combine(library.ReportSavePath,
                    $"{NewReportCreate.ReportInformation.Id}.mrt");
            NewReportCreate.ReportInformation.AcceptChanges();

            try
            {
                // The create and edit events are published only after the save succeeds, and
                // always in that order.
                _reportManipulationService.SaveTemplateToFile(NewReportCreate.ReportInformation.Model, GenerateTree);
                EventAggregator.GetEvent<CreateReportEvent>()
                    .Publish(NewReportCreate.ReportInformation.Model);
                EventAggregator.GetEvent<EditReportEvent>()
                    .Publish(NewReportCreate.ReportInformation.Model);
            }
            catch (ReportSqlConnectionException ex)
            {
                _log.Error(ex);
                _dialogService.ShowError("ReportCreateViewModel_OnCreateExecute_Error_Title".GetLocalizedValue<string>(), 
                    string.Format("ReportCreateViewModel_OnCreateExecute_SqlError_Message".GetLocalizedValue<string>(), ex.ReportSqlConnection.Name));
                // Resetting Id to Guid.Empty marks the report as not created after a failed save.
                NewReportCreate.ReportInformation.Id = Guid.Empty;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                _dialogService.ShowError("ReportCreateViewModel_OnCreateExecute_Error_Title".GetLocalizedValue<string>(), ex.Message);
                NewReportCreate.ReportInformation.Id = Guid.Empty;
            }
            finally
            {
                // Runs on success and failure, so an Id reset in a catch block is accepted rather
                // than left as a pending change.
                NewReportCreate.ReportInformation.AcceptChanges();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies each wrapper's IsSelected back to the matching stored connection by Id and saves
        /// the options. First throws if a wrapper's Id has no stored match.
        /// </summary>
        private void ResetDefaultDatasources()
        {
            if (NewReportCreate.DataSources == null) return;
            foreach (ValsanixConnectionWrapper source in NewReportCreate.DataSources)
            {
                _optionsDataService.Options.DataSourcesOptions.ValsanixConnections
                    .First(c => c.Id == source.Id).IsSelected = source.IsSelected;
            }
            _optionsDataService.SaveToFile(_optionsDataService.Options);
            NewReportCreate.AcceptChanges();
        }
        
        /// <summary>
        /// Rebuilds the report's connection list from the selected wrappers only.
        /// </summary>
        private void GetSelectedDatasources()
        {
            if (NewReportCreate.DataSources == null) return;
            // Clearing first keeps repeated executions from adding duplicates.
            NewReportCreate.ReportInformation.ValsanixConnections.Clear();
            foreach (ValsanixConnectionWrapper item in
                NewReportCreate.DataSources.Where(c => c.IsSelected))
            {
                NewReportCreate.ReportInformation.ValsanixConnections.Add(item);
            }
            NewReportCreate.ReportInformation.ValsanixConnections.AcceptChanges();
        }
        
        /// <summary>
        /// Makes bound controls re-read OnCreateCanExecute, and so NewReportCreate.IsValid.
        /// </summary>
        private void InvalidateCommands()
        {
            ((DelegateCommand)CreateCommand).RaiseCanExecuteChanged();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Settable from the view to choose whether SaveTemplateToFile generates the tree.
        /// </summary>
        public bool GenerateTree { get; set; }

        public IEventAggregator EventAggregator { get; }
        public ReportCreateNewWrapper NewReportCreate { get; }
        public ICommand CreateCommand { get; }

        public ICommand CreateNewLibraryCommand { get; }

        #endregion
    }
}
