using System;
using System.IO;
using System.Windows;
using Autofac;
using Prism.Events;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.Services;
using Valsanix.Report.UI.Startup;
using Valsanix.Report.UI.Views;
using WPFLocalizeExtension.Engine;

namespace Valsanix.Report.UI
{
    /// <summary>
    /// Starts the program: builds the container over the application data folder, sets the
    /// report engine options, the saved language and theme, then shows the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var applicationDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                UiConfigurationHelper.Settings.ApplicationName ?? "Valsanix Report");
            Directory.CreateDirectory(applicationDataPath);
            this.LoadIocContainer(applicationDataPath);

            // Keys without an assembly or dictionary are read from the languages' Language.resx.
            LocalizeDictionary.Instance.DefaultAssembly = "Valsanix.Report.Languages";
            LocalizeDictionary.Instance.DefaultDictionary = "Language";

            this.SetStiOptions(Ioc.Container.Resolve<IConfigurationDataFileService>());

            var options = Ioc.Container.Resolve<IOptionsDataService>().Options;
            Ioc.Container.Resolve<ILanguageService>().SetCulture(options.GeneralOptions.CultureInformation.Name);
            Ioc.Container.Resolve<IThemeService>().ChangeAppTheme(options.ColorSchemeOptions);
            StiOptionsStartup.SetStiTheme(options.ColorSchemeOptions.DefaultAccent);

            var eventAggregator = Ioc.Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<CloseApplicationEvent>().Subscribe(OnCloseApplication);

            var mainWindow = Ioc.Container.Resolve<IMainWindow>();
            MainWindow = (Window)mainWindow;
            mainWindow.Show();
            eventAggregator.GetEvent<ApplicationLoadedEvent>().Publish(true);
        }

        private void OnCloseApplication(bool close)
        {
            Shutdown();
        }
    }
}
