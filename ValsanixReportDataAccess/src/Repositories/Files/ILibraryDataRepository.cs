/*
 * Declares storage of library files keyed by Guid: adding, deleting, creating a named library,
 * fetching one or all, issuing new ids, and listing library names and one library's groups.
 */
using System;
using System.Collections.Generic;
using Valsanix.Report.Models.Libraries;

namespace Valsanix.Report.DataAccess.Repositories.Files
{
    public interface ILibraryDataRepository
    {
        void Add(LibraryFile library);
        void Delete(Guid libraryId);
        LibraryFile CreateNew(string name);
        LibraryFile GetById(Guid libraryId);
        Guid GetNewId();
        IEnumerable<LibraryFile> GetAll();
        IEnumerable<LibraryListItem> GetLibraryNames();
        IEnumerable<string> GetLibraryGroupsById(Guid libraryId);
    }
}
