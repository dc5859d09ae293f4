/*
 * Checks the file-backed configuration, options and library repositories that DataAccessIocModule
 * builds over an application data folder. Each test builds a container with Start over its own
 * temporary folder, works through one repository, disposes the container and then often builds a
 * second container over the same folder to prove that what was saved is read back from disk. The
 * asserted paths show where the files live: Data/configuration.adf, Data/options.adf and the
 * Libraries folder. No state is shared between tests, since each one owns its folder.
 */
using System.IO;
using System.Linq;
using Autofac;
using Valsanix.Report.Common;
using Valsanix.Report.DataAccess;
using Valsanix.Report.DataAccess.Repositories.Files;
using Valsanix.Report.Models;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Xunit;

namespace Valsanix.Report.Tests.DataAccess
{
    public class FileRepositoryTests
    {
        /// <summary>
        /// The folder passed in becomes the application data path of the data access module, so
        /// every path the repositories use is rooted there.
        /// </summary>
        private static IContainer Start(string applicationDataPath)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<CommomIocModule>();
            builder.RegisterModule(new DataAccessIocModule(applicationDataPath));
            return builder.Build();
        }

        [Fact]
        public void Configuration_first_start_gives_defaults_and_a_save_loads_back()
        {
            using (var folder = new TempFolder())
            {
                using (var container = Start(folder.Path))
                {
                    var repository = container.Resolve<IConfigurationDataFileRepository>();
                    Assert.True(repository.IsNew);
                    // Before any save the repository reports IsNew and has written no file: the
                    // defaults exist only in memory, with LibrarySaveFolder derived as the folder
                    // plus "Libraries".
                    Assert.False(File.Exists(Path.Combine(folder.Path, "Data", "configuration.adf")));
                    Assert.Equal(Path.Combine(folder.Path, "Libraries"), repository.Configuration.LibrarySaveFolder);

                    var configuration = repository.Configuration;
                    configuration.ThemeName = "BaseDark";
                    configuration.ShowWizard = false;
                    repository.SaveToFile(configuration);
                }

                // A second container stands for a fresh start of the application: the values can
                // only come from the saved file, so IsNew turns false and the changed ThemeName
                // and ShowWizard are read back.
                using (var container = Start(folder.Path))
                {
                    var repository = container.Resolve<IConfigurationDataFileRepository>();
                    Assert.False(repository.IsNew);
                    Assert.Equal("BaseDark", repository.Configuration.ThemeName);
                    Assert.False(repository.Configuration.ShowWizard);
                }
            }
        }

        [Fact]
        public void Configuration_file_that_does_not_load_gives_the_defaults()
        {
            using (var folder = new TempFolder())
            {
                Directory.CreateDirectory(Path.Combine(folder.Path, "Data"));
                // The file exists but cannot be loaded as a configuration, and the repository
                // falls back to a first start rather than failing.
                File.WriteAllText(Path.Combine(folder.Path, "Data", "configuration.adf"), "<not a configuration");

                using (var container = Start(folder.Path))
                {
                    var repository = container.Resolve<IConfigurationDataFileRepository>();
                    Assert.True(repository.IsNew);
                    // IsNew stays true and the defaults apply, for example the semicolon-separated
                    // schema list "reporting;auditing".
                    Assert.Equal("reporting;auditing", repository.Configuration.ViewsSchemaName);
                }
            }
        }

        [Fact]
        public void Options_defaults_come_from_the_configuration_and_a_save_loads_back()
        {
            using (var folder = new TempFolder())
            {
                using (var container = Start(folder.Path))
                {
                    var repository = container.Resolve<IOptionsDataRepository>();
                    Assert.True(repository.IsNew);
                    Assert.False(File.Exists(Path.Combine(folder.Path, "Data", "options.adf")));
                    // The default library location is the configuration's LibrarySaveFolder, and
                    // the default export type is Pdf.
                    Assert.Equal(Path.Combine(folder.Path, "Libraries"), repository.Options.LibraryOptions.LibraryFolderLocation);
                    Assert.Equal(ExportType.Pdf, repository.Options.GeneralOptions.SelectedExportType);

                    var options = repository.Options;
                    options.ColorSchemeOptions.DefaultAccent = "Red";
                    repository.SaveToFile(options);
                }

                using (var container = Start(folder.Path))
                {
                    var repository = container.Resolve<IOptionsDataRepository>();
                    Assert.False(repository.IsNew);
                    Assert.Equal("Red", repository.Options.ColorSchemeOptions.DefaultAccent);
                }
            }
        }

        [Fact]
        public void Libraries_are_created_replaced_listed_deleted_and_loaded_again()
        {
            using (var folder = new TempFolder())
            {
                using (var container = Start(folder.Path))
                {
                    var repository = container.Resolve<ILibraryDataRepository>();
                    // CreateNew writes the library file at once, yet GetAll stays empty, so only
                    // Add puts a library in the list.
                    var sales = repository.CreateNew("Sales");
                    Assert.True(File.Exists(sales.FileName));
                    Assert.Empty(repository.GetAll());

                    sales.ReportInformations.AddRange(new[]
                    {
                        new ReportInformationFile { Name = "One", GroupName = "North" },
                        new ReportInformationFile { Name = "Two", GroupName = "East" },
                        new ReportInformationFile { Name = "Three", GroupName = "North" },
                        new ReportInformationFile { Name = "Four", GroupName = " " }
                    });
                    repository.Add(sales);
                    var stock = repository.CreateNew("Stock");
                    repository.Add(stock);

                    // Adding a library whose Id is already present replaces it rather than adding
                    // a second one: the count stays 2 and the name becomes "Sales 2026".
                    repository.Add(new LibraryFile { Id = sales.Id, Name = "Sales 2026", Savepath = sales.Savepath, ReportInformations = sales.ReportInformations });

                    Assert.Equal(2, repository.GetAll().Count());
                    // The order of GetLibraryNames is not asserted, so the names are sorted before
                    // they are compared.
                    Assert.Equal(new[] { "Sales 2026", "Stock" }, repository.GetLibraryNames().Select(l => l.Name).OrderBy(n => n));
                    Assert.Equal(new[] { "East", "North" }, repository.GetLibraryGroupsById(sales.Id));
                    // An unknown Id gives null, not an empty sequence.
                    Assert.Null(repository.GetLibraryGroupsById(System.Guid.NewGuid()));

                    // Delete removes both the library file and the in-memory entry.
                    repository.Delete(stock.Id);
                    Assert.False(File.Exists(stock.FileName));
                    Assert.Null(repository.GetById(stock.Id));
                }

                // After the restart only "Sales 2026" remains, with all four reports, so both the
                // replacement and the deletion reached the disk.
                using (var container = Start(folder.Path))
                {
                    var library = container.Resolve<ILibraryDataRepository>().GetAll().Single();
                    Assert.Equal("Sales 2026", library.Name);
                    Assert.Equal(4, library.ReportInformations.Count);
                }
            }
        }

        [Fact]
        public void A_library_with_a_blank_name_is_not_saved()
        {
            using (var folder = new TempFolder())
            using (var container = Start(folder.Path))
            {
                var repository = container.Resolve<ILibraryDataRepository>();
                // A name of only whitespace still gives a library object back, but no file is
                // written for it.
                var library = repository.CreateNew(" ");
                Assert.False(File.Exists(library.FileName));
            }
        }
    }
}
