using System;
using System.Collections.Generic;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// The report libraries on disk.
    /// </summary>
    public interface ILibraryFileDataService
    {
        /// <summary>
        /// All libraries, ordered by name.
        /// </summary>
        List<LibraryFile> GetAll();

        LibraryFile GetById(Guid id);

        void SaveLibrary(LibraryFile library);

        /// <summary>
        /// Puts the report into its library (replacing the entry with the same Id) and saves the
        /// library.
        /// </summary>
        void SaveReportInformation(ReportInformationFile reportInformationFile);

        void Add(LibraryFile library);

        List<LibraryListItem> GetLibraryNames();

        List<string> GetGroupNameByLibraryId(Guid libraryId);

        /// <summary>
        /// An id no library has yet.
        /// </summary>
        Guid GetNewId();

        void Delete(Guid id);
    }
}
