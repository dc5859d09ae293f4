/*
 * Integration tests that build the Autofac container through the program's own Ioc registration,
 * with data kept in a per-test temporary folder. The only replaced service is the dialog service,
 * which answers No and writes every question and message into a shared list that the tests
 * inspect. A test resolves services, acts through them and then calls Start again to rebuild the
 * container on the same folder, like a restart, so its assertions read what was written to disk.
 * Event subscriptions use locals held by GC.KeepAlive, and the language test runs in a collection
 * that never runs in parallel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Events;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Valsanix.Report.DataAccess.Models.DatabaseViews;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.Tests.Email;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.Startup;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.Base;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace Valsanix.Report.Tests.UI
{
    /// <summary>
    /// The services and view models as Startup/Ioc.cs registers them, on a temp application data
    /// folder; only the dialog service is replaced: it answers every question No and records it and
    /// every message.
    /// </summary>
    public sealed class UiServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so each test gets its own
        /// empty folder.
        /// </summary>
        private readonly TempFolder _folder = new TempFolder();
        /// <summary>
        /// The same list is passed to every NoDialogService that Start builds, so questions and
        /// messages keep adding up across restarts within one test.
        /// </summary>
        private readonly List<string> _asked = new List<string>();
        /// <summary>
        /// Replaced on each Start; fields resolved from an earlier container stay bound to that
        /// disposed container.
        /// </summary>
        private IContainer _container;

        public UiServicesTests()
        {
            // As the program's start sets them.
            LocalizeDictionary.Instance.DefaultAssembly = "Valsanix.Report.Languages";
            LocalizeDictionary.Instance.DefaultDictionary = "Language";
            // Builds the first container; later calls to Start rebuild it on the same folder.
            Start();
        }

        public void Dispose()
        {
            // The container is disposed before the folder is deleted; TempFolder ignores an
            // IOException on delete, so a file still in use leaves the folder behind instead of
            // failing the test.
            _container.Dispose();
            _folder.Dispose();
        }

        /// <summary>
        /// Starts the parts again on the same folder, as a new run of the program would.
        /// </summary>
        private void Start()
        {
            // Null on the first call from the constructor; on later calls the previous container
            // and its instances are released before a new one is built.
            _container?.Dispose();
            var builder = new ContainerBuilder();
            Ioc.RegisterServices(builder, _folder.Path);
            Ioc.RegisterViewModels(builder);
            // Registered after the Ioc registrations, and Autofac resolves the last registration
            // by default, so this replaces the program's dialog service.
            builder.RegisterInstance(new NoDialogService(_asked)).As<IDialogService>();
            _container = builder.Build();
        }

        /// <summary>
        /// Always resolves from the current container, so a value taken before a Start is not the
        /// same instance as one taken after it.
        /// </summary>
        private T Resolve<T>() => _container.Resolve<T>();

        /// <summary>
        /// Adds a library named `name` whose reports are stored in a subfolder of the temp folder
        /// with that name, for example `&lt;temp&gt;/Sales`, while Savepath comes from the
        /// configured library folder.
        /// </summary>
        private LibraryFile NewLibrary(string name)
        {
            var libraries = Resolve<ILibraryFileDataService>();
            var library = new LibraryFile
            {
                Id = libraries.GetNewId(),
                Name = name,
                Savepath = Resolve<IConfigurationDataFileService>().Configuration.LibrarySaveFolder,
                ReportSavePath = Path.Combine(_folder.Path, name)
            };
            libraries.Add(library);
            return library;
        }

        /// <summary>
        /// Each call makes a new Id, so two sources with the same name and server are still
        /// different connections; the tests compare Ids where that matters.
        /// </summary>
        private static ValsanixConnection Source(string name, string server) => new ValsanixConnection
        {
            Id = Guid.NewGuid(), Name = name, ConnectionType = ReportSqlConnectionType.Valsanix,
            Server = server, Database = "MultiMax", UserName = "report", Password = "secret"
        };

        /// <summary>
        /// The template is written to orders.mrt in the library's report folder with the given
        /// source attached. The first test expects the report to be listed in the library after a
        /// restart without adding it here.
        /// </summary>
        private ReportInformationFile NewReport(LibraryFile library, ValsanixConnection source)
        {
            var report = new ReportInformationFile
            {
                Id = Guid.NewGuid(), LibraryId = library.Id, Name = "Orders", Description = "Open orders",
                SavePath = Path.Combine(library.ReportSavePath, "orders.mrt")
            };
            report.ValsanixConnections.Add(source);
            Resolve<IReportManipulationService>().SaveTemplateToFile(report, false);
            return report;
        }

        [Fact]
        public void A_template_created_in_a_library_loads_back_after_a_restart()
        {
            var library = NewLibrary("Sales");
            var source = Source("Live", "db1");
            var report = NewReport(library, source);

            // Rebuilding the container means the library and template below come from disk, not
            // from the objects built above.
            Start();
            var stored = Resolve<ILibraryFileDataService>().GetById(library.Id).ReportInformations.Single();
            var template = Resolve<IReportManipulationService>().LoadTemplate(stored, false, false);

            Assert.Equal(report.Id, stored.Id);
            Assert.Equal("Orders", template.ReportName);
            Assert.Equal("Open orders", template.ReportDescription);
            // The template stores the report Id in Guid's default "D" format.
            Assert.Equal(report.Id.ToString(), template.ReportGuid);
            // The database entry is named after the connection type, and its alias is the
            // connection's own name.
            var database = Assert.IsType<StiSqlDatabase>(template.Dictionary.Databases.Items.Single());
            Assert.Equal("Valsanix", database.Name);
            Assert.Equal("Live", database.Alias);
            Assert.Equal(source.GetConnectionString(), database.ConnectionString);
        }

        [Fact]
        public void An_exported_report_imports_into_another_library_on_the_options_data_source()
        {
            var live = Source("Live", "db1");
            // The options list only "Live" on db1, while the report itself uses "Dev" on devdb, so
            // the import has to replace the source.
            Resolve<IOptionsDataService>().Options.DataSourcesOptions.ValsanixConnections.Add(live);
            var report = NewReport(NewLibrary("Sales"), Source("Dev", "devdb"));
            var service = Resolve<IReportManipulationService>();
            // The main window listens for reports to unload through the one shared aggregator.
            var unloaded = new List<Guid>();
            // Prism keeps subscribers by weak reference by default, so the handler is held in a
            // local and kept alive until the end of the test.
            Action<List<Guid>> onUnload = ids => unloaded.AddRange(ids);
            Resolve<IEventAggregator>().GetEvent<UnloadReportControls>().Subscribe(onUnload);

            var export = new ReportExportWrapper(new ReportExport { ReportInformation = report })
            {
                ReportString = service.SerializeTemplateToString(report)
            };
            var exportFolder = Path.Combine(_folder.Path, "export");
            Directory.CreateDirectory(exportFolder);
            // The export file takes its name from the report's Name plus .arx, which here gives
            // Orders.arx.
            service.ExportReportToFile(export, exportFolder);
            var archive = NewLibrary("Archive");
            var imported = service.ImportReport(archive, Path.Combine(exportFolder, "Orders.arx"));

            // Importing unloads the one report with that Id exactly once, even though the copy
            // goes to a different library.
            Assert.Equal(new[] { report.Id }, unloaded);
            Assert.Equal(archive.Id, imported.LibraryId);
            // The imported template is stored as `<Id>.mrt` in the target library's folder, not
            // under its first file name orders.mrt.
            Assert.Equal(Path.Combine(archive.ReportSavePath, report.Id + ".mrt"), imported.SavePath);
            // The report's own data source is unknown here, so it is swapped for the options' one
            // of the same type, in the library and in the template.
            Start();
            var stored = Resolve<ILibraryFileDataService>().GetById(archive.Id).ReportInformations.Single();
            // Compared by Id because a different connection could also be named "Live".
            Assert.Equal(live.Id, stored.ValsanixConnections.Single().Id);
            var database = (StiSqlDatabase)Resolve<IReportManipulationService>().LoadTemplate(stored, false, false)
                .Dictionary.Databases.Items.Single();
            Assert.Equal("Live", database.Alias);
            Assert.Equal(live.GetConnectionString(), database.ConnectionString);
            // None of these steps showed a message or asked a question.
            Assert.Empty(_asked);
            // Keeps the weakly referenced handler reachable through every assertion above.
            GC.KeepAlive(onUnload);
        }

        [Fact]
        public void Overwriting_an_export_file_or_a_library_report_asks_and_No_keeps_the_old_one()
        {
            var library = NewLibrary("Sales");
            var report = NewReport(library, Source("Live", "db1"));
            var service = Resolve<IReportManipulationService>();
            // "old" is not a serialized template; the test only checks that this text is kept in
            // the file.
            var export = new ReportExportWrapper(new ReportExport { ReportInformation = report, ReportString = "old" });
            service.ExportReportToFile(export, _folder.Path);
            export.ReportString = "new";

            // The second export to the same folder asks before overwriting, and the No answer
            // leads to an exception.
            Assert.ThrowsAny<Exception>(() => service.ExportReportToFile(export, _folder.Path));
            Assert.Contains("old", File.ReadAllText(Path.Combine(_folder.Path, "Orders.arx")));
            var template = service.LoadTemplate(report.SavePath);
            // The report is already in the library, so the import asks, and after No it returns
            // null.
            Assert.Null(service.ImportReport(library, report, template));
            // One entry comes from the export and one from this import; the next checks rely on
            // this count not changing.
            Assert.Equal(2, _asked.Count);
            // The standard reports' import skips an existing report without asking.
            Assert.Null(service.ImportReport(library, report, template, true));
            Assert.Equal(2, _asked.Count);
            // Nor does importing its export file swap the report's data source for the options' one.
            Resolve<IOptionsDataService>().Options.DataSourcesOptions.ValsanixConnections.Add(Source("Dev", "devdb"));
            var exportFolder = Directory.CreateDirectory(Path.Combine(_folder.Path, "export")).FullName;
            // The export now holds a real serialized template, so the import below reads a valid
            // file.
            export.ReportString = service.SerializeTemplateToString(report);
            service.ExportReportToFile(export, exportFolder);
            Assert.Null(service.ImportReport(library, Path.Combine(exportFolder, "Orders.arx")));
            Assert.Null(service.ImportReport(library, Path.Combine(exportFolder, "Orders.arx"), true));
            // Both refused imports left the library entry on its original "Live" connection.
            Assert.Equal("Live", library.ReportInformations.Single().ValsanixConnections.Single().Name);
            Assert.Equal("Live", service.LoadTemplate(report.SavePath).Dictionary.Databases.Items.Single().Alias);
        }

        /// <summary>
        /// The link relates B to Y and A to Z, so it fails if parent and child columns are sorted
        /// separately.
        /// </summary>
        [Fact]
        public void A_view_link_relates_each_parent_column_to_its_own_child_column()
        {
            // B goes to Y and A to Z, so the two sides do not sort into the same order.
            var views = new FixedViews(new ViewDefinition("reporting", "Customers", "<Links><Link view='Orders'><Column from='B' to='Y' /><Column from='A' to='Z' /></Link></Links>"),
                new ViewDefinition("reporting", "Orders", null));
            var report = NewReport(NewLibrary("Sales"), Source("Live", "db1"));
            // The fixed views are registered only in this child scope and are dropped with it, and
            // the outer container keeps its own view service.
            using (var scope = _container.BeginLifetimeScope(b => b.RegisterInstance(views).As<ISqlViewService>()))
            {
                var relation = scope.Resolve<IReportManipulationService>().LoadTemplate(report, true, true).Dictionary.Relations.Single();

                // Zip pairs columns by position, and sorting only the joined pairs makes the check
                // independent of their order. If each side were sorted separately, A would pair
                // with Y and B with Z, and the check would fail.
                Assert.Equal(new[] { "A-Z", "B-Y" }, relation.ParentColumns.Zip(relation.ChildColumns, (p, c) => $"{p}-{c}").OrderBy(p => p));
            }
        }

        [Fact]
        public void The_library_creator_saves_and_announces_a_new_library_with_a_unique_name()
        {
            var created = new List<LibraryListItem>();
            Action<LibraryListItem> onCreated = created.Add;
            Resolve<IEventAggregator>().GetEvent<LibraryCreatorCreateEvent>().Subscribe(onCreated);
            var creator = Resolve<ILibraryCreateViewModel>();
            // A new library starts with no name, which is why saving is disabled.
            creator.Load(null);
            Assert.False(creator.SaveCommand.CanExecute(null));

            creator.LibraryCreate.Library.Name = "Sales";
            creator.SaveCommand.Execute(null);

            var library = Resolve<ILibraryFileDataService>().GetAll().Single();
            Assert.Equal("Sales", library.Name);
            // Unlike NewLibrary above, the creator puts the report folder under the configured
            // library folder, named after the library.
            Assert.Equal(Path.Combine(Resolve<IConfigurationDataFileService>().Configuration.LibrarySaveFolder, "Sales"), library.ReportSavePath);
            Assert.Equal(library.Id, created.Single().Id);
            var second = Resolve<ILibraryCreateViewModel>();
            second.Load(null);
            // "SALES" differs from "Sales" only in case and is still refused, so the name check
            // ignores case.
            second.LibraryCreate.Library.Name = "SALES";
            Assert.False(second.SaveCommand.CanExecute(null));
            GC.KeepAlive(onCreated);
        }

        [Fact]
        public void The_envelope_takes_the_reports_mail_template_and_sends_the_attachment()
        {
            // The sink listens locally; its Port is where the selected mail host sends.
            using (var sink = new SmtpSink(1000000))
            {
                var options = Resolve<IOptionsDataService>().Options.EmailHostOptions;
                var host = new MailHostConfiguration { Id = Guid.NewGuid(), Name = "sink", Host = "127.0.0.1", Port = sink.Port, From = "reports@example.org" };
                // Added before the real host, so the test fails if the envelope picks the first
                // host rather than the one named in the template.
                options.MailHostConfigurations.Add(new MailHostConfiguration { Id = Guid.NewGuid(), Name = "other", Host = "127.0.0.1", Port = SmtpSink.ClosedPort() });
                options.MailHostConfigurations.Add(host);
                var template = new MailTemplate { Id = Guid.NewGuid(), Name = "Monthly", MailHostConfigurationId = host.Id };
                template.MailMessage.Subject = "Monthly orders";
                template.MailMessage.Body = "The orders are attached.";
                template.MailMessage.Recipients.Add(new MailRecipient { Email = "ann@example.org" });
                options.MailTemplates.Add(template);
                var file = Path.Combine(_folder.Path, "Orders.pdf");
                File.WriteAllText(file, "report");

                var envelope = Resolve<IMailEnvelopCreateViewModel>();
                // The report only carries the template Id, so the envelope must find the template
                // and its host in the options.
                envelope.Load(new List<MailAttachment> { new MailAttachment { Name = "Orders.pdf", Path = file } },
                    new ReportInformationFile { MailTemplateId = template.Id });
                // Before anything is sent the envelope counts as cancelled, and it turns false
                // only after a send that worked.
                Assert.True(envelope.IsCancelled);
                Assert.Equal("sink", envelope.MailEnvelopCreateWrapper.SelectedMailHostConfiguration.Name);
                envelope.SendCommand.Execute(null);
                // Sending finishes after Execute returns, so this waits up to 150 × 100 ms = 15
                // seconds for IsCancelled to turn false.
                for (var i = 0; i < 150 && envelope.IsCancelled; i++)
                    Thread.Sleep(100);

                Assert.False(envelope.IsCancelled);
                var received = Assert.Single(sink.Messages);
                Assert.Contains("ann@example.org", received.Recipients.Single());
                Assert.Contains("Subject: Monthly orders", received.Data);
                Assert.Contains("Orders.pdf", received.Data);
                // The stored template is not changed by the message written from it.
                Assert.Empty(template.MailMessage.Attachments);
                Assert.Empty(_asked);
            }
        }

        /// <summary>
        /// Switches the process-wide culture, so it runs apart from every other test.
        /// </summary>
        [Collection(LanguageCollection.Name)]
        public sealed class LanguageTests
        {
            /// <summary>
            /// Builds its own UiServicesTests inside the test, because this nested class is not a
            /// fixture of the outer one.
            /// </summary>
            [Fact]
            public void Switching_the_language_also_switches_the_report_designer_texts()
            {
                // The culture values are saved first so the finally block can restore them
                // whatever the test does.
                var uiCulture = Thread.CurrentThread.CurrentUICulture;
                var culture = Thread.CurrentThread.CurrentCulture;
                var dictionaryCulture = LocalizeDictionary.Instance.Culture;
                using (var tests = new UiServicesTests())
                {
                    try
                    {
                        // Resets the report designer's localization first, so "English" below can
                        // only come from SetCulture.
                        StiOptions.Localization.LoadDefault();
                        tests.Resolve<ILanguageService>().SetCulture("en-US");

                        Assert.Equal("en-US", LocalizeDictionary.Instance.Culture.Name);
                        Assert.Equal("English", StiOptions.Localization.Language);
                    }
                    finally
                    {
                        StiOptions.Localization.LoadDefault();
                        LocalizeDictionary.Instance.Culture = dictionaryCulture;
                        Thread.CurrentThread.CurrentUICulture = uiCulture;
                        Thread.CurrentThread.CurrentCulture = culture;
                        // The default cultures for new threads are cleared, not restored from
                        // saved values.
                        CultureInfo.DefaultThreadCurrentCulture = null;
                        CultureInfo.DefaultThreadCurrentUICulture = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the reports service a fixed set of views without a database.
        /// </summary>
        private sealed class FixedViews : ISqlViewService
        {
            private readonly ViewDefinition[] _views;

            public FixedViews(params ViewDefinition[] views)
            {
                _views = views;
            }

            /// <summary>
            /// Returns the same array whatever the connection string.
            /// </summary>
            public IList<ViewDefinition> GetViewDefinitions(string connectionString) => _views;
        }

        /// <summary>
        /// Answers No to every question; records each question and message.
        /// </summary>
        private sealed class NoDialogService : IDialogService
        {
            private readonly List<string> _asked;

            public NoDialogService(List<string> asked)
            {
                _asked = asked;
            }

            /// <summary>
            /// Only the title is recorded, and the answer is always No.
            /// </summary>
            public MessageDialogResult ShowYesNoDialog(string title, string message, MessageDialogType type)
            {
                _asked.Add(title);
                return MessageDialogResult.No;
            }

            /// <summary>
            /// A save prompt is recorded under its message, which serves as the title.
            /// </summary>
            public MessageDialogResult ShowSavePrompt(string message = null) => ShowYesNoDialog(message, message, MessageDialogType.Warning);
            /// <summary>
            /// Errors, and through the next two members warnings and infos, are recorded as "title:
            /// message", so any such message also makes _asked non-empty.
            /// </summary>
            public void ShowError(string title, string message) => _asked.Add($"{title}: {message}");
            public void ShowWarning(string title, string message) => ShowError(title, message);
            public void ShowInfo(string title, string message) => ShowError(title, message);
            /// <summary>
            /// No selector or browse dialog is shown; each returns null, false or nothing, as if
            /// cancelled.
            /// </summary>
            public LibraryFile ShowLibrarySelector() => null;
            public void ShowReportExporter(List<ReportInformationFileWrapper> model) { }
            public void ShowReportConfiguration(ReportInformationFileWrapper model) { }
            public void ShowReportPrint(IEnumerable<PrintingReportInformationWrapper> reports) { }
            public bool ShowWinReportDuplicate(ReportInformationFileWrapper report) => false;
            public bool ShowEmailHostConfigurationEditor(MailHostConfigurationWrapper configuration) => false;
            public bool ShowEmailTemplatEditor(MailTemplateWrapper template) => false;
            /// <summary>
            /// The one editor that reports success, so code that opens the mail envelope goes on as
            /// if the user confirmed.
            /// </summary>
            public bool ShowEmailEnvelopEditor(List<MailAttachment> attachments, ReportInformationFile report) => true;
            public void ShowReportBulkEmailer(List<ReportInformationFileWrapper> model) { }
            public void ShowLibraryCreator(LibraryFileWrapper library = null) { }
            public void ShowConnectionStringCreator(ValsanixConnectionWrapper connection) { }
            public string ShowFolderBrowse(string title) => null;
            public string ShowFileOpen(string title, IEnumerable<CommonFileDialogFilter> filters = null) => null;
        }
    }

    /// <summary>
    /// With parallelization disabled, tests in this collection run only when no other collection is
    /// running, as the process-wide culture requires.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class LanguageCollection
    {
        public const string Name = "UI languages";
    }
}
