/*
 * Holds a single name string and no other data or logic.
 */
namespace Valsanix.Report.Models.Libraries
{
    public class LibraryTypeItem
    {
        public string Name { get; set; }
    }
}
