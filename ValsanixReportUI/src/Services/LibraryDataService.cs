/*
 * Gives the UI list, lookup, create, save and delete access to library files by passing each call
 * to the injected library repository. Most methods forward directly; GetAll also sorts the
 * libraries by name. Saving a report information entry loads its owning library, replaces any
 * entry with the same Id, stamps the access time and writes the whole library back through the
 * repository's Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valsanix.Report.DataAccess.Repositories.Files;
using Valsanix.Report.Models.Libraries;

namespace Valsanix.Report.UI.Services
{
    public class LibraryDataService : ILibraryFileDataService
    {
        private readonly ILibraryDataRepository _libraryDataRepository;

        public LibraryDataService(ILibraryDataRepository libraryDataRepository)
        {
            _libraryDataRepository = libraryDataRepository;
        }

        public List<LibraryFile> GetAll()
        {
            // Sorted by Name with the default string comparer and materialized with ToList, so
            // callers get their own list.
            return _libraryDataRepository.GetAll().OrderBy(l => l.Name).ToList();
        }

        public LibraryFile CreateNew(string name)
        {
            return _libraryDataRepository.CreateNew(name);
        }

        public LibraryFile GetById(Guid id)
        {
            return _libraryDataRepository.GetById(id);
        }

        /// <summary>
        /// Saving and Add both hand the whole library to the repository's Add, so updates go
        /// through the same call as inserts.
        /// </summary>
        public void SaveLibrary(LibraryFile library)
        {
            _libraryDataRepository.Add(library);
        }

        public void SaveReportInformation(Models.ReportInformations.ReportInformationFile reportInformationFile)
        {
            // Each check throws before anything is changed: a null file, an empty LibraryId, or a
            // LibraryId with no matching library.
            if (reportInformationFile is null)
                throw new ArgumentNullException(nameof(reportInformationFile));

            if (reportInformationFile.LibraryId == Guid.Empty)
                throw new ArgumentException($"Library not set for {reportInformationFile.Id}");

            var library = GetById(reportInformationFile.LibraryId);

            if (library is null)
                throw new Exception($"Could not found library with id {reportInformationFile.LibraryId}");

            // Only the first entry with the same Id is removed and the new one is appended, so
            // re-saving a report replaces it and moves it to the end.
            var oldReport = library.ReportInformations.FirstOrDefault(r => r.Id == reportInformationFile.Id);

            if (oldReport != null)
                library.ReportInformations.Remove(oldReport);

            // The local time is set on the incoming object before it goes into the library, so the
            // caller's instance carries the new value too.
            reportInformationFile.LastAccesseDate = DateTime.Now;
            library.ReportInformations.Add(reportInformationFile);

            SaveLibrary(library);
        }

        public void Add(LibraryFile library)
        {
            _libraryDataRepository.Add(library);
        }

        public List<LibraryListItem> GetLibraryNames()
        {
            return _libraryDataRepository.GetLibraryNames().ToList();
        }

        public List<string> GetGroupNameByLibraryId(Guid libraryId)
        {
            return _libraryDataRepository.GetLibraryGroupsById(libraryId).ToList();
        }

        public Guid GetNewId()
        {
            return _libraryDataRepository.GetNewId();
        }

        public void Delete(Guid id)
        {
            _libraryDataRepository.Delete(id);
        }
    }
}
