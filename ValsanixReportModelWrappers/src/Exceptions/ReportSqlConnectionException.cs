using System;
using Valsanix.Report.Models.Connections;

namespace Valsanix.Report.ModelWrappers.Exceptions
{
    /// <summary>
    /// An exception for the ReportDataSource business
    /// </summary>
    public class ReportSqlConnectionException : Exception
    {
        /// <summary>
        /// The current processing ReportDataSource
        /// </summary>
        public readonly ReportSqlConnection ReportSqlConnection;

        /// <summary>
        /// Creates an instance of the ReportSqlConnectionException class
        /// </summary>
        /// <param name="reportSqlConnection"></param>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        public ReportSqlConnectionException(ReportSqlConnection reportSqlConnection, string message = null, Exception exception = null) : base(message, exception)
        {
            // Keeps the connection being processed so handlers can report which one failed;
            // message and inner exception may be null.
            ReportSqlConnection = reportSqlConnection;
        }
    }
}
