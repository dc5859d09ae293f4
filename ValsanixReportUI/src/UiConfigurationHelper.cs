using System.Configuration;

namespace Valsanix.Report.UI
{
    /// <summary>
    /// The application's own settings, read from the appSettings of its configuration file
    /// (App.config).
    /// </summary>
    public static class UiConfigurationHelper
    {
        public static UiSettings Settings { get; } = new UiSettings();

        public class UiSettings
        {
            public string ApplicationName => ConfigurationManager.AppSettings["ApplicationName"];

            public string DefaultStyleFilePath => ConfigurationManager.AppSettings["DefaultStyleFilePath"];
        }
    }
}
