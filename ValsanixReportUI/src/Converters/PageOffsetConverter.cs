using System;
using System.Globalization;
using System.Windows.Data;

namespace Valsanix.Report.UI.Converters
{
    /// <summary>
    /// Adds the parameter to a page number, so 3 with "-1" gives 2, for a pager's previous and
    /// next buttons.
    /// </summary>
    [ValueConversion(typeof(int), typeof(int))]
    public class PageOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value + int.Parse((string)parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
