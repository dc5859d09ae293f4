/*
 * One-way WPF converter that returns nine tenths of a double width: 500 becomes 500 - 50 = 450. A
 * null or non-double value fails the cast, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valsanix.Report.UI.Converters
{
    /// <summary>
    /// Calculate From Width with margins
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class WidthToWidthPlusMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var width = (double)value;
            return width - width / 10;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
