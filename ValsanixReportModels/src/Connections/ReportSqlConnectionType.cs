using System.ComponentModel;

namespace Valsanix.Report.Models.Connections
{
    /// <summary>
    /// The kind of database a connection reaches; the Valsanix kinds take their database name
    /// from the configuration.
    /// </summary>
    public enum ReportSqlConnectionType
    {
        [Description("Unknown")]
        UNKNOWN,
        [Description("Valsanix")]
        Valsanix,
        [Description("Valsanix Transactions")]
        ValsanixTransaction,
        [Description("Valsanix Audit")]
        ValsanixAudit,
        [Description("Valsanix SQL Server")]
        ValsanixSqlServerConnection,
        [Description("Valsanix SQL Server Transactions")]
        ValsanixSqlServerTxnConnection,
        [Description("SQL Server")]
        SQLServer,
        [Description("SQL Server 2012")]
        Mssql2012,
        [Description("Other")]
        Other
    }
}
