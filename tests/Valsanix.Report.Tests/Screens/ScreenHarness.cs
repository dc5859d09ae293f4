/*
 * Builds the program's object graph on a temporary data folder, with view doubles in place of the
 * WPF views. Message boxes and pickers go to TestDialogService, which records them in Said and
 * answers from the harness's properties. Requests to open windows pass on to the program's own
 * dialog service, whose windows resolve to DialogWindows, and DialogWindows asks the harness for
 * the callback set with OnShow. Start can run again on the same folder to act as a restart, and
 * Dispose restores the thread and localization cultures that were current when the harness was
 * made.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Autofac;
using Microsoft.WindowsAPICodePack.Dialogs;
using SqlServer;
using Stimulsoft.Report;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.Startup;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views;
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.Views.DialogBoxes;
using Valsanix.Report.UI.Views.Menus;
using Valsanix.Report.UI.Views.Menus.Help;
using Valsanix.Report.UI.Views.Menus.Import;
using Valsanix.Report.UI.Views.Menus.Libraries;
using Valsanix.Report.UI.Views.Menus.NewReport;
using Valsanix.Report.UI.Views.Menus.Options;
using Valsanix.Report.UI.Views.Wizard;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace Valsanix.Report.Tests.Screens
{
    // Screen tests share process-wide state (Ioc.Container, the engine's static events).
    [CollectionDefinition(ScreenHarness.Collection, DisableParallelization = true)]
    public class ScreenCollection
    {
    }

    /// <summary>
    /// The program's parts joined as Startup/Ioc.cs does, on a temp data folder. Only the WPF views
    /// are replaced: by the doubles below, windows answering via OnShow, message boxes and pickers
    /// via YesNo, SavePrompt and PickedPath.
    /// </summary>
    public sealed class ScreenHarness : IDisposable
    {
        /// <summary>
        /// The collection name shared by the collection definition and by every screen test class.
        /// </summary>
        public const string Collection = "Screens";

        /// <summary>
        /// One answer per window interface; a second OnShow for the same window replaces the first.
        /// </summary>
        private readonly Dictionary<Type, Func<object, object>> _answers = new Dictionary<Type, Func<object, object>>();
        /// <summary>
        /// The cultures current at construction, restored by Dispose because the program's language
        /// service changes them.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly CultureInfo _dictionaryCulture = LocalizeDictionary.Instance.Culture;
        /// <summary>
        /// Replaced by every Start. Resolve always uses the newest container.
        /// </summary>
        private Autofac.IContainer _container;
        /// <summary>
        /// Created by the first SqlSource call and kept for the harness's lifetime, so every source
        /// shares one server and port.
        /// </summary>
        private TdsServer _sql;
        private int _sqlPort;

        public ScreenHarness()
        {
            // No dispatcher runs here: async work continues on the thread pool.
            SynchronizationContext.SetSynchronizationContext(null);
            // Runs the first start; tests call Start again to restart.
            Start();
        }

        public TempFolder Folder { get; } = new TempFolder();

        /// <summary>
        /// The answer every yes/no box gets. Yes unless a test changes it.
        /// </summary>
        public MessageDialogResult YesNo { get; set; } = MessageDialogResult.Yes;

        public MessageDialogResult SavePrompt { get; set; } = MessageDialogResult.Yes;

        /// <summary>
        /// The path every folder or file picker returns; null until a test sets it.
        /// </summary>
        public string PickedPath { get; set; }

        /// <summary>
        /// Each message box shown: "Error|Warning|Information: title: message", "Save: message".
        /// </summary>
        public List<string> Said { get; } = new List<string>();

        /// <summary>
        /// The dialog window interfaces shown, in order.
        /// </summary>
        public List<Type> Shown { get; } = new List<Type>();

        /// <summary>
        /// Starts the program as App.OnStartup does (less the WPF window and the engine's WPF
        /// options), or starts it again on the same folder, as a new process would.
        /// </summary>
        public void Start()
        {
            // Disposing the old container first releases what it owned before a new one is built
            // on the same folder.
            _container?.Dispose();
            // The engine's global events are static, so handlers from the previous container's
            // objects would keep firing. Setting every private static delegate field to null drops
            // all subscribers.
            foreach (var handlers in typeof(StiOptions.Engine.GlobalEvents).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(handlers.FieldType))
                    handlers.SetValue(null, null);

            var builder = new ContainerBuilder();
            // The program's services on the harness's temp folder, so all data files go there.
            Ioc.RegisterServices(builder, Folder.Path);
            Ioc.RegisterViewModels(builder);
            // ExternallyOwned keeps the container's disposal from disposing the harness.
            builder.RegisterInstance(this).ExternallyOwned();
            // Registered after the program's services, so resolving IDialogService yields this
            // type, while the program's service stays reachable as the earlier registration.
            builder.RegisterType<TestDialogService>().As<IDialogService>();
            builder.RegisterType<MainMenuView>().As<IUcMainMenu>();
            builder.RegisterType<LibrariesView>().As<IUcLibrariesViewer>();
            builder.RegisterType<NewReportView>().As<IUcNewReportViewer>();
            builder.RegisterType<OptionsView>().As<IUcOptions>();
            builder.RegisterType<ImportView>().As<IUcImport>();
            builder.RegisterType<HelpView>().As<IUcHelpViewer>();
            builder.RegisterType<WizardView>().As<IUcWizard>();
            // The wizard pages in the order Startup/Ioc.cs registers them.
            builder.RegisterType<LanguagePage>().As<IWizardPage>();
            builder.RegisterType<ThemePage>().As<IWizardPage>();
            builder.RegisterType<DataSourcePage>().As<IWizardPage>();
            builder.RegisterType<LibraryPage>().As<IWizardPage>();
            builder.RegisterType<OtherPage>().As<IWizardPage>();
            builder.RegisterType<FinishedPage>().As<IWizardPage>();
            builder.RegisterType<ViewerView>().As<IUcStimulsoftReportViewer>();
            // One type serves every window interface. With Autofac's default lifetime, each
            // resolve gets a new instance.
            builder.RegisterType<DialogWindows>().AsImplementedInterfaces();
            // Ioc.Container is static, so program code that resolves through it reaches this
            // container.
            Ioc.Container = _container = builder.Build();

            LocalizeDictionary.Instance.DefaultAssembly = "Valsanix.Report.Languages";
            LocalizeDictionary.Instance.DefaultDictionary = "Language";
            // The options come from the folder's file, so after a restart the stored culture and
            // theme are applied again, as at program start.
            var options = Resolve<IOptionsDataService>().Options;
            Resolve<ILanguageService>().SetCulture(options.GeneralOptions.CultureInformation.Name);
            Resolve<IThemeService>().ChangeAppTheme(options.ColorSchemeOptions);
        }

        /// <summary>
        /// Throws if called before Start has built a container; the constructor calls Start, so it
        /// is always built.
        /// </summary>
        public T Resolve<T>() => _container.Resolve<T>();

        /// <summary>
        /// The user's doing in window TWindow: takes its view model (IWinReportDuplicate: the report,
        /// IWinLibrarySelector: null), returns its result. Unanswered: default (null, false, none).
        /// </summary>
        public void OnShow<TWindow>(Func<object, object> answer) => _answers[typeof(TWindow)] = answer;

        /// <summary>
        /// In the library creator window the user types the name and saves.
        /// </summary>
        public void OnLibraryCreator(string name) => OnShow<IWinCreateLibrary>(window =>
        {
            var creator = (ILibraryCreateViewModel)window;
            creator.LibraryCreate.Library.Name = name;
            // The window's result is whether Save was enabled and ran.
            return Click(creator.SaveCommand);
        });

        internal T Answer<T>(Type window, object viewModel)
        {
            // Recorded even when no answer is set.
            Shown.Add(window);
            // A missing answer, or an answer of another type, gives default(T). For example, an
            // answer returning the string "Sales" to a window expecting bool? gives null.
            return _answers.TryGetValue(window, out var answer) && answer(viewModel) is T result ? result : default(T);
        }

        /// <summary>
        /// A library in the library folder, saved as the library creator saves one.
        /// </summary>
        public LibraryFile NewLibrary(string name)
        {
            // The folder comes from the configuration service, which is rooted in the temp folder.
            var folder = Resolve<IConfigurationDataFileService>().Configuration.LibrarySaveFolder;
            // Reports go in a subfolder named after the library: for name "Sales" and folder F,
            // ReportSavePath is F\Sales.
            var library = new LibraryFile { Id = Guid.NewGuid(), Name = name, Savepath = folder, ReportSavePath = Path.Combine(folder, name) };
            Resolve<ILibraryFileDataService>().Add(library);
            return library;
        }

        /// <summary>
        /// A report template without data sources, saved into the library as a new report is.
        /// </summary>
        public ReportInformationFile NewReport(LibraryFile library, string name)
        {
            // The library hands out the report id.
            var report = new ReportInformationFile { Id = library.CreateNewReportId(), LibraryId = library.Id, Name = name };
            // The template file is named after the id with an .mrt extension inside the library's
            // report folder.
            report.SavePath = Path.Combine(library.ReportSavePath, $"{report.Id}.mrt");
            Resolve<IReportManipulationService>().SaveTemplateToFile(report, false);
            return report;
        }

        /// <summary>
        /// A data source on the SQL Server stand-in (started on first use).
        /// </summary>
        public ValsanixConnection SqlSource(string name)
        {
            // Only the first call starts the server; later calls reuse its port.
            if (_sql == null)
            {
                // The server reads its catalog from catalog.xml beside the test assembly.
                _sql = new TdsServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.xml"));
                _sqlPort = _sql.Start();
            }
            // Each call makes a new id with the same server, database and login, so two sources
            // differ only in id and name.
            return new ValsanixConnection
            {
                Id = Guid.NewGuid(), Name = name, ConnectionType = ReportSqlConnectionType.Valsanix, IsSelected = true,
                Server = $"127.0.0.1,{_sqlPort}", Database = "MultiMax", UserName = "report", Password = "secret"
            };
        }

        /// <summary>
        /// Raises an engine's global event as its WPF designer or viewer does.
        /// </summary>
        public static void Raise(string globalEvent, object sender, EventArgs args)
        {
            // Reads the private static field holding the event's delegate; it is null when no one
            // has subscribed, and then nothing is invoked.
            var handlers = typeof(StiOptions.Engine.GlobalEvents).GetField(globalEvent, BindingFlags.Static | BindingFlags.NonPublic);
            ((Delegate)handlers.GetValue(null))?.DynamicInvoke(sender, args);
        }

        /// <summary>
        /// A click on the command's button: runs it only when enabled.
        /// </summary>
        public static bool Click(ICommand command, object parameter = null)
        {
            // A disabled command is not run, and false tells the caller so.
            if (!command.CanExecute(parameter))
                return false;
            command.Execute(parameter);
            return true;
        }

        /// <summary>
        /// Waits for work a command started in the background; a condition that throws while that
        /// work still changes the screen is not met yet.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            // The wait allows 15000 ms in all and checks the condition every 20 ms.
            var watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    // Returns as soon as the condition holds.
                    if (condition())
                        return;
                }
                catch (Exception) when (watch.ElapsedMilliseconds < 15000)
                {
                }
                // Once past 15000 ms, the filter above no longer matches, so an exception from the
                // condition propagates. A condition that is merely false raises TimeoutException.
                if (watch.ElapsedMilliseconds > 15000)
                    throw new TimeoutException("The screen did not get there in time.");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // The container goes first so nothing still uses the folder or server when they are
            // removed.
            _container?.Dispose();
            _sql?.Dispose();
            Folder.Dispose();
            LocalizeDictionary.Instance.Culture = _dictionaryCulture;
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            // Nulls the defaults for new threads so later tests pick up the system defaults.
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.DefaultThreadCurrentUICulture = null;
        }
    }

    /// <summary>
    /// Answers message boxes and pickers as told; windows open through the program's DialogService.
    /// </summary>
    internal class TestDialogService : IDialogService
    {
        /// <summary>
        /// Gives access to the answers and the Said list.
        /// </summary>
        private readonly ScreenHarness _harness;
        private readonly Lazy<IDialogService> _program;

        public TestDialogService(ScreenHarness harness, IEnumerable<Lazy<IDialogService>> registered)
        {
            _harness = harness;
            // Lazy keeps the container from building every IDialogService, this class included,
            // while this constructor runs. Only the first registration, the program's service, is
            // ever created.
            _program = registered.First();
        }

        /// <summary>
        /// The program's dialog service is only created on first use, when a window is opened.
        /// </summary>
        private IDialogService Program => _program.Value;

        public MessageDialogResult ShowYesNoDialog(string title, string message, MessageDialogType messageDialogType)
        {
            // The message type's enum name leads the entry, for example "Warning: title: message".
            _harness.Said.Add($"{messageDialogType}: {title}: {message}");
            return _harness.YesNo;
        }

        public void ShowError(string title, string message) => _harness.Said.Add($"Error: {title}: {message}");

        public void ShowWarning(string title, string message) => _harness.Said.Add($"Warning: {title}: {message}");

        public void ShowInfo(string title, string message) => _harness.Said.Add($"Information: {title}: {message}");

        public MessageDialogResult ShowSavePrompt(string message = null)
        {
            _harness.Said.Add($"Save: {message}");
            return _harness.SavePrompt;
        }

        /// <summary>
        /// Both pickers return the same path.
        /// </summary>
        public string ShowFolderBrowse(string title) => _harness.PickedPath;

        public string ShowFileOpen(string title, IEnumerable<CommonFileDialogFilter> filters = null) => _harness.PickedPath;

        /// <summary>
        /// Window requests pass to the program's service, so its code prepares the view model and
        /// opens the window, which resolves to DialogWindows.
        /// </summary>
        public LibraryFile ShowLibrarySelector() => Program.ShowLibrarySelector();

        public void ShowReportExporter(List<ReportInformationFileWrapper> model) => Program.ShowReportExporter(model);

        public void ShowReportConfiguration(ReportInformationFileWrapper model) => Program.ShowReportConfiguration(model);

        public void ShowReportPrint(IEnumerable<PrintingReportInformationWrapper> reports) => Program.ShowReportPrint(reports);

        public bool ShowWinReportDuplicate(ReportInformationFileWrapper report) => Program.ShowWinReportDuplicate(report);

        public bool ShowEmailHostConfigurationEditor(MailHostConfigurationWrapper host) => Program.ShowEmailHostConfigurationEditor(host);

        public bool ShowEmailTemplatEditor(MailTemplateWrapper template) => Program.ShowEmailTemplatEditor(template);

        public bool ShowEmailEnvelopEditor(List<MailAttachment> attachments, ReportInformationFile report) =>
            Program.ShowEmailEnvelopEditor(attachments, report);

        public void ShowReportBulkEmailer(List<ReportInformationFileWrapper> model) => Program.ShowReportBulkEmailer(model);

        public void ShowLibraryCreator(LibraryFileWrapper library = null) => Program.ShowLibraryCreator(library);

        public void ShowConnectionStringCreator(ValsanixConnectionWrapper connection) => Program.ShowConnectionStringCreator(connection);
    }

    /// <summary>
    /// Holds the data context and nothing else; the views below only tie this double to each view
    /// interface.
    /// </summary>
    public class ViewDouble : IView
    {
        public object DataContext { get; set; }
    }

    public class MainMenuView : ViewDouble, IUcMainMenu { }

    public class LibrariesView : ViewDouble, IUcLibrariesViewer { }

    public class NewReportView : ViewDouble, IUcNewReportViewer { }

    public class OptionsView : ViewDouble, IUcOptions { }

    public class ImportView : ViewDouble, IUcImport { }

    public class HelpView : ViewDouble, IUcHelpViewer { }

    public class WizardView : ViewDouble, IUcWizard { }

    public class LanguagePage : ViewDouble, IWizardPage { }

    public class ThemePage : ViewDouble, IWizardPage { }

    public class DataSourcePage : ViewDouble, IWizardPage { }

    public class LibraryPage : ViewDouble, IWizardPage { }

    public class OtherPage : ViewDouble, IWizardPage { }

    public class FinishedPage : ViewDouble, IWizardPage { }

    public class ViewerView : ViewDouble, IUcStimulsoftReportViewer
    {
        private readonly IStimulsoftReportViewerViewModel _viewModel;

        public ViewerView(IStimulsoftReportViewerViewModel viewModel)
        {
            // The view model becomes the data context, as it would for the real view.
            DataContext = _viewModel = viewModel;
        }

        /// <summary>
        /// Loading goes straight to the view model.
        /// </summary>
        public void Load(ReportInformationFile model) => _viewModel.Load(model);
    }

    /// <summary>
    /// Every dialog window: gives the answer set with OnShow.
    /// </summary>
    public class DialogWindows : ViewDouble, IWinLibrarySelector, IWinCreateLibrary, IWinReportExporter, IWinConnectionStringCreate,
        IWinReportPrint, IWinReportEditor, IWinMailHostConfigurationEditor, IWinMailEnvelopEditor, IWinMailTemplateEditor,
        IWinReportBulkMailer, IWinReportDuplicate
    {
        private readonly ScreenHarness _harness;

        public DialogWindows(ScreenHarness harness)
        {
            _harness = harness;
        }

        /// <summary>
        /// Null unless the last window shown was given a printing view model.
        /// </summary>
        public IReportPrintingViewModel ViewModel => DataContext as IReportPrintingViewModel;

        private T Show<TWindow, T>(object viewModel)
        {
            // The data context is set before the answer runs, so a callback sees the window
            // already bound to its view model.
            DataContext = viewModel;
            return _harness.Answer<T>(typeof(TWindow), viewModel);
        }

        /// <summary>
        /// The library selector has no view model; its callback gets null and must return a
        /// LibraryFile.
        /// </summary>
        public LibraryFile GetLibraryFile() => Show<IWinLibrarySelector, LibraryFile>(null);

        public bool? ShowDialog(ILibraryCreateViewModel viewModel) => Show<IWinCreateLibrary, bool?>(viewModel);

        public bool? ShowDialog(IReportExportViewModel viewModel) => Show<IWinReportExporter, bool?>(viewModel);

        public bool? ShowDialog(IConnectionStringCreateViewModel viewModel) => Show<IWinConnectionStringCreate, bool?>(viewModel);

        public bool? ShowDialog(IReportPrintingViewModel viewModel) => Show<IWinReportPrint, bool?>(viewModel);

        public bool? ShowDialog(IReportEditorViewModel viewModel) => Show<IWinReportEditor, bool?>(viewModel);

        public bool ShowDialog(IMailHostConfigurationViewModel viewModel) => Show<IWinMailHostConfigurationEditor, bool>(viewModel);

        public bool ShowDialog(IMailEnvelopCreateViewModel viewModel) => Show<IWinMailEnvelopEditor, bool>(viewModel);

        public bool ShowDialog(IMailTemplateEditorViewModel viewModel) => Show<IWinMailTemplateEditor, bool>(viewModel);

        public bool? ShowDialog(IReportBulkMailerViewModel viewModel) => Show<IWinReportBulkMailer, bool?>(viewModel);

        /// <summary>
        /// The duplicate window is given the report wrapper itself in place of a view model.
        /// </summary>
        public bool ShowDialog(ReportInformationFileWrapper report) => Show<IWinReportDuplicate, bool>(report);
    }
}
