/*
 * Drives the options screen's view model through the harness as a user would and checks what
 * reaches the options file on disk. Windows are answered by OnShow callbacks, and message boxes
 * land in Said. Each test reads the persisted state with Saved, which restarts the program on the
 * same folder. Every object resolved before a restart belongs to the old container, so tests
 * resolve the screen again after calling Saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Valsanix.Report.MahAppExtentions;
using Valsanix.Report.Models;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.OptionModels;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.Tests.Email;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.DialogBoxes;
using Xunit;

namespace Valsanix.Report.Tests.Screens
{
    /// <summary>
    /// Screen tests share one harness collection, so they never run alongside each other.
    /// </summary>
    [Collection(ScreenHarness.Collection)]
    public class OptionsTests
    {
        /// <summary>
        /// Reads the options as a freshly started program would see them. Only what the options
        /// data service wrote to the folder survives the restart, so unsaved edits on earlier
        /// screens are not part of the result.
        /// </summary>
        private static Options Saved(ScreenHarness h)
        {
            h.Start();
            return h.Resolve<IOptionsDataService>().Options;
        }

        [Fact]
        public void LanguageThemeAccentAndExportTypeAreAppliedToTheOptionsFileOrRejected()
        {
            using (var h = new ScreenHarness())
            {
                var screen = h.Resolve<IOptionsViewModel>();
                // The culture is fixed to en-US so the check on CurrentUICulture after applying
                // does not depend on the machine's culture.
                var colours = screen.Options.ColorSchemeOptions;
                var culture = screen.Options.GeneralOptions.CultureInformation;
                culture.SelectedCulture = culture.Cultures.Single(c => c.Name == "en-US");
                // Picks the first theme and accent that differ from the defaults, so a saved value
                // that equals them proves a change was stored. First throws if the list holds only
                // the default.
                var theme = colours.AppThemes.First(t => t.Name != colours.DefaultTheme).Name;
                var accent = colours.AccentColors.First(a => a.Name != colours.DefaultAccent).Name;
                // The command takes the theme or accent item itself as its parameter. Theme and
                // accent are set by two separate clicks.
                ScreenHarness.Click(screen.SetLookAndFeelCommand, colours.AppThemes.Single(t => t.Name == theme));
                ScreenHarness.Click(screen.SetLookAndFeelCommand, colours.AccentColors.Single(a => a.Name == accent));
                screen.Options.GeneralOptions.SelectedExportType = ExportType.Template;
                // The accent is already live before any apply, so look and feel changes take
                // effect at once and apply only stores them.
                Assert.Equal(accent, h.Resolve<IThemeRepository>().CurrentAccentData.Name);

                // Apply both switches the UI culture and writes the file; the next lines check
                // each effect separately.
                ScreenHarness.Click(screen.ApplyChangesCommand);
                Assert.Equal("en-US", CultureInfo.CurrentUICulture.Name);
                var saved = Saved(h);
                Assert.Equal(new[] { "en-US", theme, accent },
                    new[] { saved.GeneralOptions.CultureInformation.Name, saved.ColorSchemeOptions.DefaultTheme, saved.ColorSchemeOptions.DefaultAccent });
                Assert.Equal(ExportType.Template, saved.GeneralOptions.SelectedExportType);

                // A fresh screen from the restarted container; its accent defaults are the ones
                // saved above.
                screen = h.Resolve<IOptionsViewModel>();
                ScreenHarness.Click(screen.SetLookAndFeelCommand, screen.Options.ColorSchemeOptions.AccentColors.First(a => a.Name != accent));
                // Reject must restore both the options value and the live accent in the theme
                // repository, and must leave nothing pending, which NeedSaving reports.
                ScreenHarness.Click(screen.RejectChangesCommand);
                Assert.Equal(accent, screen.Options.ColorSchemeOptions.DefaultAccent);
                Assert.Equal(accent, h.Resolve<IThemeRepository>().CurrentAccentData.Name);
                Assert.False(screen.NeedSaving);
            }
        }

        [Fact]
        public void DataSourceIsBrowsedAndTestedOnTheServerThenAddedEditedAndDeleted()
        {
            using (var h = new ScreenHarness())
            {
                // Starts the harness's SQL server on first use; the source gives the server
                // address and login the connection window types in.
                var source = h.SqlSource("Sales db");
                var screen = h.Resolve<IOptionsViewModel>();
                List<string> databases = null;
                // The callback plays the whole connection window: browse, pick, validate, select.
                // Returning true makes the window report success.
                h.OnShow<IWinConnectionStringCreate>(o =>
                {
                    var creator = (IConnectionStringCreateViewModel)o;
                    var settings = creator.ConnectionSettings;
                    settings.Name = source.Name;
                    settings.SelectedConnectionType = settings.ConnectionTypes.Single(t => t.ConnectionType == ReportSqlConnectionType.Other);
                    settings.Server = source.Server;
                    settings.UserName = source.UserName;
                    settings.Password = source.Password;
                    // Browsing loads the server's database list in the background; WaitFor polls
                    // until loading stops before the list is read.
                    ScreenHarness.Click(creator.DatabaseBrowseCommand);
                    ScreenHarness.WaitFor(() => !creator.CurrentListLoading);
                    databases = creator.CurrentList;
                    // The selected item is applied only through CurrentListSelectedCommand;
                    // setting it alone does not fill in the database.
                    creator.CurrentListSelectedItem = "MultiMax";
                    ScreenHarness.Click(creator.CurrentListSelectedCommand);
                    ScreenHarness.Click(creator.ValidateCommand);
                    // Select only becomes enabled once validation has passed, so waiting on its
                    // CanExecute waits for the background test to succeed.
                    ScreenHarness.WaitFor(() => creator.SelectCommand.CanExecute(null));
                    ScreenHarness.Click(creator.SelectCommand);
                    return true;
                });
                // The window opens from this click, and the callback above runs inside it before
                // the click returns.
                ScreenHarness.Click(screen.CreateDataSourceCommand);
                Assert.Equal(new[] { "MultiMax" }, databases);
                // Single also checks that exactly one connection was added.
                var id = screen.Options.DataSourcesOptions.ValsanixConnections.Single().Id;
                Assert.NotEqual(Guid.Empty, id);

                // The assignment's value is the string "Sales", which is not a bool?, so Answer
                // gives the window a null result. The test still expects the rename stored.
                h.OnShow<IWinConnectionStringCreate>(o => ((IConnectionStringCreateViewModel)o).ConnectionSettings.Name = "Sales");
                ScreenHarness.Click(screen.EditDatasourceCommand, id);
                // Saved restarts the program, so the rename must have reached the file without
                // ApplyChangesCommand.
                var saved = Saved(h).DataSourcesOptions.ValsanixConnections.Single();
                Assert.Equal(new[] { "Sales", "MultiMax", source.Server }, new[] { saved.Name, saved.Database, saved.Server });

                screen = h.Resolve<IOptionsViewModel>();
                ScreenHarness.Click(screen.DeleteDatasourceCommand, id);
                ScreenHarness.Click(screen.ApplyChangesCommand);
                Assert.Empty(Saved(h).DataSourcesOptions.ValsanixConnections);
            }
        }

        [Fact]
        public void ConnectionTestReportsAFailedLoginCanBeCancelledAndADataSourceInUseIsKept()
        {
            using (var h = new ScreenHarness())
            {
                // Port 0 lets the system pick a free port. The listener is started but never
                // accepts or replies, so a validation against it waits until cancelled.
                var silent = new TcpListener(IPAddress.Loopback, 0);
                silent.Start();
                try
                {
                    var source = h.SqlSource("Main");
                    // Added straight to the data service's options, bypassing the screen.
                    h.Resolve<IOptionsDataService>().Options.DataSourcesOptions.ValsanixConnections.Add(source);
                    // The library uses this source, which later makes the source in use and not
                    // deletable.
                    LibrariesViewerTests.Library(h, "Sales", source, "North");
                    // The creator is loaded directly, without a window, with the same server and
                    // login but a database the server does not list.
                    var creator = h.Resolve<IConnectionStringCreateViewModel>();
                    creator.Load(new ValsanixConnectionWrapper(new ValsanixConnection
                    {
                        Name = "Other", ConnectionType = ReportSqlConnectionType.Other, Server = source.Server, Database = "Nowhere",
                        UserName = "report", Password = "secret"
                    }));

                    ScreenHarness.Click(creator.ValidateCommand);
                    // Cancel is only enabled while validation runs, so its turning off marks the
                    // end of the background test.
                    ScreenHarness.WaitFor(() => !creator.CancelValidateCommand.CanExecute(null));
                    Assert.False(creator.SelectCommand.CanExecute(null));
                    // Exactly one message box, and its text names the failing database.
                    Assert.Contains("Nowhere", h.Said.Single());

                    // Points the connection at the silent listener using the server,port form.
                    creator.ConnectionSettings.Server = $"127.0.0.1,{((IPEndPoint)silent.LocalEndpoint).Port}";
                    ScreenHarness.Click(creator.ValidateCommand);
                    // Right after the click validation is still running, which shows it runs in
                    // the background and can be cancelled.
                    Assert.True(creator.IsValidating);
                    ScreenHarness.Click(creator.CancelValidateCommand);
                    ScreenHarness.WaitFor(() => !creator.CancelValidateCommand.CanExecute(null));
                    Assert.False(creator.IsValidating);
                    Assert.False(creator.SelectCommand.CanExecute(null));
                    // The cancel added no message box; the only entry is still the earlier
                    // failure.
                    Assert.Single(h.Said);

                    var screen = h.Resolve<IOptionsViewModel>();
                    // Deleting a source that a library uses is refused. The connection stays and
                    // an Error box is shown.
                    ScreenHarness.Click(screen.DeleteDatasourceCommand, source.Id);
                    Assert.Single(screen.Options.DataSourcesOptions.ValsanixConnections);
                    Assert.StartsWith("Error", h.Said.Last());
                }
                finally
                {
                    silent.Stop();
                }
            }
        }

        [Fact]
        public void MailHostIsAddedOnlyOnceItPassesItsTestOnTheSinkThenEditedAndDeleted()
        {
            using (var h = new ScreenHarness())
            using (var sink = new SmtpSink(5242880))
            {
                var screen = h.Resolve<IOptionsViewModel>();
                // The first round uses a port where the send test is expected to fail.
                var port = SmtpSink.ClosedPort();
                var passed = new List<bool>();
                // The lambda captures the variable port, not its value, so setting port to the
                // sink's port later changes every window that follows.
                Func<object, object> test = o =>
                {
                    var editor = (IMailHostConfigurationViewModel)o;
                    var host = editor.MailHostConfiguration;
                    // A new host's name is null and becomes "Sink"; an existing host being edited
                    // already has a name and becomes "Relay".
                    host.Name = host.Name == null ? "Sink" : "Relay";
                    host.Host = "127.0.0.1";
                    host.Port = port;
                    host.From = "reports@example.org";
                    host.DefaultRecipient = "boss@example.org";
                    ScreenHarness.Click(editor.TestCommand);
                    ScreenHarness.WaitFor(() => editor.IsValidated);
                    // Click reports whether Save was enabled, so passed records whether the test
                    // let the host be saved.
                    passed.Add(ScreenHarness.Click(editor.SaveCommand));
                    // When Save was refused the window is closed instead, and nothing is added.
                    if (!passed.Last())
                        ScreenHarness.Click(editor.CloseCommand);
                    // The window's bool result is the editor's cancelled flag.
                    return editor.IsCancelled;
                };
                h.OnShow<IWinMailHostConfigurationEditor>(test);
                ScreenHarness.Click(screen.CreateMailHostCommand);
                // The failed round added no host.
                Assert.Empty(screen.Options.EmailHostOptions.MailHostConfigurations);

                port = sink.Port;
                ScreenHarness.Click(screen.CreateMailHostCommand);
                ScreenHarness.Click(screen.CreateMailHostCommand);
                var hosts = screen.Options.EmailHostOptions.MailHostConfigurations.ToList();
                // The second host's MaxSize equals the size the sink was built with, so the size
                // comes from the server during the test.
                Assert.Equal(5242880, hosts[1].MaxSize);
                // Each of the two successful tests sends one message to the sink; delivery may
                // finish after the click returns.
                ScreenHarness.WaitFor(() => sink.Messages.Count == 2);
                Assert.Contains("boss@example.org", sink.Messages[0].Recipients.Single());

                ScreenHarness.Click(screen.EditMailHostCommand, hosts[1].Id);
                // false for the failed round, then true for the two creations and the edit.
                Assert.Equal(new[] { false, true, true, true }, passed);
                // The edit renamed the second host, and both hosts reached the file without an
                // apply.
                Assert.Equal(new[] { "Sink", "Relay" }, Saved(h).EmailHostOptions.MailHostConfigurations.Select(c => c.Name));

                screen = h.Resolve<IOptionsViewModel>();
                ScreenHarness.Click(screen.DeleteMailHostCommand, hosts[0].Id);
                ScreenHarness.Click(screen.ApplyChangesCommand);
                Assert.Equal("Relay", Saved(h).EmailHostOptions.MailHostConfigurations.Single().Name);
            }
        }

        [Fact]
        public void MailTemplateNeedsAHostIsAddedForItAndEditedAndKeepsItsHostFromDeletion()
        {
            using (var h = new ScreenHarness())
            {
                // Cast to the concrete view model.
                var screen = (OptionsViewModel)h.Resolve<IOptionsViewModel>();
                // With no mail host configured, a template cannot be created.
                Assert.False(screen.CreateMailTemplateCommand.CanExecute(null));
                var host = new MailHostConfigurationWrapper(new MailHostConfiguration
                {
                    Id = Guid.NewGuid(), Name = "Sink", Host = "127.0.0.1", Port = 25, From = "reports@example.org"
                });
                // The host is added to the screen's in-memory options only; after the restart
                // below it is still on file, so saving the template also stored it.
                screen.Options.EmailHostOptions.MailHostConfigurations.Add(host);
                h.OnShow<IWinMailTemplateEditor>(o =>
                {
                    var editor = (IMailTemplateEditorViewModel)o;
                    // A host list cleared by its box leaves the template's host in place.
                    editor.MailTemplateCreate.SelectedMailHostConfiguration = null;
                    var template = editor.MailTemplateCreate.MailTemplate;
                    // A new template's name is null and becomes "Monthly"; on edit it becomes
                    // "Quarterly".
                    template.Name = template.Name == null ? "Monthly" : "Quarterly";
                    template.MailMessage.Subject = "Sales";
                    template.MailMessage.Recipients.Add(new MailRecipientWrapper(new MailRecipient { Id = Guid.NewGuid(), Email = "boss@example.org" }));
                    ScreenHarness.Click(editor.SaveCommand);
                    return editor.IsCancelled;
                });

                ScreenHarness.Click(screen.CreateMailTemplateCommand);
                var added = screen.Options.EmailHostOptions.MailTemplates.Single();
                // The template got the only host even though the editor cleared its host
                // selection.
                Assert.Equal(host.Id, added.MailHostConfigurationId);
                ScreenHarness.Click(screen.EditMailTemplateCommand, added.Id);
                // A host used by a template cannot be deleted; one Error box is shown and the host
                // stays.
                ScreenHarness.Click(screen.DeleteMailHostCommand, host.Id);
                Assert.StartsWith("Error", h.Said.Single());

                var saved = Saved(h).EmailHostOptions;
                Assert.Equal(host.Id, saved.MailHostConfigurations.Single().Id);
                var template2 = saved.MailTemplates.Single();
                Assert.Equal(new[] { "Quarterly", "Sales" }, new[] { template2.Name, template2.MailMessage.Subject });
                Assert.Equal(host.Id, template2.MailHostConfigurationId);
            }
        }

        [Fact]
        public void LibraryIsAddedEditedAndDeletedAndTheLibrariesScreenFollows()
        {
            using (var h = new ScreenHarness())
            {
                // A library built by the shared library helper. The test expects its deletion to
                // be refused.
                var full = LibrariesViewerTests.Library(h, "Full", null, "North");
                // The main menu opens the libraries screen before the options.
                var viewer = h.Resolve<ILibrariesViewerViewModel>();
                var screen = h.Resolve<IOptionsViewModel>();
                // Refused with exactly one Error box.
                ScreenHarness.Click(screen.DeleteLibraryCommand, full.Id);
                Assert.StartsWith("Error", h.Said.Single());

                // Each creator window afterwards types this name and saves.
                h.OnLibraryCreator("Sales");
                ScreenHarness.Click(screen.CreateLibraryCommand);
                var added = screen.Options.LibraryOptions.Libraries.Single(l => l.Id != full.Id);
                // Creating a library writes its file at once, before any apply.
                Assert.True(File.Exists(added.Model.FileName));
                // The libraries screen, resolved earlier, already lists the new library without
                // being reloaded.
                Assert.Equal(new[] { "Full", "Sales" }, viewer.LibraryWrappers.Select(l => l.Name).OrderBy(n => n));

                h.OnLibraryCreator("Stock");
                ScreenHarness.Click(screen.EditLibraryCommand, added.Id);
                // The rename reaches the libraries screen's wrapper for the same id.
                Assert.Equal("Stock", viewer.LibraryWrappers.Single(l => l.Id == added.Id).Name);

                ScreenHarness.Click(screen.DeleteLibraryCommand, added.Id);
                // The delete takes effect on apply: the file is removed and the libraries screen
                // drops the entry.
                ScreenHarness.Click(screen.ApplyChangesCommand);
                Assert.False(File.Exists(added.Model.FileName));
                Assert.Equal("Full", viewer.LibraryWrappers.Single().Name);
                // A restart proves the deletion was stored and not only shown.
                h.Start();
                Assert.Equal("Full", h.Resolve<ILibraryFileDataService>().GetAll().Single().Name);
            }
        }
    }
}
