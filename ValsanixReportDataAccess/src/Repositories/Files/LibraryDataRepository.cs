/*
 * Manages report libraries, loaded once at construction from .afl files in the configured library
 * folder and cached in a list. Lookups and listings read only that list. CreateNew and Add write
 * files; Add and Delete also change the list. Failures to create the folder or to load, save or
 * delete a file are logged rather than thrown, so a bad file is skipped and a failed save is
 * invisible to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.DataAccess.Repositories.Files
{
    public class LibraryDataRepository : ILibraryDataRepository
    {
        private readonly IConfigurationDataFileRepository _configurationDataFileRepository;
        private readonly ILogger _log;
        private readonly List<LibraryFile> _libraries;

        public LibraryDataRepository(IConfigurationDataFileRepository configurationDataFileRepository, ILogger log)
        {
            _configurationDataFileRepository = configurationDataFileRepository;
            _log = log;
            _libraries = new List<LibraryFile>();

            try
            {
                if (!Directory.Exists(configurationDataFileRepository.Configuration.LibrarySaveFolder))
                    Directory.CreateDirectory(configurationDataFileRepository.Configuration.LibrarySaveFolder);
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to create Library file definition path '{configurationDataFileRepository.Configuration.LibrarySaveFolder}'", ex);
            }

            // Reads only files directly in the folder whose extension is exactly .afl. The
            // comparison is case-sensitive, so a file ending in .AFL is ignored.
            LoadLibraries(configurationDataFileRepository.Configuration.LibrarySaveFolder, ".afl");
        }

        /// <summary>
        /// The new library gets an id that no loaded library uses and is saved to disk. It is not
        /// added to the cached list, so GetById and GetAll see it only after Add.
        /// </summary>
        public LibraryFile CreateNew(string name)
        {
            var library = new LibraryFile
            {
                Id = GetNewId(),
                Name = name,
                Savepath = _configurationDataFileRepository.Configuration.LibrarySaveFolder,
                ReportInformations = new List<ReportInformationFile>()
            };
            SaveLibraryToFile(library);
            return library;
        }

        public LibraryFile GetById(Guid libraryId)
        {
            return _libraries?.FirstOrDefault(l => l.Id == libraryId);
        }

        public void Add(LibraryFile library)
        {
            // A library with the same id replaces the old one: Delete removes its file and its
            // list entry before the new one is added and saved.
            if (_libraries.Any(l => l.Id == library.Id))
                Delete(library.Id);

            _libraries.Add(library);
            SaveLibraryToFile(library);
        }

        public void Delete(Guid libraryId)
        {
            var library = _libraries.FirstOrDefault(l => l.Id == libraryId);
            if (library == null)
                return;

            if (File.Exists(library.FileName))
            {
                try
                {
                    File.Delete(library.FileName);
                }
                catch (Exception ex)
                {
                    _log.Error($"Failed to delete library id:'{library.Id}' name:{library.Name} path:{library.Savepath}", ex);
                }
            }

            // The entry leaves the list even when deleting the file failed and was logged.
            _libraries.Remove(library);
        }

        public Guid GetNewId()
        {
            return CommonExtensions.CreateNewGuid(_libraries.Select(r => r.Id).ToList());
        }

        public IEnumerable<LibraryFile> GetAll()
        {
            // Returns the live list itself, so the caller sees later Add and Delete calls, and
            // enumerating it while one of them runs throws.
            return _libraries;
        }

        public IEnumerable<LibraryListItem> GetLibraryNames()
        {
            // The projection is deferred, so it reflects the list as it stands when the result is
            // enumerated.
            return _libraries.Select(l => new LibraryListItem { Id = l.Id, Name = l.Name });
        }

        /// <summary>
        /// Returns null when the id is unknown or the library has no report list. Otherwise it
        /// returns the distinct non-blank group names, sorted; for example, B, A, B and a blank
        /// give A, B.
        /// </summary>
        public IEnumerable<string> GetLibraryGroupsById(Guid libraryId)
        {
            var library = _libraries.FirstOrDefault(l => l.Id == libraryId);

            return library?.ReportInformations?
                .Where(r => !string.IsNullOrWhiteSpace(r.GroupName))
                .OrderBy(r => r.GroupName)
                .Select(r => r.GroupName)
                .Distinct();
        }

        private LibraryFile LoadLibrary(string path)
        {
            using (var reader = new StreamReader(path))
            {
                return XmlSerialisation.Deserialize<LibraryFile>(reader.ReadToEnd());
            }
        }

        private void SaveLibraryToFile(LibraryFile library)
        {
            try
            {
                var directory = Path.GetDirectoryName(library.Savepath);
                // This checks the folder part of Savepath; the file itself is written to
                // library.FileName.
                if (string.IsNullOrWhiteSpace(directory))
                    throw new Exception("Library save path must be set");

                if (string.IsNullOrWhiteSpace(library.Name))
                    throw new Exception("Library name must be set");

                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                var xml = XmlSerialisation.Serialize(library);
                using (var writer = new StreamWriter(library.FileName))
                {
                    writer.Write(xml);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to save library id:'{library?.Id}' name:{library?.Name} path:{library?.Savepath}", ex);
            }
        }

        private void LoadLibraries(string definitionFilesLocation, string fileExtention)
        {
            var files = new DirectoryInfo(definitionFilesLocation).GetFiles()
                .Where(f => f.Extension == fileExtention)
                .Select(f => f.FullName);

            foreach (var file in files)
            {
                try
                {
                    var library = LoadLibrary(file);
                    _libraries.Add(library);
                }
                catch (Exception ex)
                {
                    _log.Error($"Failed to load library '{file}'", ex);
                }
            }
        }
    }
}
