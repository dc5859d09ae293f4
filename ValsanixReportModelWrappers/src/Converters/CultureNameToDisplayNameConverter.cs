/*
 * Turns a culture name into a localized display name by looking up the key "Language_" plus the
 * value. For example, "de-DE" looks up "Language_de-DE". Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valsanix.Report.Languages;

namespace Valsanix.Report.ModelWrappers.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class CultureNameToDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => $"Language_{value}".GetLocalizedValue<string>();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
