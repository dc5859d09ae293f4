/*
 * Registers the application's services with Autofac in two steps that LoadIocContainer uses.
 * RegisterServices adds the library modules and the UI services with their lifetimes, and
 * RegisterViewModels maps each view model to its interface. Lifetime is the choice that matters:
 * single-instance services are shared by every consumer for the life of the container, while the
 * others are built anew on each resolve.
 */
using Autofac;
using Prism.Events;
using Valsanix.Report.Common;
using Valsanix.Report.DataAccess;
using Valsanix.Report.EmailManager;
using Valsanix.Report.Languages;
using Valsanix.Report.MahAppExtentions;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.ViewModels;

namespace Valsanix.Report.UI.Startup
{
    public static partial class Ioc
    {
        /// <summary>
        /// The modules and services of LoadIocContainer, apart from the views and view models.
        /// </summary>
        public static void RegisterServices(ContainerBuilder builder, string applicationDataPath)
        {
            // The modules are registered before the services below. Where a module and this method
            // register the same service, Autofac's default is the later registration, which is the
            // one below.
            builder.RegisterModule<CommomIocModule>();
            // The data access module is the only thing here that receives applicationDataPath.
            builder.RegisterModule(new DataAccessIocModule(applicationDataPath));
            builder.RegisterModule<MahAppExtentionsIocModule>();
            builder.RegisterModule<LanguagesIocModule>();
            builder.RegisterModule<EmailManagerIocModule>();

            // There is one aggregator for the whole container. A publisher and a subscriber only
            // meet when they hold the same instance, so view models publishing close events and
            // ShowDialogUntil subscribing to them rely on this being a single instance.
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            // DispatchService stores in a field whether WPF has been found, so one shared instance
            // stops scanning the loaded assemblies once it finds WPF.
            builder.RegisterType<DispatchService>().As<IDispatchService>().SingleInstance();
            builder.RegisterType<DialogService>().As<IDialogService>();
            builder.RegisterType<SqlViewService>().As<ISqlViewService>();
            builder.RegisterType<IocService>().As<IIocService>().SingleInstance();
            // Without SingleInstance each resolve gets a new instance; this applies to the
            // configuration, dialog and report services here and to every window and view model
            // in LoadIocContainer.
            builder.RegisterType<ConfigurationDataFileService>().As<IConfigurationDataFileService>();
            builder.RegisterType<ReportManipulationService>().As<IReportManipulationService>();
            builder.RegisterType<DatabaseReportService>().As<IDatabaseReportService>();
            builder.RegisterType<OptionsDataService>().As<IOptionsDataService>().SingleInstance();
            builder.RegisterType<LibraryDataService>().As<ILibraryFileDataService>().SingleInstance();
            builder.RegisterType<ThemeService>().As<IThemeService>().SingleInstance();
            builder.RegisterType<LanguageService>().As<ILanguageService>().SingleInstance().SingleInstance();
        }

        /// <summary>
        /// The view models of LoadIocContainer; the views are registered there.
        /// </summary>
        public static void RegisterViewModels(ContainerBuilder builder)
        {
            // Each view model is exposed only as its interface, so resolving the concrete class
            // from the container fails. A new view model needs an interface and a line here.
            builder.RegisterType<MainViewModel>().As<IMainViewModel>();
            builder.RegisterType<MainMenuViewModel>().As<IMainMenuViewModel>();
            builder.RegisterType<LibrariesViewerViewerViewModel>().As<ILibrariesViewerViewModel>();
            builder.RegisterType<ReportCreateViewModel>().As<IReportCreateViewModel>();
            builder.RegisterType<OptionsViewModel>().As<IOptionsViewModel>();
            builder.RegisterType<ReportImportViewModel>().As<IReportImportViewModel>();
            builder.RegisterType<WizardViewModel>().As<IWizardViewModel>();
            builder.RegisterType<LibraryCreateViewModel>().As<ILibraryCreateViewModel>();
            builder.RegisterType<ReportExportViewModel>().As<IReportExportViewModel>();
            builder.RegisterType<ConnectionStringCreateViewModel>().As<IConnectionStringCreateViewModel>();
            builder.RegisterType<StimulsoftReportDesignerViewModel>().As<IStimulsoftReportDesignerViewModel>();
            builder.RegisterType<StimulsoftReportViewerViewModel>().As<IStimulsoftReportViewerViewModel>();
            builder.RegisterType<ReportPrintingViewModel>().As<IReportPrintingViewModel>();
            builder.RegisterType<ReportEditorViewModel>().As<IReportEditorViewModel>();
            builder.RegisterType<MailHostConfigurationViewModel>().As<IMailHostConfigurationViewModel>();
            builder.RegisterType<MailEnvelopCreateViewModel>().As<IMailEnvelopCreateViewModel>();
            builder.RegisterType<MailTemplateEditorViewModel>().As<IMailTemplateEditorViewModel>();
            builder.RegisterType<ReportBulkMailerViewModel>().As<IReportBulkMailerViewModel>();
        }
    }
}
