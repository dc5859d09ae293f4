/*
 * A library's id and name, for picking one from a list.
 */
using System;

namespace Valsanix.Report.Models.Libraries
{
    public class LibraryListItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
