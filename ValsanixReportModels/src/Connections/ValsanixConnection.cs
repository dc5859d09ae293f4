using System;

namespace Valsanix.Report.Models.Connections
{
    /// <summary>
    /// A named data source of the options, used by reports.
    /// </summary>
    public class ValsanixConnection : ReportSqlConnection
    {
        public Guid Id { get; set; }
        public ReportSqlConnectionType ConnectionType { get; set; }
        public bool IsSelected { get; set; }

        public ValsanixConnection Clone()
        {
            return (ValsanixConnection)MemberwiseClone();
        }
    }
}
