/*
 * Drives the libraries viewer screen through its view model. Each test builds a library with the
 * Library helper, which writes real template files and entries, then resolves the viewer with its
 * first library selected and clicks commands through the harness. It then checks the screen state,
 * the template files on disk and the library as the data service returns it. Dialogs are answered
 * by handlers registered with OnShow, and prompts by the harness's YesNo and SavePrompt values, so
 * each must be set before the click it answers. Messages shown to the user are read back from Said
 * by their leading word.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Print;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views;
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.Views.DialogBoxes;
using Xunit;

namespace Valsanix.Report.Tests.Screens
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, not in parallel, so these screen tests
    /// never share the harness's resources at the same time.
    /// </summary>
    [Collection(ScreenHarness.Collection)]
    public class LibrariesViewerTests
    {
        /// <summary>
        /// A library with reports "Name|Group", each template written as a new report's is, using the
        /// data source given.
        /// </summary>
        internal static LibraryFile Library(ScreenHarness h, string name, ValsanixConnection source, params string[] reports)
        {
            var library = h.NewLibrary(name);
            var templates = h.Resolve<IReportManipulationService>();
            // "North|Regions" splits into a name and a group; a plain "North" gives one part, so
            // ElementAtOrDefault(1) leaves the group null rather than throwing.
            foreach (var parts in reports.Select(r => r.Split('|')))
            {
                // The id comes from the library, so the template file name and the entry share it:
                // {id}.mrt inside the library's ReportSavePath.
                var id = library.CreateNewReportId();
                // The source is cloned so each report owns its own connection object; a null
                // source gives a template with no connection at all.
                templates.SaveTemplateToFile(new ReportInformationFile
                {
                    Id = id, LibraryId = library.Id, Name = parts[0], GroupName = parts.ElementAtOrDefault(1), CreatedDate = DateTime.Now,
                    SavePath = Path.Combine(library.ReportSavePath, $"{id}.mrt"),
                    ValsanixConnections = source == null ? new List<ValsanixConnection>() : new List<ValsanixConnection> { source.Clone() }
                }, false);
            }
            // The returned model is what the tests use to reach a report's SavePath, for example
            // to delete its template and leave the entry without a file.
            return library;
        }

        private static ILibrariesViewerViewModel Viewer(ScreenHarness h)
        {
            // Tests assume the first library listed is the one they made first, even when a second
            // one is made after it.
            var viewer = h.Resolve<ILibrariesViewerViewModel>();
            viewer.SelectedLibraryWrapper = viewer.LibraryWrappers.First();
            return viewer;
        }

        /// <summary>
        /// Single throws if no report, or more than one, has the name, so a failed rename or a
        /// doubled duplicate shows up here.
        /// </summary>
        private static ReportInformationFileWrapper Report(ILibrariesViewerViewModel viewer, string name) =>
            viewer.SelectedLibraryWrapper.ReportInformations.Single(r => r.Name == name);

        /// <summary>
        /// Reads the filtered view, not the full list, so the result reflects the current search,
        /// group and sort order.
        /// </summary>
        private static string[] Shown(LibraryFileWrapper library) => library.ReportInformations.FilteredItems.Select(r => r.Name).ToArray();

        private static List<ReportInformationFile> Saved(ScreenHarness h, LibraryFile library)
        {
            // Start is called before the data service is resolved, so the check reads the library
            // as the data service returns it, not the wrapper the screen holds.
            h.Start();
            return h.Resolve<ILibraryFileDataService>().GetById(library.Id).ReportInformations;
        }

        [Fact]
        public void SearchGroupAndSortNarrowAndOrderTheReports()
        {
            using (var h = new ScreenHarness())
            {
                Library(h, "Sales", null, "North|Regions", "South|Regions", "Stock|Stores");
                var library = Viewer(h).SelectedLibraryWrapper;
                // "All" is listed before the groups taken from the reports, which appear once
                // each: two Regions reports give a single "Regions".
                Assert.Equal(new[] { "All", "Regions", "Stores" }, library.GroupNames.Select(g => g.Name));

                // "SOU" still finds "South", so the search ignores case. It is set back to null
                // before grouping so that only the group narrows the next result.
                library.Search = "SOU";
                Assert.Equal(new[] { "South" }, Shown(library));
                library.Search = null;
                library.SelectedGroup = library.GroupNames.Single(g => g.Name == "Stores");
                Assert.Equal(new[] { "Stock" }, Shown(library));
                // Index 0 is "All", which clears the group filter; with it, descending order sorts
                // all three names in reverse: Stock, South, North.
                library.SelectedGroup = library.GroupNames[0];
                library.OrderByDescending = true;
                Assert.Equal(new[] { "Stock", "South", "North" }, Shown(library));
            }
        }

        /// <summary>
        /// The designer view cannot be doubled under Mono (its interface names the WPF designer
        /// control), so edit is followed up to the event the main view loads the designer from.
        /// </summary>
        [Fact]
        public void PreviewLoadsTheReportIntoTheMainViewsViewerAndEditHandsItToTheDesigner()
        {
            using (var h = new ScreenHarness())
            {
                Library(h, "Sales", null, "North");
                var viewer = Viewer(h);
                var north = Report(viewer, "North");
                ReportInformationFile edited = null;
                // The handler is kept in a local and held by GC.KeepAlive at the end, because
                // Prism subscriptions keep only a weak reference to the handler by default.
                Action<ReportInformationFile> onEdit = r => edited = r;
                h.Resolve<IEventAggregator>().GetEvent<EditReportEvent>().Subscribe(onEdit);
                ScreenHarness.Click(viewer.EditReportInformationCommand, north.Id);
                // Edit hands over the very model object held by the wrapper, not a copy.
                Assert.Same(north.Model, edited);

                var main = h.Resolve<IMainViewModel>();
                ScreenHarness.Click(viewer.PreviewReportInformationCommand, north.Id);
                var preview = Assert.IsAssignableFrom<IUcStimulsoftReportViewer>(main.CurrentTransitionControl);
                var shown = (IStimulsoftViewModel)preview.DataContext;
                // The viewer's report is set later than the click returns, so the test polls until
                // it is there before reading its name.
                ScreenHarness.WaitFor(() => shown.Report != null);
                Assert.Equal("North", shown.Report.ReportName);
                GC.KeepAlive(onEdit);
            }
        }

        [Fact]
        public void PreviewAndEditStopOnDeclinedPendingChangesAndEditRefusesAReportWithoutItsTemplate()
        {
            using (var h = new ScreenHarness())
            {
                var library = Library(h, "Sales", null, "North", "Lost");
                // Only the template file goes; the entry stays in the library, which is the case
                // the later edit must refuse.
                File.Delete(library.ReportInformations.Single(r => r.Name == "Lost").SavePath);
                var main = h.Resolve<IMainViewModel>();
                var opened = main.CurrentTransitionControl;
                var viewer = Viewer(h);
                var north = Report(viewer, "North").Id;

                // Marking "Lost" for deletion leaves a pending change, so later preview and edit
                // first ask whether to go on.
                ScreenHarness.Click(viewer.DeleteReportInformationCommand, Report(viewer, "Lost").Id);
                // Declining the pending-changes question must stop both preview and edit: the main
                // view keeps its control, and each command shows one warning.
                h.YesNo = MessageDialogResult.No;
                ScreenHarness.Click(viewer.PreviewReportInformationCommand, north);
                ScreenHarness.Click(viewer.EditReportInformationCommand, north);
                Assert.Same(opened, main.CurrentTransitionControl);
                Assert.Equal(2, h.Said.Count(s => s.StartsWith("Warning")));

                // Once the changes are rejected there is no question, so the edit of "Lost" gets
                // as far as its missing template and reports an error.
                ScreenHarness.Click(viewer.RejectChangesCommand);
                ScreenHarness.Click(viewer.EditReportInformationCommand, Report(viewer, "Lost").Id);
                Assert.Same(opened, main.CurrentTransitionControl);
                Assert.StartsWith("Error", h.Said.Last());
            }
        }

        [Fact]
        public void ConfigureRenamesRegroupsAndSwapsTheDataSourceOfTheTemplate()
        {
            using (var h = new ScreenHarness())
            {
                var main = h.SqlSource("Main");
                var backup = h.SqlSource("Backup");
                var spare = h.SqlSource("Spare");
                // All three sources must be known to the options for the editor to offer them as
                // swap targets.
                h.Resolve<IOptionsDataService>().Options.DataSourcesOptions.ValsanixConnections.AddRange(new[] { main, backup, spare });
                var library = Library(h, "Sales", main, "North|Regions");
                var viewer = Viewer(h);
                var north = Report(viewer, "North");
                var spareFreed = false;
                h.OnShow<IWinReportEditor>(o =>
                {
                    var editor = (IReportEditorViewModel)o;
                    var report = editor.EditedReport.ReportInformation;
                    report.Name = "North East";
                    report.Description = "Sales of the north east";
                    report.GroupName = "Areas";
                    // The command is picked from Main's list under Backup's id, but its parameter
                    // pair names the source and the target, so the first click swaps Main to Spare
                    // and the second swaps it on to Backup.
                    var swap = editor.EditedReport.DataSources.Single(d => d.Id == main.Id).DataSourceSwapCommands.Single(c => c.Id == backup.Id);
                    ScreenHarness.Click(swap.Command, new object[] { main.Id, spare.Id });
                    ScreenHarness.Click(swap.Command, new object[] { main.Id, backup.Id });
                    // Read inside the dialog, before OK, while the editor's source list is still
                    // live.
                    spareFreed = editor.EditedReport.DataSources.Single(d => d.Id == spare.Id).CanBeSelected;
                    ScreenHarness.Click(editor.OkCommand);
                    return true;
                });

                ScreenHarness.Click(viewer.ConfigureReportInformationCommand, north.Id);

                // Swapped first to Spare, then to Backup: Spare can be ticked again.
                Assert.True(spareFreed);
                // Regions disappears once its only report moves to Areas, so the groups are
                // rebuilt after configuring.
                Assert.Equal(new[] { "All", "Areas" }, viewer.SelectedLibraryWrapper.GroupNames.Select(g => g.Name));
                var template = new StiReport();
                template.Load(north.SavePath);
                Assert.Equal(new[] { "North East", "Sales of the north east" }, new[] { template.ReportName, template.ReportDescription });
                // The template is reloaded from disk: after the swaps it holds exactly one
                // database, under Backup's alias and connection string.
                var database = Assert.IsType<StiSqlDatabase>(template.Dictionary.Databases.Items.Single());
                Assert.Equal(new[] { "Backup", backup.GetConnectionString() }, new[] { database.Alias, database.ConnectionString });
                var saved = Saved(h, library).Single();
                Assert.Equal(new[] { "North East", "Areas" }, new[] { saved.Name, saved.GroupName });
                // The stored entry follows the template, keeping only the final source.
                Assert.Equal(backup.Id, saved.ValsanixConnections.Single().Id);
            }
        }

        [Fact]
        public void ConfigureCancelRestoresTheReportAndAReportOpenInTheMainViewIsConfiguredOnlyOnceClosed()
        {
            using (var h = new ScreenHarness())
            {
                var library = Library(h, "Sales", null, "North");
                var viewer = Viewer(h);
                var north = Report(viewer, "North");
                h.OnShow<IWinReportEditor>(o =>
                {
                    var editor = (IReportEditorViewModel)o;
                    editor.EditedReport.ReportInformation.Name = "Renamed";
                    ScreenHarness.Click(editor.CancelCommand);
                    // The name is changed and then cancelled; the wrapper must show "North" again
                    // and nothing may wait to be saved.
                    return false;
                });
                ScreenHarness.Click(viewer.ConfigureReportInformationCommand, north.Id);
                Assert.Equal("North", north.Name);
                Assert.False(viewer.NeedSaving);

                // Marks the report as the one open in the main view; declining the question about
                // it must stop configure before any editor is shown, so Shown still holds only the
                // first dialog.
                viewer.CurrentLoadedReportInformationFile = north.Model;
                h.YesNo = MessageDialogResult.No;
                ScreenHarness.Click(viewer.ConfigureReportInformationCommand, north.Id);
                Assert.Single(h.Shown);
                Assert.Equal("North", Saved(h, library).Single().Name);
            }
        }

        [Fact]
        public void DuplicateCopiesTheTemplateUnderANewIdAndSavesTheLibraryUnlessCancelled()
        {
            using (var h = new ScreenHarness())
            {
                var library = Library(h, "Sales", null, "North");
                var viewer = Viewer(h);
                var north = Report(viewer, "North");
                // A handler that changes nothing and returns true leaves no copy behind.
                h.OnShow<IWinReportDuplicate>(o => true);
                ScreenHarness.Click(viewer.DuplicateReportCommand, north.Id);
                Assert.Single(viewer.SelectedLibraryWrapper.ReportInformations);

                h.OnShow<IWinReportDuplicate>(o =>
                {
                    ((ReportInformationFileWrapper)o).Name = "North copy";
                    return false;
                });
                ScreenHarness.Click(viewer.DuplicateReportCommand, north.Id);

                var copy = Report(viewer, "North copy");
                Assert.NotEqual(north.Id, copy.Id);
                // The copy gets a fresh id and its template is named by that id in the same
                // library folder, so it never overwrites the original's file.
                Assert.Equal(Path.Combine(library.ReportSavePath, $"{copy.Id}.mrt"), copy.SavePath);
                var template = new StiReport();
                template.Load(copy.SavePath);
                Assert.Equal("North copy", template.ReportName);
                // Both the original and the copy are in the stored library, so the duplicate saves
                // the library without waiting for Apply.
                Assert.Equal(new[] { "North", "North copy" }, Saved(h, library).Select(r => r.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void DeleteOneOrSeveralIsAppliedToTheFilesOrRejectedOnLeavingAndNeedsASelection()
        {
            using (var h = new ScreenHarness())
            {
                var library = Library(h, "Sales", null, "North", "South", "West");
                h.NewLibrary("Stock");
                var viewer = Viewer(h);
                var north = Report(viewer, "North");
                ScreenHarness.Click(viewer.DeleteReportInformationCommand, north.Id);
                // A language change refreshes the groups but keeps the deletion pending.
                h.Resolve<IEventAggregator>().GetEvent<LanguageChangedEvent>().Publish(true);
                Assert.True(viewer.NeedSaving);
                // The template file stays on disk until the changes are applied.
                Assert.True(File.Exists(north.SavePath));
                ScreenHarness.Click(viewer.ApplyChangesCommand);
                Assert.False(File.Exists(north.SavePath));

                ScreenHarness.Click(viewer.ToggleMultiSelectedModeCommand);
                // In multi-select mode, deleting with nothing selected shows one information
                // message and deletes nothing.
                ScreenHarness.Click(viewer.DeleteReportInformationCommand);
                Assert.StartsWith("Information", h.Said.Single());
                // Selecting the library marks all its reports, so the next delete empties the
                // list.
                viewer.SelectedLibraryWrapper.IsSelected = true;
                ScreenHarness.Click(viewer.DeleteReportInformationCommand);
                var sales = viewer.SelectedLibraryWrapper;
                Assert.Empty(sales.ReportInformations);
                // Leaving while another library is shown resolves the library that was changed.
                viewer.SelectedLibraryWrapper = viewer.LibraryWrappers.Single(l => l.Name == "Stock");
                // Answering No to the save prompt rejects the changes on Sales: its two reports
                // come back and nothing is pending.
                h.SavePrompt = MessageDialogResult.No;
                viewer.Save();
                Assert.Equal(2, sales.ReportInformations.Count);
                Assert.False(viewer.NeedSaving);
                // Only the earlier applied deletion of North reached storage.
                Assert.Equal(new[] { "South", "West" }, Saved(h, library).Select(r => r.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void PrintSendsTheSelectedReportsToTheEngineOnTheChosenPrinterAndMarksTheOneThatFails()
        {
            using (var h = new ScreenHarness())
            {
                // Both names start with "Print " so this test's jobs can be picked out of the
                // print log; "Print lost" loses its template below so it must fail.
                var library = Library(h, "Sales", null, "Print lost", "Print north");
                File.Delete(library.ReportInformations.Single(r => r.Name == "Print lost").SavePath);
                var viewer = Viewer(h);
                IReportPrintingViewModel printing = null;
                var printableWhilePrinting = true;
                h.OnShow<IWinReportPrint>(o =>
                {
                    printing = (IReportPrintingViewModel)o;
                    // Mono's PrinterSettings accepts no printer name CUPS does not know; "" is the
                    // machine's default printer.
                    printing.SelectedPrinter = "";
                    // The handler runs when the engine reports a print, so it records whether the
                    // print command could be started again while the run was going on.
                    StiOptions.Engine.GlobalEvents.ReportPrinted += (s, a) => printableWhilePrinting = printing.PrintReportsCommand.CanExecute(null);
                    ScreenHarness.Click(printing.PrintReportsCommand);
                    // Waits until the dialog can print again and every report ends as printed or
                    // errored.
                    ScreenHarness.WaitFor(() => printing.CanPrint && printing.Reports.All(r => r.IsPrinted || r.HasErrored));
                    return true;
                });

                ScreenHarness.Click(viewer.ToggleMultiSelectedModeCommand);
                viewer.SelectedLibraryWrapper.IsSelected = true;
                ScreenHarness.Click(viewer.PrintReportInformationCommand);

                // Exactly one job: the report without a template never reaches the printer.
                var job = StiPrintLog.Jobs.Single(j => j.ReportName.StartsWith("Print "));
                Assert.Equal(new[] { "Print north", "" }, new[] { job.ReportName, job.PrinterName });
                var lost = printing.Reports.Single(r => r.ReportInformation.Name == "Print lost");
                Assert.True(lost.HasErrored);
                // The error message names the missing .mrt file.
                Assert.Contains(".mrt", lost.Message);
                // Printed first, the missing one is not marked by the print of the next.
                Assert.False(lost.IsPrinted);
                var north = printing.Reports.Single(r => r.ReportInformation.Name == "Print north");
                Assert.True(north.IsPrinted && !north.HasErrored);
                // A run in progress cannot be started again.
                Assert.False(printableWhilePrinting);
            }
        }

        /// <summary>
        /// The export dialog's view model cannot be built under Mono (its format icons are WPF images),
        /// so the job runs through the service calls that view model makes for a template export.
        /// </summary>
        [Fact]
        public async Task ExportWritesTheTemplateArchiveAndSendsItToTheRepository()
        {
            using (var h = new ScreenHarness())
            {
                // The repository must be enabled with a reachable connection before a template can
                // be sent to the database.
                var repository = h.Resolve<IOptionsDataService>().Options.GeneralOptions.SymmertyRepository;
                repository.IsUsed = true;
                repository.ConnectionString = h.SqlSource("Repository").GetConnectionString();
                var library = h.NewLibrary("Sales");
                var screen = h.Resolve<IReportCreateViewModel>();
                screen.NewReportCreate.ReportInformation.Name = "North";
                // The report is made through the create screen, so the template and entry are the
                // ones a new report gets.
                Assert.True(ScreenHarness.Click(screen.CreateCommand));
                var north = h.Resolve<ILibraryFileDataService>().GetById(library.Id).ReportInformations.Single();
                var templates = h.Resolve<IReportManipulationService>();
                var export = new ReportExportWrapper(new ReportExport { ReportInformation = north });
                // The export carries the serialised template as a string, and it is this string
                // that both exports write out.
                export.ReportString = templates.SerializeTemplateToString(north);
                var destination = Path.Combine(h.Folder.Path, "Exports");
                Directory.CreateDirectory(destination);

                // The file export writes an XML-serialised ReportExport named after the report,
                // here North.arx, holding the entry and the template string.
                templates.ExportReportToFile(export, destination);
                var archive = XmlSerialisation.Deserialize<ReportExport>(File.ReadAllText(Path.Combine(destination, "North.arx")));
                Assert.Equal(north.Id, archive.ReportInformation.Id);
                var template = new StiReport();
                template.LoadFromString(archive.ReportString);
                Assert.Equal("North", template.ReportName);

                await templates.ExportReportToDatabase(export, null);
                // Reads the stored reports back through the database service and expects only this
                // report's id.
                var page = await h.Resolve<IDatabaseReportService>().GetAllAsync(1, "", CancellationToken.None);
                Assert.Equal(north.Id, page.ReportInformationDatabases.Single().Id);
            }
        }
    }
}
