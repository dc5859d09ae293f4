using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Autofac;
using MahApps.Metro;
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
            // Each change of theme or accent, the saved one below included, reaches the windows.
            ThemeManager.IsThemeChanged += (sender, args) => ApplyStyle(args.AppTheme.Resources, args.Accent.Resources);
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

        /// <summary>
        /// Puts each colour of the style into the application's resources as a brush named after it
        /// plus "Brush" (WhiteColorBrush, BlackColorBrush, AccentColorBrush, ...), which the windows
        /// take as DynamicResource.
        /// </summary>
        private void ApplyStyle(params IReadOnlyDictionary<string, string>[] colours)
        {
            foreach (var colour in colours)
            foreach (var pair in colour)
                Resources[pair.Key + "Brush"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(pair.Value));
        }

        private void OnCloseApplication(bool close)
        {
            Shutdown();
        }
    }
}
