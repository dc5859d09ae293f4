/*
 * Helper methods over WPFLocalizeExtension and this assembly's resources. GetLocalizedValue and
 * GetLocalizedValueMahAppExtentionsColor read entries in the dictionary's current culture and
 * return default(T) when nothing is found. GetStiLocalizationXml scans the assembly's compiled WPF
 * resource bundle for an STI XML file. GetAvailableCultures checks every system culture for a
 * resource set of Language. The LanguageRepository constructor fills its culture list from
 * GetAvailableCultures, and SetCulture loads its XML with GetStiLocalizationXml.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using WPFLocalizeExtension.Engine;
using Valsanix.Report.Common;
using Valsanix.Report.Languages.Resources;

namespace Valsanix.Report.Languages
{
    public static class LocalizationExtentions
    {
        /// <summary>
        /// Gets the localized value.
        /// </summary>
        /// <param name="key">The key.</param>
        public static T GetLocalizedValue<T>(this string key)
        {
            var localizedValue = LocalizeDictionary.Instance.GetLocalizedObject(key, null, LocalizeDictionary.Instance.Culture);
            if (localizedValue != null)
            {
                return localizedValue.ConvertTo<T>();
            }
            // A missing key gives default(T): null for a string, 0 for an int.
            return default(T);
        }

        /// <summary>
        /// Gets the localized value mah application extentions color.
        /// </summary>
        /// <param name="key">The key.</param>
        public static T GetLocalizedValueMahAppExtentionsColor<T>(this string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return default(T);
            // "Dark Blue" is looked up as "Color_Dark_Blue" in the "Color" dictionary of the
            // Valsanix.Report.MahAppExtentions assembly.
            var value = LocalizeDictionary.Instance.GetLocalizedObject("Valsanix.Report.MahAppExtentions", "Color" , $"Color_{key.Replace(' ', '_')}", LocalizeDictionary.Instance.Culture);
            if(value != null)
            {
                return value.ConvertTo<T>();
            }
            return default(T);
        }


        public static Stream GetStiLocalizationXml(this string stiLocalizationFile)
        {
            var assembly = typeof(Language).Assembly;
            // WPF puts the assembly's compiled resources into the bundle "<assembly
            // name>.g.resources".
            var resourceName = $"{assembly.GetName().Name}.g.resources";
            var languageKey = $"resources/sti/{stiLocalizationFile}.xml";

            DictionaryEntry stiXml;

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null) throw new Exception("Could not find language resources");

                // Keys are compared without case, so the file name "EN" matches
                // "resources/sti/en.xml".
                stiXml = new ResourceReader(stream)
                .Cast<DictionaryEntry>()
                .FirstOrDefault(s => s.Key.ToString().Equals(languageKey, StringComparison.InvariantCultureIgnoreCase));
            }
            
            // DictionaryEntry is a struct, so when nothing matches FirstOrDefault returns an entry
            // whose Key is null.
            if(stiXml.Key == null)
            {
                throw new Exception($"Could not find language resources for key {languageKey}");
            }

            return (Stream)stiXml.Value;
        }

        public static IEnumerable<CultureInfo> GetAvailableCultures()
        {
            var result = new List<CultureInfo>();
            var rm = new ResourceManager(typeof(Language));
    
            foreach(var culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                try
                {
                    // The invariant culture is skipped so that only cultures with their own
                    // translations are listed.
                    if (culture.Equals(CultureInfo.InvariantCulture))
                    { 
                        continue; //do not use "==", won't work
                    }

                    // Because tryParents is false, a culture is counted only if it has its own
                    // resource set and does not just fall back to a parent culture.
                    var rs = rm.GetResourceSet(culture, true, false);
                    if (rs != null)
                    {
                        result.Add(culture);
                    }
                        
                }
                catch (CultureNotFoundException)
                {
                    // NOP
                }
            }

            return result;
        }
    }
}
