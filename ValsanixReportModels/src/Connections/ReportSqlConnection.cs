using System.Data.SqlClient;

namespace Valsanix.Report.Models.Connections
{
    /// <summary>
    /// A named SQL Server connection: the parts of its connection string that the user edits.
    /// </summary>
    public class ReportSqlConnection
    {
        public string Name { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IntegratedSecurity { get; set; }

        public string GetConnectionString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = Server ?? string.Empty,
                InitialCatalog = Database ?? string.Empty,
                IntegratedSecurity = IntegratedSecurity
            };
            if (!IntegratedSecurity)
            {
                builder.UserID = UserName ?? string.Empty;
                builder.Password = Password ?? string.Empty;
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Takes server, database and credentials from a connection string; a blank string changes
        /// nothing.
        /// </summary>
        public void SetConnectionString(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                return;
            var builder = new SqlConnectionStringBuilder(connectionString);
            Server = builder.DataSource;
            Database = builder.InitialCatalog;
            IntegratedSecurity = builder.IntegratedSecurity;
            UserName = builder.UserID;
            Password = builder.Password;
        }

        /// <summary>
        /// True when a server and database are given and, without integrated security, a user
        /// name and password.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(Server) && !string.IsNullOrWhiteSpace(Database) &&
                   (IntegratedSecurity || (!string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password)));
        }
    }
}
