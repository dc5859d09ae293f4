// Stand-in for WPFLocalizeExtension's LocExtension: {lex:Loc Key} shows the key's text from
// LocalizeDictionary and shows it again in the new language when the dictionary's culture changes.
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    [MarkupExtensionReturnType(typeof(object))]
    public class LocExtension : MarkupExtension
    {
        public LocExtension()
        {
        }

        public LocExtension(string key)
        {
            Key = key;
        }

        /// <summary>
        /// "Key", "Dictionary:Key" or "Assembly:Dictionary:Key".
        /// </summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A binding to the dictionary's Culture: each change raises PropertyChanged and the
            // converter reads the key again for the new culture.
            var binding = new Binding(nameof(LocalizeDictionary.Culture))
            {
                Source = LocalizeDictionary.Instance,
                Mode = BindingMode.OneWay,
                Converter = new CultureToValueConverter(),
                ConverterParameter = Key
            };
            return binding.ProvideValue(serviceProvider);
        }

        private class CultureToValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var key = (string)parameter;
                var localized = LocalizeDictionary.Instance.GetLocalizedObject(key, null, value as CultureInfo);
                if (localized == null) return key;
                return targetType == typeof(string) ? localized.ToString() : localized;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
