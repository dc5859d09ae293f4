using System;
using System.Globalization;

namespace Valsanix.Report.Common
{
    public static class ObjectExtentions
    {
        /// <summary>
        /// Converts a value read from a resource or a data reader; null and DBNull give default(T).
        /// </summary>
        public static T ConvertTo<T>(this object value)
        {
            if (value == null || value == DBNull.Value)
                return default(T);
            if (value is T typed)
                return typed;

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return value.ToString().ConvertToEnum<T>();
            if (type == typeof(Guid))
                return (T)(object)Guid.Parse(value.ToString());
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses an enum member by name, ignoring case.
        /// </summary>
        public static T ConvertToEnum<T>(this string value)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Enum.Parse(type, value, true);
        }
    }
}
