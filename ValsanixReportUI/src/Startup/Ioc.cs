/*
 * Builds the Autofac container from which the application resolves its main window, menus,
 * dialogs, report designer and viewer controls, and wizard pages, mapping each concrete view to
 * its interface. LoadIocContainer must run before anything reads Container, which stays null until
 * then. Services and view models are registered first through RegisterServices and
 * RegisterViewModels, then the views, and the built container is stored in the static field.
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
    public static partial class Ioc
    {
        #region Public Methods

        /// <summary>
        /// Shared static field assigned only by LoadIocContainer; each call replaces it with a
        /// newly built container, so instances resolved earlier came from the previous one.
        /// </summary>
        public static IContainer Container;

        /// <summary>
        /// Extension on Application so startup code can call app.LoadIocContainer(path);
        /// applicationDataPath is passed only to RegisterServices.
        /// </summary>
        public static void LoadIocContainer(this Application app, string applicationDataPath)
        {
            var builder = new ContainerBuilder();

            RegisterServices(builder, applicationDataPath);
            RegisterViewModels(builder);

            // No lifetime is specified, so Autofac's default applies and every resolve of
            // IMainWindow or any other view interface here creates a new instance.
            builder.RegisterType<MainWindow>().As<IMainWindow>();
            builder.RegisterType<UcMainMenu>().As<IUcMainMenu>();
            builder.RegisterType<UcLibrariesViewer>().As<IUcLibrariesViewer>();
            builder.RegisterType<UcNewReportViewer>().As<IUcNewReportViewer>();
            builder.RegisterType<UcOptions>().As<IUcOptions>();
            builder.RegisterType<UcImport>().As<IUcImport>();
            builder.RegisterType<UcWizard>().As<IUcWizard>();
            // Every wizard page registers as IWizardPage, so resolving IEnumerable<IWizardPage>
            // yields them all in this order, while a single IWizardPage yields the last one,
            // UcWizFinished.
            builder.RegisterType<UcWizLanguage>().As<IWizardPage>();
            builder.RegisterType<UcWizTheme>().As<IWizardPage>();
            builder.RegisterType<UcWizDataSource>().As<IWizardPage>();
            builder.RegisterType<UcWizLibrary>().As<IWizardPage>();
            builder.RegisterType<UcWizOther>().As<IWizardPage>();
            builder.RegisterType<UcWizFinished>().As<IWizardPage>();
            builder.RegisterType<UcThemeSelector>().As<IUcThemeSelector>();
            builder.RegisterType<WinLibrarySelector>().As<IWinLibrarySelector>();
            builder.RegisterType<WinCreateLibrary>().As<IWinCreateLibrary>();
            builder.RegisterType<WinReportExporter>().As<IWinReportExporter>();
            builder.RegisterType<WinConnectionStringCreate>().As<IWinConnectionStringCreate>();

            // The Stimulsoft designer and viewer controls follow the same default, so each
            // consumer that asks for IUcStimulsoftReportDesigner gets its own control.
            builder.RegisterType<UcStimulsoftReportDesigner>().As<IUcStimulsoftReportDesigner>();
            builder.RegisterType<UcStimulsoftReportViewer>().As<IUcStimulsoftReportViewer>();
            builder.RegisterType<WinReportPrint>().As<IWinReportPrint>();
            builder.RegisterType<WinReportEditor>().As<IWinReportEditor>();
            builder.RegisterType<WinMailHostConfigurationEditor>().As<IWinMailHostConfigurationEditor>();
            builder.RegisterType<WinMailEnvelopEditor>().As<IWinMailEnvelopEditor>();
            builder.RegisterType<WinMailTemplateEditor>().As<IWinMailTemplateEditor>();
            builder.RegisterType<WinReportBulkMailer>().As<IWinReportBulkMailer>();
            builder.RegisterType<WinReportDuplicate>().As<IWinReportDuplicate>();
            builder.RegisterType<UcHelpViewer>().As<IUcHelpViewer>();
            // Build freezes the registrations; a type added after this point would need a new
            // builder and a new container.
            Container = builder.Build();
        }

        #endregion
    }
}
