/*
 * Holds the library folder path and the loaded libraries; the list starts empty, the folder path
 * null.
 */
using System.Collections.Generic;
using Valsanix.Report.Models.Libraries;

namespace Valsanix.Report.Models.OptionModels
{
    public class LibraryOptions
    {
        public LibraryOptions()
        {
            Libraries = new List<LibraryFile>();
        }

        public string LibraryFolderLocation { get; set; }
        public List<LibraryFile> Libraries { get; set; }
    }
}
