/*
 * Runs the first-run wizard from start to finish and checks what a restart reads back. The main
 * view model opens on the wizard. Each page edits the same options object, and the harness answers
 * the connection window and the library creator. Closing the wizard shows the main menu and saves
 * the options. h.Start then starts again, and the saved options, libraries and configuration are
 * read back. A second test covers the rule that the repository setting needs a connection while it
 * is switched on.
 */
using System.Linq;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.DialogBoxes;
using Xunit;

namespace Valsanix.Report.Tests.Screens
{
    [Collection(ScreenHarness.Collection)]
    public class FirstRunTests
    {
        [Fact]
        public void TheWizardOfAFirstRunSavesItsChoicesAndTheNextStartOpensTheMenu()
        {
            using (var h = new ScreenHarness())
            {
                var main = h.Resolve<IMainViewModel>();
                // With no saved configuration, the main window opens on the wizard.
                var wizard = (IWizardViewModel)Assert.IsType<WizardView>(main.CurrentTransitionControl).DataContext;
                var options = wizard.Options;
                // Next goes on to the page given, which edits the wizard's options.
                void Next<TPage>()
                {
                    Assert.True(ScreenHarness.Click(wizard.NextWizardCommand));
                    Assert.IsType<TPage>(wizard.CurrentWizardControl);
                    Assert.Same(options, wizard.CurrentWizardControl.DataContext);
                }

                Assert.IsType<LanguagePage>(wizard.CurrentWizardControl);
                var culture = options.GeneralOptions.CultureInformation;
                culture.SelectedCulture = culture.Cultures.Single(c => c.Name == "en-US");
                Next<ThemePage>();
                var theme = options.ColorSchemeOptions.AppThemes.Single(t => t.Name == "BaseDark");
                wizard.SetLookAndFeelCommand.Execute(theme);

                // The user fills in the connection window, tests the connection and picks it.
                var sql = h.SqlSource("Sales");
                h.OnShow<IWinConnectionStringCreate>(window =>
                {
                    var dialog = (IConnectionStringCreateViewModel)window;
                    var connection = dialog.ConnectionSettings;
                    // A new data source is named and given a type; the repository's database,
                    // emptied on opening, is typed in.
                    if (connection.ShowConnectionTypes)
                    {
                        connection.Name = "Sales";
                        connection.SelectedConnectionType = connection.ConnectionTypes.Single(t => t.ConnectionType == ReportSqlConnectionType.Valsanix);
                    }
                    else
                        connection.Database = sql.Database;
                    connection.Server = sql.Server;
                    connection.UserName = sql.UserName;
                    connection.Password = sql.Password;
                    Assert.True(ScreenHarness.Click(dialog.ValidateCommand));
                    ScreenHarness.WaitFor(() => dialog.IsValid);
                    // The handler's result is whether Select ran, which the harness passes back as
                    // the window's outcome.
                    return ScreenHarness.Click(dialog.SelectCommand);
                });
                Next<DataSourcePage>();
                wizard.CreateDataSourceCommand.Execute(null);
                // Answers the library creator with the name "Finance".
                h.OnLibraryCreator("Finance");
                Next<LibraryPage>();
                wizard.CreateLibraryCommand.Execute(null);
                Next<OtherPage>();
                options.GeneralOptions.SymmertyRepository.IsUsed = true;
                wizard.ChangeValsanixRepositoryConnection.Execute(null);
                Next<FinishedPage>();
                // The finished page is the last one, so Next is disabled there.
                Assert.False(wizard.NextWizardCommand.CanExecute(null));

                Assert.True(ScreenHarness.Click(wizard.CloseWizardCommand));
                Assert.IsType<MainMenuView>(main.CurrentTransitionControl);

                // Starts again from what was saved; the main window now opens on the main menu
                // instead of the wizard.
                h.Start();
                Assert.IsType<MainMenuView>(h.Resolve<IMainViewModel>().CurrentTransitionControl);
                var saved = h.Resolve<IOptionsDataService>().Options;
                Assert.Equal("en-US", saved.GeneralOptions.CultureInformation.Name);
                Assert.Equal(theme.Name, saved.ColorSchemeOptions.DefaultTheme);
                Assert.Equal(sql.Server, saved.DataSourcesOptions.ValsanixConnections.Single(c => c.Name == "Sales").Server);
                Assert.Equal(sql.Server, saved.GeneralOptions.SymmertyRepository.Server);
                Assert.Contains(h.Resolve<ILibraryFileDataService>().GetAll(), l => l.Name == "Finance");
                // Closing the wizard switches it off for later starts.
                Assert.False(h.Resolve<IConfigurationDataFileService>().Configuration.ShowWizard);
            }
        }

        [Fact]
        public void ARepositoryLeftOffKeepsNoConnectionAndARepositoryOnNeedsOne()
        {
            using (var h = new ScreenHarness())
            {
                var wizard = h.Resolve<IWizardViewModel>();
                var repository = wizard.Options.GeneralOptions.SymmertyRepository;
                repository.IsUsed = true;
                // With the repository switched on and no connection string, the wizard cannot be
                // closed.
                Assert.False(wizard.CloseWizardCommand.CanExecute(null));

                repository.ConnectionString = h.SqlSource("Repository").GetConnectionString();
                repository.IsUsed = false;
                Assert.True(ScreenHarness.Click(wizard.CloseWizardCommand));
                // With the repository switched off, the connection string is dropped on saving
                // even though one was set.
                Assert.Null(h.Resolve<IOptionsDataService>().Options.GeneralOptions.SymmertyRepository.ConnectionString);
            }
        }
    }
}
