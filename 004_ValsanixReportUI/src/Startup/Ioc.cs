using Autofac;
using Prism.Events;
using Valsanix.Report.Common;
using Valsanix.Report.DataAccess;
using Valsanix.Report.EmailManager;
using Valsanix.Report.Languages;
using Valsanix.Report.MahAppExtentions;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views;
using Valsanix.Report.UI.Views.DialogBoxes;
using Valsanix.Report.UI.Views.Menus;
using Valsanix.Report.UI.Views.Menus.Help;
using Valsanix.Report.UI.Views.Menus.Import;
using Valsanix.Report.UI.Views.Menus.Libraries;
using Valsanix.Report.UI.Views.Menus.NewReport;
using Valsanix.Report.UI.Views.Menus.Options;
using Valsanix.Report.UI.Views.Shared;
using Valsanix.Report.UI.Views.Wizard;
using System.Windows;

namespace Valsanix.Report.UI.Startup
{
    public static class Ioc
    {
        #region Public Methods

        /// <summary>
        /// Holds the built container; stays null until LoadIocContainer has run.
        /// </summary>
        public static IContainer Container;

        /// <summary>
        /// The application data path is passed into the data access module; every other
        /// registration needs no argument.
        /// </summary>
        public static void LoadIocContainer(this Application app, string applicationDataPath)
        {
            var builder = new ContainerBuilder();

            // Modules register first, so a later RegisterType for the same service overrides
            // theirs, as Autofac uses the last registration by default.
            builder.RegisterModule<CommomIocModule>();
            builder.RegisterModule(new DataAccessIocModule(applicationDataPath));
            builder.RegisterModule<MahAppExtentionsIocModule>();
            builder.RegisterModule<LanguagesIocModule>();
            builder.RegisterModule<EmailManagerIocModule>();

            // The event aggregator must be a single instance, or publishers and subscribers would
            // get separate aggregators and never see each other's events.
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            builder.RegisterType<DispatchService>().As<IDispatchService>().SingleInstance();
            builder.RegisterType<DialogService>().As<IDialogService>();
            builder.RegisterType<SqlViewService>().As<ISqlViewService>();
            builder.RegisterType<IocService>().As<IIocService>().SingleInstance();
            // Without SingleInstance each resolve gets a new instance; this applies to the
            // configuration, dialog and report services here and to every window and view model
            // below.
            builder.RegisterType<ConfigurationDataFileService>().As<IConfigurationDataFileService>();
            builder.RegisterType<ReportManipulationService>().As<IReportManipulationService>();
            builder.RegisterType<DatabaseReportService>().As<IDatabaseReportService>();
            builder.RegisterType<OptionsDataService>().As<IOptionsDataService>().SingleInstance();
            builder.RegisterType<LibraryDataService>().As<ILibraryFileDataService>().SingleInstance();
            builder.RegisterType<ThemeService>().As<IThemeService>().SingleInstance();
            // SingleInstance is called twice; the second call has the same effect as the first.
            builder.RegisterType<LanguageService>().As<ILanguageService>().SingleInstance().SingleInstance();

            builder.RegisterType<MainWindow>().As<IMainWindow>();
            builder.RegisterType<MainViewModel>().As<IMainViewModel>();
            builder.RegisterType<UcMainMenu>().As<IUcMainMenu>();
            builder.RegisterType<MainMenuViewModel>().As<IMainMenuViewModel>();
            builder.RegisterType<UcLibrariesViewer>().As<IUcLibrariesViewer>();
            builder.RegisterType<LibrariesViewerViewerViewModel>().As<ILibrariesViewerViewModel>();
            builder.RegisterType<UcNewReportViewer>().As<IUcNewReportViewer>();
            builder.RegisterType<ReportCreateViewModel>().As<IReportCreateViewModel>();
            builder.RegisterType<UcOptions>().As<IUcOptions>();
            builder.RegisterType<OptionsViewModel>().As<IOptionsViewModel>();
            builder.RegisterType<UcImport>().As<IUcImport>();
            builder.RegisterType<ReportImportViewModel>().As<IReportImportViewModel>();
            builder.RegisterType<UcWizard>().As<IUcWizard>();
            builder.RegisterType<WizardViewModel>().As<IWizardViewModel>();
            // Both wizard pages register as IWizardPage, so resolving IEnumerable<IWizardPage>
            // yields both, while a single IWizardPage yields the last one, UcWizTheme.
            builder.RegisterType<UcWizLanguage>().As<IWizardPage>();
            builder.RegisterType<UcWizTheme>().As<IWizardPage>();
            builder.RegisterType<UcThemeSelector>().As<IUcThemeSelector>();
            builder.RegisterType<WinLibrarySelector>().As<IWinLibrarySelector>();
            builder.RegisterType<WinCreateLibrary>().As<IWinCreateLibrary>();
            builder.RegisterType<LibraryCreateViewModel>().As<ILibraryCreateViewModel>();
            builder.RegisterType<WinReportExporter>().As<IWinReportExporter>();
            builder.RegisterType<ReportExportViewModel>().As<IReportExportViewModel>();
            builder.RegisterType<WinConnectionStringCreate>().As<IWinConnectionStringCreate>();
            builder.RegisterType<ConnectionStringCreateViewModel>().As<IConnectionStringCreateViewModel>();

            builder.RegisterType<StimulsoftReportDesignerViewModel>().As<IStimulsoftReportDesignerViewModel>();
            builder.RegisterType<UcStimulsoftReportDesigner>().As<IUcStimulsoftReportDesigner>();
            builder.RegisterType<StimulsoftReportViewerViewModel>().As<IStimulsoftReportViewerViewModel>();
            builder.RegisterType<UcStimulsoftReportViewer>().As<IUcStimulsoftReportViewer>();
            builder.RegisterType<ReportPrintingViewModel>().As<IReportPrintingViewModel>();
            builder.RegisterType<WinReportPrint>().As<IWinReportPrint>();
            builder.RegisterType<ReportEditorViewModel>().As<IReportEditorViewModel>();
            builder.RegisterType<WinReportEditor>().As<IWinReportEditor>();
            builder.RegisterType<MailHostConfigurationViewModel>().As<IMailHostConfigurationViewModel>();
            builder.RegisterType<WinMailHostConfigurationEditor>().As<IWinMailHostConfigurationEditor>();
            builder.RegisterType<MailEnvelopCreateViewModel>().As<IMailEnvelopCreateViewModel>();
            builder.RegisterType<WinMailEnvelopEditor>().As<IWinMailEnvelopEditor>();
            builder.RegisterType<MailTemplateEditorViewModel>().As<IMailTemplateEditorViewModel>();
            builder.RegisterType<WinMailTemplateEditor>().As<IWinMailTemplateEditor>();
            builder.RegisterType<ReportBulkMailerViewModel>().As<IReportBulkMailerViewModel>();
            builder.RegisterType<WinReportBulkMailer>().As<IWinReportBulkMailer>();
            builder.RegisterType<WinReportDuplicate>().As<IWinReportDuplicate>();
            builder.RegisterType<UcHelpViewer>().As<IUcHelpViewer>();
            // A container can be built only once; later registrations need a new builder and
            // container.
            Container = builder.Build();
        }

        #endregion
    }
}
