using System.Linq;
using System.Reflection;
using System.Text;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Extentions
{
    /// <summary>
    /// Creates a nice string representation of all errors in the complete wrapper class hierarchy.
    /// </summary>
    public static class NotifyDataErrorInfoExtentions
    {
        /// <summary>
        /// Creates a nice string representation of all errors in the complete wrapper class hierarchy.
        /// </summary>
        /// <typeparam name="T">NotifyDataErrorInfoBase</typeparam>
        /// <param name="notifyDataErrorInfoBase"></param>
        /// <returns>a string representation of all errors in the complete wrapper class hierarchy. Returns an empty string if none exists. The String is empty if there is no error
        /// and is "\r\n" terminated for every error
        /// </returns>
        public static string GetValidationErrorList<T>(this T notifyDataErrorInfoBase) where T : NotifyDataErrorInfoBase
        {
            if (!notifyDataErrorInfoBase.HasErrors)
            {
                return string.Empty;
            }

            var result = new StringBuilder();

            // One line per property, e.g. key "Name" with messages "Required" and "Too long" gives
            // "Name: Required, Too long".
            foreach (var error in notifyDataErrorInfoBase.Errors)
            {
                result.AppendLine($"{error.Key}: {error.Value?.Aggregate((a, b) => $"{a}, {b}")}");
            }

            // Reflects over the runtime type, so nested wrappers are found however the wrapper is typed.
            foreach (var prop in notifyDataErrorInfoBase.GetType().GetProperties(BindingFlags.Public| BindingFlags.Instance))
            {
                // Only nested wrappers that currently have errors are descended into; other
                // property values are skipped.
                if (!(prop.GetValue(notifyDataErrorInfoBase) is NotifyDataErrorInfoBase notifyDataErrorInfo) || !notifyDataErrorInfo.HasErrors)
                {
                    continue;
                }

                result.Append(GetValidationErrorList(notifyDataErrorInfo));
            }

            return result.ToString();
        }
    }
}
