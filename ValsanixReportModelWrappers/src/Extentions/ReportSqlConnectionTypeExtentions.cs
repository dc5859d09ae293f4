/*
 * Maps a report SQL connection type to the database name stored in the configuration.
 */
using Valsanix.Report.Models.Configurations;
using Valsanix.Report.Models.Connections;

namespace Valsanix.Report.ModelWrappers.Extentions
{
    public static class ReportSqlConnectionTypeExtentions
    {
        public static string GetDatabaseName(this ReportSqlConnectionType reportSqlConnectionType, Configuration configuration)
        {
            // Only the three Valsanix connection types have a configured name. Any other value
            // returns null, so callers must handle a missing database name.
            switch (reportSqlConnectionType)
            {
                case ReportSqlConnectionType.Valsanix:
                    return configuration.ValsanixDatabaseName;
                case ReportSqlConnectionType.ValsanixAudit:
                    return configuration.ValsanixAuditDatabaseName;
                case ReportSqlConnectionType.ValsanixTransaction:
                    return configuration.ValsanixTransactionDatabaseName;
                default:
                    return null;
            }
        }
    }
}
