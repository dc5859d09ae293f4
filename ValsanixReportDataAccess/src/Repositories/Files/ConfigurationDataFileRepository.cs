/*
 * Keeps the application's Configuration in memory, loaded from configuration.adf in the Data
 * folder under the application-data path, and writes it back as XML on request. A missing or
 * unreadable file leaves defaults from GetNew in memory and sets IsNew. Those defaults are not
 * written to disk until SaveToFile is called.
 */
using System;
using System.IO;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.Models.Configurations;

namespace Valsanix.Report.DataAccess.Repositories.Files
{
    public class ConfigurationDataFileRepository : IConfigurationDataFileRepository
    {
        private readonly string _path;
        private readonly string _applicationDataPath;
        private const string FileName = "configuration.adf";
        private Configuration _configuration;

        public ConfigurationDataFileRepository(string applicationDataPath, ILogger log)
        {
            if (string.IsNullOrWhiteSpace(applicationDataPath))
                throw new ArgumentNullException(nameof(applicationDataPath));

            _applicationDataPath = applicationDataPath;
            _path = Path.Combine(applicationDataPath, "Data", FileName);

            // The folder is created before loading, so a missing file raises
            // FileNotFoundException, which the first catch treats as a first run. Without this, a
            // missing folder would raise DirectoryNotFoundException, which would be logged as an
            // error.
            var directory = Path.GetDirectoryName(_path);
            if (directory != null && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            try
            {
                LoadFromFile();
            }
            catch (FileNotFoundException)
            {
                _configuration = GetNew();
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Any other failure, such as malformed XML, is logged; if nothing was loaded, the
                // defaults are used.
                _configuration = _configuration ?? GetNew();
            }
        }

        /// <summary>
        /// Set only by GetNew, so it also becomes true when a caller asks for fresh defaults after
        /// a successful load.
        /// </summary>
        public bool IsNew { get; private set; }

        public Configuration Configuration => _configuration;

        public Configuration GetNew()
        {
            IsNew = true;
            return new Configuration
            {
                ViewsSchemaName = "reporting;auditing",
                ViewExtendedPropertyName = "ValsanixDD",
                LibrarySaveFolder = Path.Combine(_applicationDataPath, "Libraries"),
                ThemeName = "BaseLight",
                ThemeColor = "Cobalt",
                ShowWizard = true,
                ShowDesignerOptions = false,
                ShowDesignerReportSetup = false,
                ShowDesignerReportChecker = false,
                DesignerConfigurationFile = Path.Combine(_applicationDataPath, "Data\\Designer.config"),
                ValsanixDatabaseName = "MultiMax",
                ValsanixTransactionDatabaseName = "multiMAXTxn",
                ValsanixAuditDatabaseName = "multiMAXAudit",
                StimulsoftSettings = Path.Combine(_applicationDataPath, "Data\\Stimulsoft.settings")
            };
        }

        public void SaveToFile(Configuration configuration)
        {
            if (string.IsNullOrWhiteSpace(_path))
                throw new ArgumentException("Options save path must be set");

            var directory = Path.GetDirectoryName(_path);
            if (directory != null && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            var xml = XmlSerialisation.Serialize(configuration);
            using (var writer = new StreamWriter(_path))
            {
                writer.Write(xml);
            }
            // The cache is replaced only after the write succeeds, so a failed write leaves the
            // previous configuration in use.
            _configuration = configuration;
        }

        private void LoadFromFile()
        {
            using (var reader = new StreamReader(_path))
            {
                var xml = reader.ReadToEnd();
                _configuration = XmlSerialisation.Deserialize<Configuration>(xml);
            }
        }
    }
}
