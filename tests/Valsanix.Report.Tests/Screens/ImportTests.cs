/*
 * Tests report import from exported files and from the report repository. Files are written as
 * serialized ReportExport XML and picked through the harness's PickedPath. Repository tests switch
 * the repository on in the options, fill it through IDatabaseReportService, and page, search and
 * download through the import view model. HeldRepository is injected in place of the registered
 * service so a test decides when, and in what order, each page request is answered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Stimulsoft.Report;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.Models.ImportModels;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.DialogBoxes;
using Xunit;

namespace Valsanix.Report.Tests.Screens
{
    [Collection(ScreenHarness.Collection)]
    public class ImportTests
    {
        /// <summary>
        /// Writes an export file with a template and its information under the given name, and
        /// returns its path for the browse dialog.
        /// </summary>
        private static string WriteExport(ScreenHarness h, string name)
        {
            var export = new ReportExport
            {
                ReportString = new StiReport { ReportName = name }.SaveToString(),
                ReportInformation = new ReportInformationFile { Id = Guid.NewGuid(), Name = name }
            };
            var path = Path.Combine(h.Folder.Path, name + ".arx");
            File.WriteAllText(path, XmlSerialisation.Serialize(export));
            return path;
        }

        /// <summary>
        /// The import screen on a stand-in repository holding the named reports, with the rows per
        /// page of the options.
        /// </summary>
        private static IReportImportViewModel OpenRepository(ScreenHarness h, params string[] names)
        {
            // The repository is switched on and pointed at its database before the import view
            // model is resolved, so the view model finds it in use.
            var repository = h.Resolve<IOptionsDataService>().Options.GeneralOptions.SymmertyRepository;
            repository.IsUsed = true;
            repository.ConnectionString = h.SqlSource("Repository").GetConnectionString();
            var database = h.Resolve<IDatabaseReportService>();
            foreach (var name in names)
                database.AddUpdateTemplateAsync(new ReportInformationFile { Id = Guid.NewGuid(), Name = name, CreatedDate = DateTime.Today },
                    new StiReport { ReportName = name }.SaveToString()).Wait();
            var import = h.Resolve<IReportImportViewModel>();
            import.Load();
            // Load runs asynchronously, so the test waits for IsLoaded.
            ScreenHarness.WaitFor(() => import.IsLoaded);
            return import;
        }

        /// <summary>
        /// A repository that answers each page request only when the test completes it.
        /// </summary>
        private class HeldRepository : IDatabaseReportService
        {
            /// <summary>
            /// Each call to GetAllAsync adds one pending source. The list is locked because the
            /// view model may call from another thread while the test reads it.
            /// </summary>
            public List<TaskCompletionSource<ValsanixRepositorPage>> Requests { get; } = new List<TaskCompletionSource<ValsanixRepositorPage>>();

            public Task<ValsanixRepositorPage> GetAllAsync(int page, string search, CancellationToken cancellationToken)
            {
                var request = new TaskCompletionSource<ValsanixRepositorPage>();
                lock (Requests)
                    Requests.Add(request);
                return request.Task;
            }

            public Task AddUpdateTemplateAsync(ReportInformationFile reportInformation, string reportTemplateString) => throw new NotSupportedException();

            public Task GetTemplateAndInformationAsync(ReportInformationDatabase reportInformationDatabase) => throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a one-row page reporting 11 results in total, so paging stays possible.
        /// </summary>
        private static ValsanixRepositorPage Page(int page, string name) => new ValsanixRepositorPage
        {
            CurrentPage = page, TotalCount = 11, ReportInformationDatabases = { new ReportInformationDatabase { Id = Guid.NewGuid(), Name = name } }
        };

        [Fact]
        public void ImportsAReportFileIntoTheChosenLibrary()
        {
            using (var h = new ScreenHarness())
            {
                var library = h.NewLibrary("Finance");
                var import = h.Resolve<IReportImportViewModel>();
                // Import stays disabled until a file has been picked.
                Assert.False(import.ImportCommand.CanExecute(null));

                h.PickedPath = WriteExport(h, "Stock levels");
                Assert.True(ScreenHarness.Click(import.BrowseCommand));
                import.ImportFileWrapper.SelectLibraryFile = import.ImportFileWrapper.LibraryFiles.Single();
                Assert.True(ScreenHarness.Click(import.ImportCommand));

                Assert.True(import.IsLoadedSuccess);
                var entry = h.Resolve<ILibraryFileDataService>().GetById(library.Id).ReportInformations.Single();
                Assert.Equal("Stock levels", entry.Name);
                // The template is stored in the library's folder and named by the new entry's Id
                // with the .mrt extension.
                Assert.Equal(Path.Combine(library.ReportSavePath, $"{entry.Id}.mrt"), entry.SavePath);
                Assert.True(File.Exists(entry.SavePath));
            }
        }

        [Fact]
        public void AReimportAsksBeforeOverwritingAndABrokenFileIsReported()
        {
            using (var h = new ScreenHarness())
            {
                var library = h.NewLibrary("Finance");
                var import = h.Resolve<IReportImportViewModel>();
                h.PickedPath = WriteExport(h, "Stock");
                import.BrowseCommand.Execute(null);
                import.ImportFileWrapper.SelectLibraryFile = import.ImportFileWrapper.LibraryFiles.Single();
                import.ImportCommand.Execute(null);
                import.ImportCommand.Execute(null);
                // Importing the same file again gives one warning and still succeeds, with no
                // second entry added.
                Assert.Single(h.Said, s => s.StartsWith("Warning: "));
                Assert.True(import.IsLoadedSuccess);
                Assert.Single(h.Resolve<ILibraryFileDataService>().GetById(library.Id).ReportInformations);

                h.PickedPath = Path.Combine(h.Folder.Path, "broken.arx");
                // The XML parses as an export, but its template string is not a report.
                File.WriteAllText(h.PickedPath, "<ReportExport><ReportString>no report</ReportString></ReportExport>");
                import.BrowseCommand.Execute(null);
                Assert.True(ScreenHarness.Click(import.ImportCommand));
                Assert.False(import.IsLoadedSuccess);
                Assert.Single(h.Said, s => s.StartsWith("Error: "));
                // The failed import leaves the library as it was.
                Assert.Single(h.Resolve<ILibraryFileDataService>().GetById(library.Id).ReportInformations);
            }
        }

        [Fact]
        public void PagesSearchesAndDownloadsFromTheRepository()
        {
            using (var h = new ScreenHarness())
            {
                var library = h.NewLibrary("Finance");
                h.Resolve<IOptionsDataService>().Options.GeneralOptions.SymmertyRepository.RowsPerPage = 2;
                var import = OpenRepository(h, "Stock", "Sales", "Staff");
                // Three reports at two rows per page give two pages. In name order, page 1 holds
                // Sales and Staff and page 2 holds Stock.
                Assert.Equal(2, import.Pager.TotalPage);
                Assert.Equal(new[] { "Sales", "Staff" }, import.Pager.List.Select(r => r.Name));

                Assert.True(ScreenHarness.Click(import.PageChangedCommand, 2));
                ScreenHarness.WaitFor(() => import.Pager.List.Single().Name == "Stock");
                import.Search = "Sta";
                // "Sta" matches only Staff, because Stock starts with "Sto", so the search leaves
                // one page.
                ScreenHarness.WaitFor(() => import.Pager.TotalPage == 1 && import.Pager.List.Single().Name == "Staff");

                Assert.True(ScreenHarness.Click(import.DownloadReportCommand, import.Pager.List.Single().Id));
                ScreenHarness.WaitFor(() => h.Resolve<ILibraryFileDataService>().GetById(library.Id).ReportInformations.Any());
                var entry = h.Resolve<ILibraryFileDataService>().GetById(library.Id).ReportInformations.Single();
                Assert.Equal("Staff", entry.Name);
                var template = new StiReport();
                template.Load(entry.SavePath);
                Assert.Equal("Staff", template.ReportName);
            }
        }

        [Fact]
        public void ADownloadNeedsALibraryAndAsksWhichWhenThereAreSeveral()
        {
            using (var h = new ScreenHarness())
            {
                // Rows per page left at 0, as new options have it.
                var import = OpenRepository(h, "Stock");
                var id = import.Pager.List.Single().Id;
                import.DownloadReportCommand.Execute(id);
                // With no library at all, a download only says an error.
                ScreenHarness.WaitFor(() => h.Said.Any());
                Assert.StartsWith("Error: ", h.Said.Single());

                var other = h.NewLibrary("Finance");
                var chosen = h.NewLibrary("Stores");
                // With several libraries the selector is shown each time. The first answer is
                // null, which cancels, and the second answer picks Stores.
                var picks = new Queue<LibraryFile>(new[] { null, chosen });
                h.OnShow<IWinLibrarySelector>(nothing => picks.Dequeue());
                import.DownloadReportCommand.Execute(id);
                ScreenHarness.WaitFor(() => h.Shown.Any());
                import.DownloadReportCommand.Execute(id);
                ScreenHarness.WaitFor(() => chosen.ReportInformations.Any());
                Assert.Equal(2, h.Shown.Count);
                // Neither download reached the other library; the cancelled one imported nothing.
                Assert.Empty(other.ReportInformations);
            }
        }

        [Fact]
        public void AnEarlierPageArrivingAfterTheNewerOneIsDropped()
        {
            using (var h = new ScreenHarness())
            {
                h.Resolve<IOptionsDataService>().Options.GeneralOptions.SymmertyRepository.IsUsed = true;
                var repository = new HeldRepository();
                // Resolving with a TypedParameter puts HeldRepository in place of the registered
                // repository service for this view model only.
                var import = h.Resolve<ILifetimeScope>().Resolve<IReportImportViewModel>(TypedParameter.From<IDatabaseReportService>(repository));
                Assert.True(ScreenHarness.Click(import.PageChangedCommand, 1));
                ScreenHarness.WaitFor(() => repository.Requests.Count == 1);
                Assert.True(ScreenHarness.Click(import.PageChangedCommand, 2));
                ScreenHarness.WaitFor(() => repository.Requests.Count == 2);

                repository.Requests[1].SetResult(Page(2, "Stock"));
                ScreenHarness.WaitFor(() => import.Pager.List != null);
                // Page 1's answer arrives after page 2's and is ignored. The page index stays 2
                // and the list still shows Stock.
                repository.Requests[0].SetResult(Page(1, "Sales"));
                Assert.Equal(2, import.Pager.CurrentPageIndex);
                Assert.Equal("Stock", import.Pager.List.Single().Name);
            }
        }
    }
}
