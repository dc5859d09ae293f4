/*
 * Pairs a report SQL connection type with the text shown for it.
 */
using Valsanix.Report.Models.Connections;

namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    public class DisplayConnectionType
    {
        public ReportSqlConnectionType ConnectionType { get; set; }
        public string DisplayName { get; set; }
    }
}
