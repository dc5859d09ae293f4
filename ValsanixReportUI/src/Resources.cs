/*
 * Exposes the captions of the report information commands as static properties, each built from
 * its own name through nameof, so a property and its resource key cannot drift apart. Nothing is
 * cached: every get looks the text up again, so a binding that reads a caption again after a
 * culture switch gets the new language.
 */
using Valsanix.Report.Languages;

namespace Valsanix.Report.UI
{
    /// <summary>
    /// The localized texts the view models name by resource key (nameof); each reads the current
    /// culture's text from the language resources.
    /// </summary>
    public static class Resources
    {
        public static string ReportInformationCommands_Preview => nameof(ReportInformationCommands_Preview).GetLocalizedValue<string>();
        public static string ReportInformationCommands_Edit => nameof(ReportInformationCommands_Edit).GetLocalizedValue<string>();
        public static string ReportInformationCommands_Print => nameof(ReportInformationCommands_Print).GetLocalizedValue<string>();
        public static string ReportInformationCommands_Export => nameof(ReportInformationCommands_Export).GetLocalizedValue<string>();
        public static string ReportInformationCommands_Email => nameof(ReportInformationCommands_Email).GetLocalizedValue<string>();
        public static string ReportInformationCommands_Delete => nameof(ReportInformationCommands_Delete).GetLocalizedValue<string>();
        public static string ReportInformationCommands_Configure => nameof(ReportInformationCommands_Configure).GetLocalizedValue<string>();
        /// <summary>
        /// Adding a caption takes a new property here plus a resource entry whose key is the
        /// property's name.
        /// </summary>
        public static string ReportInformationCommands_DuplicateReport => nameof(ReportInformationCommands_DuplicateReport).GetLocalizedValue<string>();
    }
}
