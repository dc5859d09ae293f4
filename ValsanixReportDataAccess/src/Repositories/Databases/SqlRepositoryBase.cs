/*
 * Keeps one lazily opened SqlConnection that every command of a derived repository shares.
 * GetCommand and GetCommandAsync open it from the stored connection string on first use and reuse
 * it while it is not Closed. ReleaseConnection disposes it, and the next command then opens a
 * fresh one. A connection string passed in replaces the stored one only when no connection is
 * open.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Threading;

namespace Valsanix.Report.DataAccess.Repositories.Databases
{
    public class SqlRepositoryBase: IDisposable
    {
        private SqlConnection _sqlConnection;

        protected string SqlConnectionString;
        /// <summary>
        /// Any state other than Closed counts as connected. A disposed connection reports Closed,
        /// so it is replaced on next use.
        /// </summary>
        private bool Connected => _sqlConnection != null && _sqlConnection.State != ConnectionState.Closed;

        /// <summary>
        /// Throws a plain Exception naming the field when no connection string is stored. A failed
        /// open is wrapped in ArgumentException with the cause as inner exception.
        /// </summary>
        protected void SetConnection(string connectionString = null)
        {
            if (Connected)
                return;

            if (!string.IsNullOrWhiteSpace(connectionString)) SqlConnectionString = connectionString;

            if (string.IsNullOrWhiteSpace(SqlConnectionString))
                throw new Exception(nameof(SqlConnectionString));

            _sqlConnection = new SqlConnection(SqlConnectionString);
            try
            {
                _sqlConnection.Open();
            }
            catch (Exception exception)
            {
                throw new ArgumentException("ConnectionString is not valid or database cannot be reach", exception);
            }
        }

        /// <summary>
        /// Async counterpart of SetConnection, but a missing connection string raises
        /// ArgumentNullException instead.
        /// </summary>
        private async Task SetConnectionAsync(string connectionString = null, CancellationToken cancellationToken = default)
        {
            if (Connected)
                return;

            if (!string.IsNullOrWhiteSpace(connectionString)) SqlConnectionString = connectionString;

            if (string.IsNullOrWhiteSpace(SqlConnectionString))
                throw new ArgumentNullException(nameof(SqlConnectionString));

            _sqlConnection = new SqlConnection(SqlConnectionString);
            try
            {
                await _sqlConnection.OpenAsync(cancellationToken);
            }
            // A cancelled open stays a cancellation for the caller.
            catch (Exception exception) when (!cancellationToken.IsCancellationRequested)
            {
                throw new ArgumentException("ConnectionString is not valid or database cannot be reach", exception);
            }
        }

        /// <summary>
        /// Disposes the connection but keeps the stored connection string, so a later GetCommand
        /// reopens with the same string.
        /// </summary>
        protected void ReleaseConnection()
        {
            Dispose();
        }

        /// <summary>
        /// Each command is bound to the shared connection. Callers dispose the command, never the
        /// connection.
        /// </summary>
        protected SqlCommand GetCommand(string commandText, CommandType commandType = CommandType.Text)
        {
            SetConnection();
            return new SqlCommand(commandText, _sqlConnection) {CommandType = commandType};
        }

        protected async Task<SqlCommand> GetCommandAsync(string commandText, CancellationToken cancellationToken = new CancellationToken(), CommandType commandType = CommandType.Text)
        {
            await SetConnectionAsync(null, cancellationToken);
            return new SqlCommand(commandText, _sqlConnection) {CommandType = commandType};
        }

        public void Dispose() => _sqlConnection?.Dispose();
    }
}
