/*
 * Carries the application's settings as plain properties with no logic; strings stay null and
 * switches false until something sets them.
 */
namespace Valsanix.Report.Models.Configurations
{
    /// <summary>
    /// Application settings kept in Data\configuration.adf.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Nothing here checks these names against a database.
        /// </summary>
        public string ViewsSchemaName { get; set; }
        public string ViewExtendedPropertyName { get; set; }
        public string LibrarySaveFolder { get; set; }
        public string ThemeName { get; set; }
        public string ThemeColor { get; set; }
        public bool ShowWizard { get; set; }
        public bool ShowDesignerOptions { get; set; }
        public bool ShowDesignerReportSetup { get; set; }
        public bool ShowDesignerReportChecker { get; set; }
        public string DesignerConfigurationFile { get; set; }
        public string ValsanixDatabaseName { get; set; }
        public string ValsanixTransactionDatabaseName { get; set; }
        public string ValsanixAuditDatabaseName { get; set; }
        /// <summary>
        /// Held as one string; nothing here parses or checks its content.
        /// </summary>
        public string StimulsoftSettings { get; set; }
    }
}
