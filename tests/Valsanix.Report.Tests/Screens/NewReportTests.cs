/*
 * Drives the new-report screen through its view model. A library is made from the screen through
 * the library creator, whose name the harness supplies, and a report is created from the data
 * sources left selected. The library, the stored entry and the template on disk are then checked.
 * The second test shows that blank names and a missing library disable creation, and that a failed
 * save leaves no entry and no id.
 */
using System;
using System.IO;
using System.Linq;
using Stimulsoft.Report;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels;
using Xunit;

namespace Valsanix.Report.Tests.Screens
{
    [Collection(ScreenHarness.Collection)]
    public class NewReportTests
    {
        [Fact]
        public void CreatesAReportFromTheChosenSourcesViewsInALibraryMadeFromTheScreen()
        {
            using (var h = new ScreenHarness())
            {
                // Two sources are registered in the options; both start selected on the screen,
                // since Audit is unticked by hand below.
                var options = h.Resolve<IOptionsDataService>();
                var audit = h.SqlSource("Audit");
                options.Options.DataSourcesOptions.ValsanixConnections.Add(h.SqlSource("Sales"));
                options.Options.DataSourcesOptions.ValsanixConnections.Add(audit);
                var screen = h.Resolve<IReportCreateViewModel>();
                var create = screen.NewReportCreate;
                // With no library yet there is nothing to preselect.
                Assert.Null(create.SelectedLibrary);

                // The library name is set before the click that opens the creator, and the new
                // library becomes the screen's selection.
                h.OnLibraryCreator("Finance");
                Assert.True(ScreenHarness.Click(screen.CreateNewLibraryCommand));
                Assert.Equal("Finance", create.SelectedLibrary.Name);
                create.ReportInformation.Name = "Orders by customer";
                create.DataSources.Single(s => s.Name == "Audit").IsSelected = false;
                Assert.True(ScreenHarness.Click(screen.CreateCommand));

                var library = h.Resolve<ILibraryFileDataService>().GetAll().Single(l => l.Name == "Finance");
                var entry = library.ReportInformations.Single();
                Assert.Equal("Orders by customer", entry.Name);
                Assert.Equal("Sales", entry.ValsanixConnections.Single().Name);
                var template = new StiReport();
                template.Load(entry.SavePath);
                Assert.Equal("Orders by customer", template.ReportName);
                // The template gets the views of the chosen Sales source as data sources, with the
                // relation from Customers to Orders taken over too.
                Assert.Equal(new[] { "Customers", "Orders" }, template.DataSources.Select(d => d.Name).OrderBy(n => n));
                Assert.Contains(template.Dictionary.Relations, r => r.ParentSource.Name == "Customers" && r.ChildSource.Name == "Orders");
                // The sources chosen become the defaults of the next report.
                Assert.False(options.Options.DataSourcesOptions.ValsanixConnections.Single(c => c.Id == audit.Id).IsSelected);
            }
        }

        [Fact]
        public void BlankNamesAreRefusedAndAFailedSaveLeavesNoReport()
        {
            using (var h = new ScreenHarness())
            {
                var screen = h.Resolve<IReportCreateViewModel>();
                // A name of only a space is refused, so no library is stored.
                h.OnLibraryCreator(" ");
                screen.CreateNewLibraryCommand.Execute(null);
                Assert.Empty(h.Resolve<ILibraryFileDataService>().GetAll());
                h.OnLibraryCreator("Finance");
                screen.CreateNewLibraryCommand.Execute(null);
                screen.NewReportCreate.ReportInformation.Name = " ";
                // A report name of only a space keeps Create disabled, as does a null library
                // below.
                Assert.False(screen.CreateCommand.CanExecute(null));

                // A file stands where the report folder goes.
                File.WriteAllText(h.Resolve<ILibraryFileDataService>().GetAll().Single().ReportSavePath, "");
                screen.NewReportCreate.ReportInformation.Name = "Orders";
                var library = screen.NewReportCreate.SelectedLibrary;
                screen.NewReportCreate.SelectedLibrary = null;
                Assert.False(screen.CreateCommand.CanExecute(null));
                screen.NewReportCreate.SelectedLibrary = library;
                Assert.True(ScreenHarness.Click(screen.CreateCommand));
                // The save fails with a single error message rather than an exception.
                Assert.StartsWith("Error: ", h.Said.Single());
                // The id stays Guid.Empty, so a later try starts from a new report, and the
                // library holds no entry.
                Assert.Equal(Guid.Empty, screen.NewReportCreate.ReportInformation.Id);
                Assert.Empty(h.Resolve<ILibraryFileDataService>().GetAll().Single().ReportInformations);
            }
        }
    }
}
