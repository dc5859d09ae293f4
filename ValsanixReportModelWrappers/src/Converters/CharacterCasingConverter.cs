/*
 * One-way WPF converter that changes the letter case of a bound value's text, using a
 * CharacterCasing name given as the converter parameter. Converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Valsanix.Report.ModelWrappers.Converters
{
    public class CharacterCasingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, a missing parameter, or a parameter that does not parse as a
            // CharacterCasing returns the original value unchanged, not its text.
            if (value == null || parameter == null || !Enum.TryParse(parameter.ToString(), out CharacterCasing characterCasing))
            {
                return value;
            }

            var text = value.ToString();

            switch (characterCasing)
            {
                case CharacterCasing.Lower:
                    // ToLower and ToUpper use the thread's current culture, not the culture
                    // argument.
                    return text.ToLower();
                case CharacterCasing.Normal:
                    return text;
                case CharacterCasing.Upper:
                    return text.ToUpper();
                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
