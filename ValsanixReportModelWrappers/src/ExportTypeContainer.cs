/*
 * Pairs an ExportType value with a display string and has no logic.
 */
using Valsanix.Report.Models;

namespace Valsanix.Report.ModelWrappers
{
    public class ExportTypeContainer
    {
        public string DisplayName { get; set; }
        public ExportType ExportType { get; set; }
    }
}
