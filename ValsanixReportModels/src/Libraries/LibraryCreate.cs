/*
 * Holds the library being created, started as a fresh LibraryFile.
 */
namespace Valsanix.Report.Models.Libraries
{
    public class LibraryCreate
    {
        public LibraryCreate()
        {
            Library = new LibraryFile();
        }

        public LibraryFile Library { get; set; }
    }
}
