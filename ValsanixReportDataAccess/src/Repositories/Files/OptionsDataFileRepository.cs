/*
 * Keeps the user's Options in memory, loaded from an XML file at the path the container supplies,
 * and saves them back on request. A missing or unreadable file is replaced in memory by defaults
 * from GetNew, which sets IsNew. The default library folder is copied from the configuration
 * repository, which is why that repository is a constructor dependency.
 */
using System;
using System.IO;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.Models;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.DataAccess.Repositories.Files
{
    public class OptionsDataFileRepository : IOptionsDataRepository
    {
        private readonly string _path;
        private readonly IConfigurationDataFileRepository _configurationDataFileRepository;
        private Options _options;

        public OptionsDataFileRepository(string path, IConfigurationDataFileRepository configurationDataFileRepository, ILogger log)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentNullException(nameof(path));

            _path = path;
            _configurationDataFileRepository = configurationDataFileRepository;
            _options = new Options();

            var directory = Path.GetDirectoryName(path);
            if (directory != null && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            try
            {
                LoadFromFile();
            }
            catch (FileNotFoundException)
            {
                _options = GetNew();
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Unlike in the configuration repository, every failure other than a missing file
                // is logged and always ends with fresh defaults.
                _options = GetNew();
            }
        }

        /// <summary>
        /// Set only by GetNew, including calls made after a successful load.
        /// </summary>
        public bool IsNew { get; private set; }

        public Options Options => _options;

        public Options GetNew()
        {
            IsNew = true;
            return new Options
            {
                ColorSchemeOptions = new ColorSchemeOptions
                {
                    DefaultTheme = "BaseLight",
                    DefaultAccent = "Cobalt"
                },
                GeneralOptions = new GeneralOptions
                {
                    CultureInformation = new CultureInformation(),
                    FileOpenLastDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    SelectedExportType = ExportType.Pdf
                },
                LibraryOptions = new LibraryOptions
                {
                    LibraryFolderLocation = _configurationDataFileRepository.Configuration.LibrarySaveFolder
                }
            };
        }

        public void SaveToFile(Options options)
        {
            if (string.IsNullOrWhiteSpace(_path))
                throw new ArgumentException("Options save path must be set");

            var directory = Path.GetDirectoryName(_path);
            if (directory != null && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            var xml = XmlSerialisation.Serialize(options);
            using (var writer = new StreamWriter(_path))
            {
                writer.Write(xml);
            }
            // Overwrites the whole file first; the cached options change only after the write
            // succeeds, so a failed write throws and leaves the old options in place.
            _options = options;
        }

        private void LoadFromFile()
        {
            using (var reader = new StreamReader(_path))
            {
                var xml = reader.ReadToEnd();
                _options = XmlSerialisation.Deserialize<Options>(xml);
            }
        }
    }
}
