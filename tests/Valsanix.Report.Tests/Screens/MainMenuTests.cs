/*
 * Checks each main menu entry by clicking it through the harness and looking at the screen it puts
 * into the menu's transition control, or at the events it raises on the Prism aggregator.
 * Subscribed handlers append to one list, so the final assertion checks the order of the events as
 * well as which ones were raised. New report needs a library to exist, Save needs
 * ReportNeedSaving, and the designer entries need IsDesignerOpened.
 */
using System.Collections.Generic;
using Prism.Events;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.Base;
using Xunit;

namespace Valsanix.Report.Tests.Screens
{
    [Collection(ScreenHarness.Collection)]
    public class MainMenuTests
    {
        [Fact]
        public void EachEntryShowsItsScreenOrRaisesItsEventAndNewReportWaitsForALibrary()
        {
            using (var h = new ScreenHarness())
            {
                // The designer event's own payload is recorded, so the list shows which designer
                // entry raised it.
                var raised = new List<object>();
                var events = h.Resolve<IEventAggregator>();
                events.GetEvent<SaveReportEvent>().Subscribe(e => raised.Add("save"));
                events.GetEvent<CloseMainMenuEvent>().Subscribe(e => raised.Add("close"));
                events.GetEvent<ShowDesignerSubEvent>().Subscribe(e => raised.Add(e));
                events.GetEvent<CloseApplicationEvent>().Subscribe(e => raised.Add("exit"));
                var menu = h.Resolve<IMainMenuViewModel>();

                // Disabled until a library exists; making one enables it without any other step.
                Assert.False(menu.NewMenuCommand.CanExecute(null));
                h.NewLibrary("Finance");
                Assert.True(ScreenHarness.Click(menu.NewMenuCommand));
                Assert.IsAssignableFrom<IReportCreateViewModel>(Assert.IsType<NewReportView>(menu.CurrentMenuTransitionControl).DataContext);
                Assert.True(ScreenHarness.Click(menu.ViewLibraryCommand));
                var libraries = Assert.IsType<LibrariesView>(menu.CurrentMenuTransitionControl);
                Assert.IsAssignableFrom<ILibrariesViewerViewModel>(libraries.DataContext);
                Assert.True(ScreenHarness.Click(menu.ImportCommand));
                Assert.IsAssignableFrom<IReportImportViewModel>(Assert.IsType<ImportView>(menu.CurrentMenuTransitionControl).DataContext);
                Assert.True(ScreenHarness.Click(menu.OptionsCommand));
                Assert.IsAssignableFrom<IOptionsViewModel>(Assert.IsType<OptionsView>(menu.CurrentMenuTransitionControl).DataContext);
                // The library screen is kept with its state; the others are built anew.
                Assert.True(ScreenHarness.Click(menu.ViewLibraryCommand));
                // The same control instance comes back, unlike the create, import and options
                // screens.
                Assert.Same(libraries, menu.CurrentMenuTransitionControl);

                Assert.False(menu.SaveCommand.CanExecute(null));
                Assert.False(menu.DesignerOptionsCommand.CanExecute(null));
                menu.ReportNeedSaving = true;
                menu.IsDesignerOpened = true;
                Assert.True(ScreenHarness.Click(menu.SaveCommand));
                Assert.True(ScreenHarness.Click(menu.DesignerOptionsCommand));
                Assert.True(ScreenHarness.Click(menu.DesignerReportSetupCommand));
                Assert.True(ScreenHarness.Click(menu.DesignerReportCheckerCommand));
                Assert.True(ScreenHarness.Click(menu.ExitCommand));
                // Opening screens raises none of these events. Save raises its save event before
                // closing the menu, while each designer entry closes the menu first and then
                // raises its designer event.
                Assert.Equal(new object[]
                {
                    "save", "close", "close", DesignerEventType.Options, "close", DesignerEventType.ReportSetup,
                    "close", DesignerEventType.ReprtChecker, "exit"
                }, raised);
            }
        }
    }
}
