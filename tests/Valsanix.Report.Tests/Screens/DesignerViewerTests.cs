/*
 * Drives the Stimulsoft designer and viewer through their view models inside a ScreenHarness. The
 * harness supplies libraries, reports on disk, messages said to the user (Said), windows shown
 * (Shown), prompt answers and event raising. Tests load templates, raise the designer's or
 * viewer's own events by name, and publish Prism events such as SaveReportEvent and
 * PreviewReportEvent. The results are then checked in the saved template files, the library data
 * service and the main window's title. Tests in the ScreenHarness collection are not run in
 * parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prism.Events;
using Stimulsoft.Report;
using Stimulsoft.Report.Design;
using Stimulsoft.Report.Events;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.Tests.Email;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.Views.DialogBoxes;
using Xunit;

namespace Valsanix.Report.Tests.Screens
{
    /// <summary>
    /// The designer view's interface names a WPF control, so no double loads under Mono: the
    /// designer is driven through its view model, as its view does.
    /// </summary>
    [Collection(ScreenHarness.Collection)]
    public class DesignerViewerTests
    {
        /// <summary>
        /// Reads a template back from disk so a test can see what was really saved, not just what
        /// is in memory.
        /// </summary>
        private static string SavedName(string path)
        {
            var template = new StiReport();
            template.Load(path);
            return template.ReportName;
        }

        [Fact]
        public void TheDesignersSaveWritesTheTemplateAndUpdatesTheLibraryEntry()
        {
            using (var h = new ScreenHarness())
            {
                var report = h.NewReport(h.NewLibrary("Finance"), "Stock");
                var main = h.Resolve<IMainViewModel>();
                var designer = h.Resolve<IStimulsoftReportDesignerViewModel>();
                // Load returns a task of bool; Result blocks until loading finishes. True means
                // the template loaded.
                Assert.True(designer.Load(report).Result);
                Assert.Equal("Stock", designer.Report.ReportName);
                Assert.EndsWith(" - Stock", main.Title);

                // The user renames the report and presses the designer's save.
                designer.Report.ReportName = "Stock levels";
                // The designer only treats the report as changed when IsModified is set.
                designer.Report.IsModified = true;
                var save = new StiSavingObjectEventArgs();
                // Raises the designer's save event the way the save button would; the handler
                // marks the arguments as Processed.
                ScreenHarness.Raise("SavingReportInDesigner", designer.Report, save);

                Assert.True(save.Processed);
                var entry = h.Resolve<ILibraryFileDataService>().GetById(report.LibraryId).ReportInformations.Single();
                Assert.Equal("Stock levels", entry.Name);
                // The new name reaches both the library entry and the template file, and no
                // message is said to the user.
                Assert.Equal("Stock levels", SavedName(entry.SavePath));
                Assert.EndsWith(" - Stock levels", main.Title);
                Assert.Empty(h.Said);

                // The menu's save saves once however many templates were loaded, and no more once
                // the designer is closed.
                var toasts = new List<ToastInformation>();
                var events = h.Resolve<IEventAggregator>();
                events.GetEvent<ToastEvent>().Subscribe(toasts.Add);
                // A second template is loaded so the menu's save can be shown to save once, not
                // once per loaded template.
                Assert.True(designer.Load(h.NewReport(h.NewLibrary("Stock"), "Orders")).Result);
                events.GetEvent<SaveReportEvent>().Publish(true);
                Assert.Single(toasts);
                designer.Dispose();
                events.GetEvent<SaveReportEvent>().Publish(true);
                // After Dispose the designer no longer answers SaveReportEvent, so no second toast
                // appears.
                Assert.Single(toasts);
            }
        }

        [Fact]
        public void ATemplateThatFailedToLoadLoadsOnceMendedAndTheViewerKeepsTheReportItShows()
        {
            using (var h = new ScreenHarness())
            {
                var library = h.NewLibrary("Finance");
                var shown = h.NewReport(library, "Stock");
                var broken = h.NewReport(library, "Orders");
                // The good template text is kept so it can be written back later.
                var template = File.ReadAllText(broken.SavePath);
                File.WriteAllText(broken.SavePath, "not a template");

                var designer = h.Resolve<IStimulsoftReportDesignerViewModel>();
                Assert.False(designer.Load(broken).Result);
                var viewer = h.Resolve<IStimulsoftReportViewerViewModel>();
                Assert.True(viewer.Load(shown).Result);
                Assert.False(viewer.Load(broken).Result);
                // A failed load leaves the viewer on the report it was already showing.
                Assert.Equal(shown.Id, viewer.ReportInformationFile.Id);
                // One message for each failed load: the designer's and the viewer's.
                Assert.Equal(2, h.Said.Count);

                File.WriteAllText(broken.SavePath, template);
                // The same report loads once the file is mended, so a failure does not stick to
                // the report.
                Assert.True(designer.Load(broken).Result);
                Assert.True(viewer.Load(broken).Result);
            }
        }

        [Fact]
        public void AViewerCoveredByTheMenuIsReleasedWhenAnotherReportIsShown()
        {
            using (var h = new ScreenHarness())
            {
                var library = h.NewLibrary("Finance");
                var main = h.Resolve<IMainViewModel>();
                var preview = h.Resolve<IEventAggregator>().GetEvent<PreviewReportEvent>();
                preview.Publish(h.NewReport(library, "Stock"));
                var first = (IStimulsoftReportViewerViewModel)main.CurrentTransitionControl.DataContext;
                // Showing a preview loads the report asynchronously, so the test waits for it.
                ScreenHarness.WaitFor(() => first.Report != null);

                ScreenHarness.Click(main.OpenMenuCommand);
                preview.Publish(h.NewReport(library, "Orders"));
                var second = (IStimulsoftReportViewerViewModel)main.CurrentTransitionControl.DataContext;
                ScreenHarness.WaitFor(() => second.Report != null);
                Assert.Equal("Orders", second.Report.ReportName);
                // Showing a second report releases the first viewer's report, even though the menu
                // was opened over it.
                Assert.Null(first.Report);
            }
        }

        [Fact]
        public void LeavingTheDesignerWithChangesAsksToSaveWhileTheMenusSaveDoesNot()
        {
            using (var h = new ScreenHarness())
            {
                var report = h.NewReport(h.NewLibrary("Finance"), "Stock");
                var designer = h.Resolve<IStimulsoftReportDesignerViewModel>();
                designer.Load(report).Wait();
                Assert.False(designer.NeedSaving);
                designer.Report.ReportName = "Kept out";
                designer.Report.IsModified = true;
                Assert.True(designer.NeedSaving);

                // When the prompt is answered No, the file keeps its old name and only the prompt
                // text, which names the report, is said.
                h.SavePrompt = MessageDialogResult.No;
                designer.Save();
                Assert.Contains("Kept out", h.Said.Single());
                Assert.Equal("Stock", SavedName(report.SavePath));
                h.SavePrompt = MessageDialogResult.Yes;
                designer.Save();
                Assert.Equal("Kept out", SavedName(report.SavePath));

                designer.Report.ReportName = "Saved from the menu";
                designer.Report.IsModified = true;
                h.Resolve<IEventAggregator>().GetEvent<SaveReportEvent>().Publish(true);
                Assert.False(designer.NeedSaving);
                Assert.Equal("Saved from the menu", SavedName(report.SavePath));
                // The two prompts from the two Save calls account for both messages; the menu's
                // save adds none.
                Assert.Equal(2, h.Said.Count);
            }
        }

        [Fact]
        public void TheViewersExportGoesThroughTheEnvelopeEditorToTheMailServer()
        {
            using (var sink = new SmtpSink(1000000))
            using (var h = new ScreenHarness())
            {
                var report = h.NewReport(h.NewLibrary("Finance"), "Stock");
                var main = h.Resolve<IMainViewModel>();
                h.Resolve<IEventAggregator>().GetEvent<PreviewReportEvent>().Publish(report);
                var viewer = (IStimulsoftReportViewerViewModel)Assert.IsType<ViewerView>(main.CurrentTransitionControl).DataContext;
                ScreenHarness.WaitFor(() => viewer.Report != null);
                // The viewer's e-mail button: export, then hand the file on.
                var file = Path.Combine(h.Folder.Path, "Stock.pdf");
                // Exports the PDF that the e-mail event hands on, as the viewer's button does
                // before raising it.
                viewer.Report.ExportDocument(StiExportFormat.Pdf, file);
                // The handler fills in the envelope window when it is shown, presses Send, and
                // waits until the envelope is no longer cancelled.
                h.OnShow<IWinMailEnvelopEditor>(window =>
                {
                    var envelope = (IMailEnvelopCreateViewModel)window;
                    var message = envelope.MailEnvelopCreateWrapper.MailMessage;
                    message.Subject = "Stock";
                    message.Body = "The stock report is attached.";
                    message.Recipients.Add(new MailRecipientWrapper(new MailRecipient { Email = "ann@example.org" }));
                    Assert.True(ScreenHarness.Click(envelope.SendCommand));
                    ScreenHarness.WaitFor(() => !envelope.IsCancelled);
                    return true;
                });

                // With no mail host configured, an error is said and no envelope window is shown.
                ScreenHarness.Raise("SendEMailProcess", viewer.Report, new StiSendEMailEventArgs(file));
                Assert.StartsWith("Error: ", h.Said.Single());
                Assert.Empty(h.Shown);

                // Points a mail host configuration at the local SMTP sink so the send can be
                // checked.
                h.Resolve<IOptionsDataService>().Options.EmailHostOptions.MailHostConfigurations.Add(new MailHostConfiguration
                {
                    Id = Guid.NewGuid(), Name = "sink", Host = "127.0.0.1", Port = sink.Port, From = "reports@example.org"
                });
                var send = new StiSendEMailEventArgs(file);
                ScreenHarness.Raise("SendEMailProcess", viewer.Report, send);
                // CallStandardHandler is false, so Stimulsoft's own e-mail handling is skipped
                // after the program has sent the mail.
                Assert.False(send.CallStandardHandler);
                var mail = Assert.Single(sink.Messages);
                Assert.Contains("ann@example.org", mail.Recipients.Single());
                Assert.Contains("Stock.pdf", mail.Data);
            }
        }
    }
}
