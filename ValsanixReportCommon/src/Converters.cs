/*
 * Maps a SQL Server column type name to the CLR type that holds its values, through one static
 * switch.
 */
using System;

namespace Valsanix.Report.Common
{
    public static class Converters
    {
        /// <summary>
        /// Maps a SQL Server type name to the CLR type of its values; a nullable value type becomes
        /// Nullable&lt;T&gt;. Unknown names map to object.
        /// </summary>
        public static Type GetClrType(string sqlTypeName, bool nullable)
        {
            Type type;
            // Trimming and lower-casing let " NVarChar " match; a null name makes the switch value
            // null, which falls through to object.
            switch (sqlTypeName?.Trim().ToLowerInvariant())
            {
                case "bigint": type = typeof(long); break;
                case "int": type = typeof(int); break;
                case "smallint": type = typeof(short); break;
                case "tinyint": type = typeof(byte); break;
                case "bit": type = typeof(bool); break;
                case "decimal":
                case "numeric":
                case "money":
                case "smallmoney": type = typeof(decimal); break;
                case "float": type = typeof(double); break;
                case "real": type = typeof(float); break;
                case "date":
                case "datetime":
                case "datetime2":
                case "smalldatetime": type = typeof(DateTime); break;
                case "datetimeoffset": type = typeof(DateTimeOffset); break;
                case "time": type = typeof(TimeSpan); break;
                case "uniqueidentifier": type = typeof(Guid); break;
                case "char":
                case "nchar":
                case "varchar":
                case "nvarchar":
                case "text":
                case "ntext":
                // Strings, like byte arrays below, are returned at once: they are reference types
                // and cannot be wrapped in Nullable, so the nullable flag is ignored for them.
                case "xml": return typeof(string);
                case "binary":
                case "varbinary":
                case "image":
                case "timestamp":
                case "rowversion": return typeof(byte[]);
                default: return typeof(object);
            }
            // Only value types reach this point. For example, "int" with nullable true gives
            // typeof(int?), and with false plain typeof(int).
            return nullable ? typeof(Nullable<>).MakeGenericType(type) : type;
        }
    }
}
