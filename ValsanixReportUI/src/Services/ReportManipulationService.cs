using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Print;
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.DataAccess.Models.DatabaseViews;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Exceptions;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.Models;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// Interactions with the reporting library.
    /// </summary>
    internal class ReportManipulationService : IReportManipulationService
    {
        private readonly IConfigurationDataFileService _configurationDataFileService;
        private readonly IOptionsDataService _optionsDataService;
        private readonly ILibraryFileDataService _libraryFileDataService;
        private readonly IDatabaseReportService _databaseReportService;
        private readonly ISqlViewService _sqlViewService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogService _dialogService;
        private readonly ILogger _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportManipulationService" /> class.
        /// </summary>
        /// <param name="configurationDataFileService">The configuration data file service.</param>
        /// <param name="optionsDataService">The options data service.</param>
        /// <param name="log">The log.</param>
        public ReportManipulationService(IConfigurationDataFileService configurationDataFileService, IOptionsDataService optionsDataService, 
            ILibraryFileDataService libraryFileDataService, IDatabaseReportService databaseReportService, ISqlViewService sqlViewService, IEventAggregator eventAggregator,
            IDialogService dialogService, ILogger log)
        {
            _configurationDataFileService = configurationDataFileService;
            _optionsDataService = optionsDataService;
            _libraryFileDataService = libraryFileDataService;
            _databaseReportService = databaseReportService;
            _sqlViewService = sqlViewService;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;
            _log = log;
        }

        /// <summary>
        /// Serializes the report file to string.
        /// </summary>
        /// <param name="reportInformation">The report information.</param>
        public string SerializeTemplateToString(ReportInformationFile reportInformation)
        {
            var report = new StiReport { CacheAllData = true };
            report.Load(reportInformation.SavePath);
            // The report Guid is taken from the report information Id rather than the file, so the
            // serialized template always carries the Id it is stored under.
            report.ReportGuid = reportInformation.Id.ToString();

            return report.SaveToString();
        }

        /// <summary>
        /// Deserialize the report from string.
        /// </summary>
        /// <param name="reportString">The report string.</param>
        public StiReport LoadTemplateFromString(string reportString)
        {
            var report = new StiReport {CacheAllData = true};
            report.LoadFromString(reportString);
            ApplyDefaultTemplate(report);
            return report;
        }

        /// <summary>
        /// Loads the report file and modifies it with any custom settings.
        /// </summary>
        /// <param name="reportInformation">The report information.</param>
        /// <param name="reloadDataSources">Should the data sources also be loaded.</param>
        public StiReport LoadTemplate(ReportInformationFile reportInformation, bool reloadDataSources,
            bool generateDictionary)
        {
            // Load template
            var report = LoadTemplate(reportInformation.SavePath);
            // Overrides whatever Guid the loaded file contains, keeping the template and its
            // report information in step.
            report.ReportGuid = reportInformation.Id.ToString();

            // Add default datasources
            if (reloadDataSources)
                AddStiDatabaseCollection(report, reportInformation, generateDictionary);

            return report;
        }

        /// <summary>
        /// Loads the report file and modifies it with any custom settings.
        /// </summary>
        /// <param name="path">The path to the report.</param>
        public StiReport LoadTemplate(string path)
        {
            // deserialize template
            var report = new StiReport { CacheAllData = true };
            report.Load(path);

            ApplyDefaultTemplate(report);
            return report;
        }

        /// <summary>
        /// Saves the report file.
        /// </summary>
        /// <param name="reportInformation">The report information.</param>
        /// <param name="generateDictionary">Should the dictionary be generated do reload the data sources, use false for
        /// generating templates or when view definitions have not been changed.</param>
        /// <returns></returns>
        public void SaveTemplateToFile(ReportInformationFile reportInformation, bool generateDictionary)
        {
            var report = new StiReport
            {
                ReportGuid = reportInformation.Id.ToString(),
                ReportAlias = reportInformation.Name,
                ReportName = reportInformation.Name,
                ReportDescription = reportInformation.Description,
                RetrieveOnlyUsedData = true
            };

            // The report starts empty, so with generateDictionary false only the database
            // connections are written and no data sources or relations.
            AddStiDatabaseCollection(report, reportInformation, generateDictionary);
            SaveTemplateToFile(report, reportInformation);
        }

        /// <summary>
        /// Prints out the report file.
        /// </summary>
        /// <param name="reportInformation">The report information.</param>
        public void PrintReport(ReportInformationFile reportInformation, PrinterSettings settings)
        {
            var report = LoadTemplate(reportInformation.SavePath);
            report.Print(false, settings);
        }

        /// <summary>
        /// Imports the report export file.
        /// </summary>
        /// <param name="library">The library of which to import the report.</param>
        /// <param name="reportExportPath">The report export path to export the report from.</param>
        /// <param name="forceBypassExistingReport"></param>
        /// <returns></returns>
        public ReportInformationFile ImportReport(LibraryFile library, string reportExportPath, bool forceBypassExistingReport = false)
        {
            var reportString = File.ReadAllText(reportExportPath);
            var reportExport = XmlSerialisation.Deserialize<ReportExport>(reportString);
            var report = LoadTemplateFromString(reportExport.ReportString);

            var importedReport = ImportReport(library, reportExport.ReportInformation, report, forceBypassExistingReport);
            // Must run after the import has saved the report, because it looks the report up in
            // the library by Id; a skipped or refused import (null) leaves the existing report as is.
            if (importedReport != null)
                SetConnectionToFirstMatchingConnection(library, reportExport);
            return importedReport;
        }

        /// <summary>
        /// Imports the report export file.
        /// </summary>
        /// <param name="library">The library of which to import the report.</param>
        /// <param name="reportInformationFile">The report information to be imported.</param>
        /// <param name="stiReport">The report to be imported.</param>
        /// <param name="forceBypassExistingReport"></param>
        /// <returns></returns>
        public ReportInformationFile ImportReport(LibraryFile library, ReportInformationFile reportInformationFile,
            StiReport stiReport, bool forceBypassExistingReport = false)
        {
            // A report counts as already present only by Id, not by name.
            if (library.ReportInformations.Any(r => r.Id == reportInformationFile.Id))
            {
                // When bypassing is forced, an existing report with the same Id is skipped without
                // a prompt and null is returned; the standard-library import relies on this so
                // re-runs never overwrite user changes.
                if (forceBypassExistingReport) return null;

                var result = _dialogService.ShowYesNoDialog(
                    LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_ImportReport_OverwriteQuestion_Title"),
                    LocalizationExtentions.GetLocalizedValue<string>("ImportViewModel_ImportReport_OverwriteQuestion_Message"),
                    MessageDialogType.Warning);

                if (result == MessageDialogResult.No) return null;
            }

            // Open report controls for this Id are unloaded before the template file is
            // overwritten.
            _eventAggregator.GetEvent<UnloadReportControls>().Publish(new List<Guid> { reportInformationFile.Id });

            reportInformationFile.LibraryId = library.Id;
            // An imported report never keeps the mail template link from its source.
            reportInformationFile.MailTemplateId = Guid.Empty;
            // The save path is rebuilt from the target library and the report Id, so the file name
            // is "<Id>.mrt" whatever path the export carried.
            reportInformationFile.SavePath = Path.Combine(library.ReportSavePath, $"{reportInformationFile.Id}.mrt");
            SaveTemplateToFile(stiReport, reportInformationFile);

            return reportInformationFile;
        }

        /// <summary>
        /// Exports the report to file.
        /// </summary>
        /// <param name="reportExport">The report export.</param>
        /// <param name="destination">The destination.</param>
        public void ExportReportToFile(ReportExportWrapper reportExport, string destination)
        {
            // Combine path
            var filename = $"{reportExport.ReportInformation.Name}.arx";
            var path = Path.Combine(destination, filename);

            // File already exists
            if (File.Exists(path))
            {
                var result = _dialogService.ShowYesNoDialog(
                    LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ProcessReportExportTemplate_Error_FileAlreadyExists_Message_Title"),
                    string.Format(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ProcessReportExportTemplate_Error_FileAlreadyExists_Message"), filename),
                    MessageDialogType.Warning);

                // Declining to overwrite is reported by throwing, so callers must treat this
                // exception as a user abort rather than a failure.
                if (result == MessageDialogResult.No)
                    throw new Exception(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ProcessReportExportTemplate_Error_AbortedByUser_Message"));
            }

            // Serialise report export
            var serialised = XmlSerialisation.Serialize(reportExport.Model);

            // Check if the report has been serialised
            if (string.IsNullOrWhiteSpace(serialised))
                throw new Exception(LocalizationExtentions.GetLocalizedValue<string>("ReportExportViewModel_ProcessReportExportTemplate_Error_SerialisingFailed_Message"));

            // Write to file
            using (var sw = new StreamWriter(path, false))
                sw.Write(serialised);
        }

        /// <summary>
        /// Exports the report to the database.
        /// </summary>
        /// <param name="reportExport">The report export.</param>
        /// <param name="destination">The destination.</param>
        /// <returns></returns>
        public async Task ExportReportToDatabase(ReportExportWrapper reportExport, string destination)
        {
            await _databaseReportService.AddUpdateTemplateAsync(reportExport.ReportInformation.Model, reportExport.ReportString);
        }

        /// <summary>
        /// Saves the report file.
        /// </summary>
        /// <param name="reportInformation">The report information.</param>
        /// <returns></returns>
        public void UpdateTemplateInformation(ReportInformationFileWrapper reportInformation)
        {
            var report = UpdateTemplateProperties(reportInformation);
            // Save to file
            SaveTemplateToFile(report, reportInformation.Model);
        }

        /// <summary>
        /// Saves the report file.
        /// </summary>
        /// <param name="reportInformation">The report information.</param>
        /// <returns></returns>
        public void UpdateTemplateConnections(ReportInformationFileWrapper reportInformation, bool generateDictionary)
        {
            var report = UpdateTemplateProperties(reportInformation);

            // Update connections in dictionary
            foreach (var source in reportInformation.ValsanixConnections.Where(r => r.SwapWith != null).ToList())
            {
                // Get database connection
                var database =
                   report.Dictionary.Databases.Items.FirstOrDefault(d => d.Alias == source.Name) as
                    StiSqlDatabase;

                // Existing database
                if (database != null)
                {
                    // Update database
                    database.Alias = source.SwapWith.Name;
                    database.ConnectionString = source.SwapWith.Model.GetConnectionString();
                }
                else
                {
                    // Failed to location existing connection
                    _log.Error(new Exception($"Could not found database connection with alias '{source.Name}'"));
                }

                // Set Valsanix connection
                source.SwapWith.IsSelected = true;
                // Swapped-in connections are added before the originals are removed, so they
                // appear in AddedItems and are re-added to the dictionary by the loop below.
                reportInformation.ValsanixConnections.Add(source.SwapWith);
                reportInformation.ValsanixConnections.Remove(source);
            }

            // Find and (re-)add added connections to the report
            foreach (var connection in reportInformation.ValsanixConnections.AddedItems)
            {
                AddStiDatabase(report, connection.Model, generateDictionary);
            }
            // Accepting changes clears AddedItems, so it has to come after the add loop or the new
            // connections would never reach the report.
            reportInformation.ValsanixConnections.AcceptChanges();

            // Save to file
            SaveTemplateToFile(report, reportInformation.Model);
        }

        /// <summary>
        /// Saves the report template to file.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="reportInformation">The report information.</param>
        /// <exception cref="System.ArgumentNullException">SavePath</exception>
        public void SaveTemplateToFile(StiReport report, ReportInformationFile reportInformation)
        {
            // Binding report path
            if (string.IsNullOrWhiteSpace(reportInformation.SavePath))
                throw new ArgumentNullException(nameof(reportInformation.SavePath));

            var folder = Path.GetDirectoryName(reportInformation.SavePath);
            // GetDirectoryName returns null for a root path, in which case no folder is created.
            if (folder != null && !Directory.Exists(folder)) Directory.CreateDirectory(folder);

            // Save report
            report.Save(reportInformation.SavePath);

            // Update information
            reportInformation.Name = report.ReportName;
            reportInformation.Description = report.ReportDescription;
            _libraryFileDataService.SaveReportInformation(reportInformation);
        }

        /// <summary>
        /// Creates the valsanix standard reports.
        /// </summary>
        public void CreateValsanixStandardReports()
        {
            var configuration = _configurationDataFileService.Configuration;

            // The standard library is set up only while the wizard flag is on; this method never
            // clears the flag.
            if (!configuration.ShowWizard)
                return;

            // A fixed Id keeps the standard library the same across runs, so a second run finds
            // and reuses it instead of creating another.
            var id = Guid.Parse("503E9FDE-13D2-4E4A-B8B1-B0E0667022AC");
            var name = LocalizationExtentions.GetLocalizedValue<string>("ReportManipulationService_CreateValsanixStandardReports_Name");

            // Check files
            var file = _libraryFileDataService.GetAll().FirstOrDefault(l => l.Id == id);
            // New library
            if (file == null)
            {
                file = new LibraryFile
                {
                    Id = id,
                    Name = name,
                    Savepath = configuration.LibrarySaveFolder,
                    ReportSavePath = Path.Combine(configuration.LibrarySaveFolder, name),
                    ReportInformations = new List<ReportInformationFile>()
                };
            }

            // Add to model
            _libraryFileDataService.SaveLibrary(file);

            // Import all arx files
            var rootFolder = CommonIoExtensions.GetApplicationPath();
            // Every .arx file under the application folder and its subfolders is imported, and
            // existing reports are skipped because bypassing is forced.
            var files = new DirectoryInfo(rootFolder).GetFiles("*.arx", SearchOption.AllDirectories);
            foreach (var providedReport in files)
            {
                ImportReport(file, providedReport.FullName, true);
            }
        }

        /// <summary>
        /// Sets the connection to first matching connection.
        /// </summary>
        /// <param name="library">The library.</param>
        /// <param name="reportExport">The imported report export.</param>
        private void SetConnectionToFirstMatchingConnection(LibraryFile library, ReportExport reportExport)
        {
            var matches = _optionsDataService.Options.DataSourcesOptions.ValsanixConnections.Select(c => new ValsanixConnectionWrapper(c)).ToList();
            // First throws when the library holds no report with this Id.
            var reportInformation = new ReportInformationFileWrapper(library.ReportInformations.First(r => r.Id == reportExport.ReportInformation.Id));

            // Get matches
            foreach (var connection in reportInformation.ValsanixConnections.Where(c => c.ConnectionType != ReportSqlConnectionType.UNKNOWN && matches.All(m => m.Id != c.Id)))
                connection.SwapWith = matches.FirstOrDefault(c => c.ConnectionType == connection.ConnectionType);

            // Passing false keeps the existing data sources and relations, so importing does not
            // query the database views.
            UpdateTemplateConnections(reportInformation, false);
        }

        /// <summary>
        /// Adds the database collection.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="reportInformation">The report information.</param>
        /// <param name="generateDictionary">Should the dictionary be generated do reload the data sources, use false for
        /// generating templates or when view definitions have not been changed.</param>
        private void AddStiDatabaseCollection(StiReport report, ReportInformationFile reportInformation, bool generateDictionary)
        {
            // Add database
            foreach (var valsanixConnection in reportInformation.ValsanixConnections.ToList())
            {
                // Add internal connections to query view from
                try
                {
                    AddStiDatabase(report, valsanixConnection, generateDictionary);
                }
                catch (Exception e)
                {
                    // Wraps any failure with the failing connection, so the first bad connection
                    // stops the whole collection and the later ones are not added.
                    throw new ReportSqlConnectionException(valsanixConnection, $"Failed to build Datasource for {valsanixConnection.Name} Datasource, please check your datasource settings", e);
                }
            }
        }

        /// <summary>
        /// Adds/Updates the Data source to the report.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="valsanixConnection">The valsanix connection.</param>
        /// <param name="generateDictionary">Should the dictionary be generated do reload the data sources, use false for
        /// generating templates or when view definitions have not been changed.</param>
        private void AddStiDatabase(StiReport report, ValsanixConnection valsanixConnection, bool generateDictionary)
        {
            // Build CentralConnection
            var connectionName = valsanixConnection.ConnectionType.ToString();
            var actualConnectionName = !string.IsNullOrWhiteSpace(valsanixConnection.Name) ? valsanixConnection.Name : valsanixConnection.ConnectionType.ToString();
            var connectionString = valsanixConnection.GetConnectionString();
            var database = new StiSqlDatabase(connectionName, actualConnectionName, connectionString);

            // Add to report
            var index = report.Dictionary.Databases.IndexOf(connectionName);
            var db = index > -1 ? report.Dictionary.Databases[index] as StiSqlDatabase : null;
            // An existing entry is removed only when it is an SQL database; a non-SQL entry with
            // the same name stays and the new one is added next to it.
            if (index > -1 && db != null)
            {
                report.Dictionary.Databases.RemoveAt(index);
            }
            report.Dictionary.Databases.Add(database);

            // generateDictionary?
            if (generateDictionary)
            {
                // Delete old Datasources
                DeleteDatabaseDataSource(report, database.Name);
                GetDatabaseDataSource(report, database.Name, database.ConnectionString);
            }
        }

        /// <summary>
        /// Deletes the Datasource from the report.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="connectionName">Name of the connection.</param>
        private void DeleteDatabaseDataSource(StiReport report, string connectionName)
        {
            // ToList copies the collection first, because removing while enumerating the live
            // collection would throw.
            var toRemoveSources = report.DataSources.ToList().Where(d => d.GetCategoryName() == connectionName).ToList();
            toRemoveSources.ForEach(report.DataSources.Remove);
        }

        /// <summary>
        /// Imports the Datasource and Relations to the report.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="connectionName">Name of the connection.</param>
        private void GetDatabaseDataSource(StiReport report, string connectionName, string connectionString)
        {
            var views = _sqlViewService.GetViewDefinitions(connectionString);
            // Duplicate views are skipped using the comparer so a data source name is added only
            // once.
            foreach (var viewDefinition in views.Distinct(new ViewDefinitionComparer()))
            {
                // Create data source
                var dataSource = new StiSqlSource(connectionName, viewDefinition.Name, viewDefinition.Name,
                    $"SELECT * FROM [{viewDefinition.Schema?.Replace("]", "]]")}].[{viewDefinition.Name?.Replace("]", "]]")}]");

                // Add column collection
                foreach (var columnDefinition in viewDefinition.ColumnDefinitions)
                {
                    dataSource.Columns.Add(columnDefinition.Name, columnDefinition.Type);
                }

                report.DataSources.Add(dataSource);
            }

            // Add relations
            foreach (var view in views.Where(d => d.Links != null))
            {
                foreach (var link in view.Links)
                {
                    // A link without a name falls back to the master view name, and the relation
                    // key is the detail view name followed by that alias, for example "Orders" +
                    // "Customers" gives "OrdersCustomers".
                    var name = link.Name ?? $"{view.Name}";
                    var nameInSource = name;
                    var alias = name;
                    var masterSource = report.DataSources[view.Name];
                    var detailSource = report.DataSources[link.View];
                    // Both sides follow the column pairs sorted by their From name, so each parent
                    // column stays with its own child column.
                    var parentNames = link.Columns.OrderBy(c => c.From).Select(c => c.From).ToArray();
                    var childNames = link.Columns.OrderBy(c => c.From).Select(c => c.To).ToArray();
                    var relation = new StiDataRelation($"{link.View}{alias}", nameInSource, alias, masterSource, detailSource, parentNames, childNames);
                    report.Dictionary.Relations.Add(relation);
                }
            }
            // Synchronizes the dictionary with the newly added sources and relations.
            report.Dictionary.Synchronize();
        }

        /// <summary>
        /// Updates the template properties.
        /// </summary>
        /// <param name="reportInformation">The report information.</param>
        /// <returns></returns>
        private StiReport UpdateTemplateProperties(ReportInformationFileWrapper reportInformation)
        {
            // Package Stimulsoft reports
            var report = LoadTemplate(reportInformation.Model, false, false);
            report.ReportName = reportInformation.Name;
            report.ReportAlias = reportInformation.Name;
            report.ReportDescription = reportInformation.Description;
            return report;
        }

        /// <summary>
        /// Applies the default template settings.
        /// </summary>
        /// <param name="report">The report.</param>
        private void ApplyDefaultTemplate(StiReport report)
        {
            // Check settings, if the file exists an no template is already loaded (like default template)
            if (string.IsNullOrWhiteSpace(_optionsDataService.Options.GeneralOptions.ReportStyleInformation.DefaultStyleFile) ||
                !File.Exists(_optionsDataService.Options.GeneralOptions.ReportStyleInformation.DefaultStyleFile))
                return;

            try
            {
                // Load and apply default template
                report.Styles.Load(_optionsDataService.Options.GeneralOptions.ReportStyleInformation.DefaultStyleFile);
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }
    }
}
