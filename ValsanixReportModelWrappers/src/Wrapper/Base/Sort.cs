/*
 * Plain data for one sort option: field name, display text and direction.
 */
using System.ComponentModel;

namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    public class Sort
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }
}
