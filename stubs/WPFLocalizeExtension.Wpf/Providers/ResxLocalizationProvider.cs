// Stand-in for WPFLocalizeExtension's ResxLocalizationProvider attached properties: setting them on a
// view sets the default assembly and dictionary that LocalizeDictionary reads keys from.
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Providers
{
    public static class ResxLocalizationProvider
    {
        public static readonly DependencyProperty DefaultAssemblyProperty =
            DependencyProperty.RegisterAttached("DefaultAssembly", typeof(string), typeof(ResxLocalizationProvider),
                new PropertyMetadata(null, (d, e) => LocalizeDictionary.Instance.DefaultAssembly = (string)e.NewValue));

        public static readonly DependencyProperty DefaultDictionaryProperty =
            DependencyProperty.RegisterAttached("DefaultDictionary", typeof(string), typeof(ResxLocalizationProvider),
                new PropertyMetadata(null, (d, e) => LocalizeDictionary.Instance.DefaultDictionary = (string)e.NewValue));

        public static string GetDefaultAssembly(DependencyObject obj) => (string)obj.GetValue(DefaultAssemblyProperty);

        public static void SetDefaultAssembly(DependencyObject obj, string value) => obj.SetValue(DefaultAssemblyProperty, value);

        public static string GetDefaultDictionary(DependencyObject obj) => (string)obj.GetValue(DefaultDictionaryProperty);

        public static void SetDefaultDictionary(DependencyObject obj, string value) => obj.SetValue(DefaultDictionaryProperty, value);
    }
}
