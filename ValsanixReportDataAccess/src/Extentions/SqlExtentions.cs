/*
 * Extension helpers for SQL Server access: checking whether a report connection opens, listing
 * servers on the network and databases on a server, and reading typed values from scalar commands
 * and data readers. The reader helpers share one order of steps: a null reader or DBNull gives
 * default(T), enum targets are read as strings and passed to ConvertToEnum, and other types try
 * the provider's typed getter before falling back to ConvertTo. The async listing helpers return
 * SqlObjectList, so a caller can tell a cancelled lookup from a failed one.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valsanix.Report.Common;
using Valsanix.Report.DataAccess.Models;
using Valsanix.Report.Models.Connections;

namespace Valsanix.Report.DataAccess.Extentions
{
    public static class SqlExtentions
    {
        /// <summary>
        /// Opens and at once disposes a connection built from the report connection. Any exception,
        /// including a malformed connection string, is returned in the result rather than thrown,
        /// and IsValid is left unset.
        /// </summary>
        public static ValidityResult CanConnect(this ReportSqlConnection connection)
        {
            try
            {
                using (var con = new SqlConnection(connection.GetConnectionString()))
                    con.Open();
                return new ValidityResult {IsValid = true};
            }
            catch (Exception ex)
            {
                return new ValidityResult {Exception = ex};
            }
        }

        /// <summary>
        /// A cancelled open returns a result with neither IsValid nor Exception set. A null
        /// Exception therefore separates cancellation from a real failure, and this catch must stay
        /// before the general one.
        /// </summary>
        public static async Task<ValidityResult> CanConnectAsync(this ReportSqlConnection connection, CancellationToken token = new CancellationToken())
        {
            try
            {
                using (var con = new SqlConnection(connection.GetConnectionString()))
                    await con.OpenAsync(token);
                return new ValidityResult {IsValid = true};
            }
            catch (TaskCanceledException)
            {
                return new ValidityResult {Exception = null};
            }
            catch (Exception ex)
            {
                return new ValidityResult {Exception = ex};
            }
        }

        /// <summary>
        /// A row with a blank instance name becomes just the server name; otherwise it becomes
        /// server and instance joined by a backslash, e.g. HOST and SQLEXPRESS give
        /// HOST\SQLEXPRESS. The list is then sorted.
        /// </summary>
        public static List<string> GetServerNames() => System.Data.Sql.SqlDataSourceEnumerator.Instance
            .GetDataSources()
            .Rows
            .Cast<System.Data.DataRow>()
            .Select(row => string.IsNullOrWhiteSpace(row["InstanceName"].ToString()) ? row["ServerName"].ToString() : $"{row["ServerName"]}\\{row["InstanceName"]}")
            .OrderBy(s => s)
            .ToList();

        /// <summary>
        /// Runs the blocking enumeration on the thread pool, and the token cannot stop it once it
        /// has started. IsCancelled only records whether cancellation was requested by the time it
        /// finished.
        /// </summary>
        public static async Task<SqlObjectList> GetServerNamesAsync(CancellationToken token)
        {
            return new SqlObjectList(await Task.Run(() => GetServerNames(), token), token.IsCancellationRequested);
        }

        /// <summary>
        /// Returns names in query order, each read through GetValue&lt;string&gt;. Any failure,
        /// from opening the connection to reading rows, returns null rather than an empty list.
        /// </summary>
        public static List<string> GetDatabaseNames(string connectionString)
        {
            try
            {
                var databaseNames = new List<string>();
                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    using (var cmd = new SqlCommand("SELECT name FROM SYS.DATABASES WHERE owner_sid != 0x01ORder By 1", conn))
                        using (var dr = cmd.ExecuteReader())
                            while (dr.Read())
                                databaseNames.Add(dr.GetValue<string>("name"));
                }

                return databaseNames;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Async form of GetDatabaseNames. Every exception, cancellation included, is swallowed and
        /// yields null Values, while IsCancelled tells whether the token had been cancelled.
        /// </summary>
        public static async Task<SqlObjectList> GetDatabaseNamesAsync(this string connectionString, CancellationToken token)
        {
            try
            {
                var list = new List<string>();
                using (var con = new SqlConnection(connectionString))
                {
                    await con.OpenAsync(token);
                    using (var cmd = new SqlCommand("SELECT name FROM SYS.DATABASES WHERE owner_sid != 0x01ORder By 1", con))
                    using (var dr = await cmd.ExecuteReaderAsync(token))
                        while (await dr.ReadAsync(token))
                            list.Add(dr.GetValue<string>("name"));
                }
                return new SqlObjectList(list, token.IsCancellationRequested);
            }
            catch
            {
                return new SqlObjectList(null, token.IsCancellationRequested);
            }
        }
    }

    public static class SqlCommandExtentions
    {
        /// <summary>
        /// Enum targets, either System.Enum itself or a concrete enum whose base type is
        /// System.Enum, are read as a string first and then converted; all other types go straight
        /// through ConvertTo.
        /// </summary>
        public static T ExecuteScalar<T>(this SqlCommand command)
        {
            if (typeof(T) == typeof(Enum) || typeof(T).BaseType == typeof(Enum))
                return command.ExecuteScalar().ConvertTo<string>().ConvertToEnum<T>();
            return command.ExecuteScalar().ConvertTo<T>();
        }

        public static async Task<T> ExecuteScalarAsync<T>(this SqlCommand command)
        {
            var obj = await command.ExecuteScalarAsync();
            if (typeof(T) == typeof(Enum) || typeof(T).BaseType == typeof(Enum))
                return obj.ConvertTo<string>().ConvertToEnum<T>();
            return obj.ConvertTo<T>();
        }
    }

    public static class SqlDataReaderExtentions
    {
        /// <summary>
        /// A typed read of a column whose stored type differs, e.g. an int column read as long,
        /// throws. It then falls back to ConvertTo on the raw value.
        /// </summary>
        public static T GetValue<T>(this SqlDataReader reader, string name)
        {
            if (CheckForNull(reader, name, out T nullValue))
                return nullValue;
            if (CheckEnum(reader, name, out T enumValue))
                return enumValue;
            var ordinal = reader.GetOrdinal(name);
            try
            {
                return reader.GetFieldValue<T>(ordinal);
            }
            catch
            {
                return reader[name].ConvertTo<T>();
            }
        }

        /// <summary>
        /// The column must hold a string. For any other stored type the direct cast throws
        /// InvalidCastException, and the exception reaches the caller.
        /// </summary>
        private static bool CheckEnum<T>(SqlDataReader reader, string name, out T convertToEnum)
        {
            if (typeof(T) == typeof(Enum) || typeof(T).BaseType == typeof(Enum))
            {
                convertToEnum = ((string) reader[name]).ConvertToEnum<T>();
                return true;
            }
            convertToEnum = default(T);
            return false;
        }

        /// <summary>
        /// Only a missing reader or a DBNull value counts as null. A column name the reader lacks
        /// makes the indexer throw instead.
        /// </summary>
        private static bool CheckForNull<T>(SqlDataReader reader, string name, out T value)
        {
            value = default(T);
            return reader == null || reader[name] == DBNull.Value;
        }

        /// <summary>
        /// Same steps as GetValue&lt;T&gt;, but the typed read is awaited with the token. Any
        /// exception from it, a cancellation included, lands in the catch and falls back to
        /// ConvertTo.
        /// </summary>
        public static async Task<T> GetValueAsync<T>(this SqlDataReader reader, string name, CancellationToken cancellationToken = new CancellationToken())
        {
            if (reader == null || reader[name] == DBNull.Value)
                return default(T);
            if (typeof(T) == typeof(Enum) || typeof(T).BaseType == typeof(Enum))
                return ((string) reader[name]).ConvertToEnum<T>();
            try
            {
                var ordinal = reader.GetOrdinal(name);
                return await reader.GetFieldValueAsync<T>(ordinal, cancellationToken);
            }
            catch (Exception)
            {
                return reader[name].ConvertTo<T>();
            }
        }

        /// <summary>
        /// Conversion problems never escape this method. Any exception yields default(T), except
        /// for enums, which fall back to the first name Enum.GetNames returns for T.
        /// </summary>
        public static T GetValueOrDefault<T>(this SqlDataReader reader, string name)
        {
            try
            {
                if (reader == null || reader[name] == DBNull.Value)
                    return default(T);
                if (typeof(T) == typeof(Enum) || typeof(T).BaseType == typeof(Enum))
                    return ((string) reader[name]).ConvertToEnum<T>();

                return reader.GetValue<T>(name);
            }
            catch
            {
                if (typeof(T) == typeof(Enum) || typeof(T).BaseType == typeof(Enum))
                    return Enum.GetNames(typeof(T)).First().ConvertToEnum<T>();

                return default(T);
            }
        }

        /// <summary>
        /// GetValue already retries failed typed reads through ConvertTo, so false here means
        /// ConvertTo or the enum conversion failed with a cast, format or overflow error. Other
        /// exceptions, such as an unknown column, are rethrown.
        /// </summary>
        public static bool TryGetValue<T>(this SqlDataReader reader, string name, out T output)
        {
            try
            {
                output = reader.GetValue<T>(name);
                return true;
            }
            catch (Exception ex)
            {
                if (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                    output = default(T);
                    return false;
                }
                throw;
            }
        }
    }
}
