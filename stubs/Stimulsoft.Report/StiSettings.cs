// Stand-in for the reporting engine's user settings file: keeps the designer choices a user can
// change (here whether the designer shows its Code tab) in an XML file at
// DefaultReportSettingsPath. Without a path nothing is read or written.
using System.IO;
using System.Xml.Linq;

namespace Stimulsoft.Report
{
    public static class StiSettings
    {
        public static string DefaultReportSettingsPath { get; set; }

        /// <summary>
        /// Applies the saved choices over the current options; a missing file changes nothing.
        /// </summary>
        public static void Load()
        {
            if (string.IsNullOrWhiteSpace(DefaultReportSettingsPath) || !File.Exists(DefaultReportSettingsPath))
                return;

            var root = XDocument.Load(DefaultReportSettingsPath).Root;
            var codeTabVisible = (bool?)root?.Element("Designer")?.Attribute("CodeTabVisible");
            if (codeTabVisible.HasValue)
                StiOptions.Designer.CodeTabVisible = codeTabVisible.Value;
        }

        public static void Save()
        {
            if (string.IsNullOrWhiteSpace(DefaultReportSettingsPath))
                return;

            var folder = Path.GetDirectoryName(DefaultReportSettingsPath);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            new XDocument(new XElement("StiSettings",
                new XElement("Designer", new XAttribute("CodeTabVisible", StiOptions.Designer.CodeTabVisible))))
                .Save(DefaultReportSettingsPath);
        }
    }
}
