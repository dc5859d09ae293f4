using System;
using System.Collections.Generic;
using System.Linq;
using Valsanix.Report.ModelWrappers.Wrapper;

namespace Valsanix.Report.ModelWrappers.Extentions
{
    /// <summary>
    /// Extentions for the default ModelWrapper
    /// </summary>
    public static class LibraryWrapperExtentions
    {
        /// <summary>
        /// Validates if the giving <Paramref name="libraryFile"></Paramref> has a uniq name in the giving group
        /// </summary>
        /// <returns>True when the name is unique</returns>
        public static bool IsUniqueName(this LibraryFileWrapper libraryFile, IEnumerable<Models.Libraries.LibraryFile> currentLibraryFiles)
        {
            // With an Id set, the entry carrying the same Id is ignored so the file does not clash
            // with itself.
            if (libraryFile.Id != Guid.Empty)
            {
                // Matching uses the current culture and ignores case, so "Report" and "REPORT"
                // clash; two null names also match.
                return !currentLibraryFiles.Any(l => string.Equals(l.Name, libraryFile.Name, StringComparison.CurrentCultureIgnoreCase) && l.Id != libraryFile.Id);
            }

            // An empty Id cannot be matched to any entry, so every same-named entry counts as a
            // clash; an empty collection gives true.
            return currentLibraryFiles.All(l => !string.Equals(l.Name, libraryFile.Name, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Validates if the giving <Paramref name="libraryFile"></Paramref> has a uniq save path in other library files, an other library file can't have the same save path.
        /// </summary>
        /// <returns>True when the save path is unique</returns>
        public static bool IsUniqueReportSavePath(this LibraryFileWrapper libraryFile, IEnumerable<Models.Libraries.LibraryFile> currentLibraryFiles)
        {
            // Same rules as IsUniqueName, applied to ReportSavePath: the own entry is skipped only
            // when Id is set.
            if (libraryFile.Id != Guid.Empty)
            {
                return !currentLibraryFiles.Any(l => string.Equals(l.ReportSavePath, libraryFile.ReportSavePath, StringComparison.CurrentCultureIgnoreCase) && l.Id != libraryFile.Id);
            }

            return currentLibraryFiles.All(l => !string.Equals(l.ReportSavePath, libraryFile.ReportSavePath, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
