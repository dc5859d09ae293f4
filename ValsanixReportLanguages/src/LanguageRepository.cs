/*
 * Makes languages available to the app and switches between them. The constructor sets up the
 * shared WPFLocalizeExtension dictionary. It then adds each culture that has its own resource set,
 * so GetCultures and GetCultureByName can list them as flag view models. SetCulture must change
 * the culture first, because the "Sti_Localization" lookup reads the dictionary's current culture.
 * That lookup gives the name of the embedded STI XML, which is returned as a stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Valsanix.Report.Common;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Models;
using WPFLocalizeExtension.Engine;

namespace Valsanix.Report.Languages
{
    class LanguageRepository : ILanguageRepository
    {
        private readonly ILogger _log;

        public LanguageRepository(ILogger log)
        {
            _log = log;
            // Setting the dictionary's culture also updates the current thread's culture, and the
            // invariant culture is left out of the available list.
            LocalizeDictionary.Instance.SetCurrentThreadCulture = true;
            LocalizeDictionary.Instance.IncludeInvariantCulture = false;
            
            foreach (var cultureInfo in LocalizationExtentions.GetAvailableCultures().ToList())
            {
                // Cultures are matched by Name, so a culture already in the merged list is not
                // added a second time.
                if (LocalizeDictionary.Instance.MergedAvailableCultures.All(c => c.Name != cultureInfo.Name))
                {
                    LocalizeDictionary.Instance.MergedAvailableCultures.Add(cultureInfo);
                }
            }
        }

        public List<CultureInfoFlagViewModel> GetCultures()
        {
            // A blank name (the invariant culture) is skipped. "en-GB" becomes DisplayName
            // "en_GB", which sets the sort order, and its flag is Resources/Flags/en-GB.jpg.
            return LocalizeDictionary.Instance.MergedAvailableCultures.Where(c => !string.IsNullOrWhiteSpace(c.Name)).Select(cultureInfo => new CultureInfoFlagViewModel { Name = cultureInfo.Name, DisplayName = cultureInfo.Name.Replace('-', '_'), Flag = $"/Valsanix.Report.Languages;component/Resources/Flags/{cultureInfo.Name}.jpg" }).OrderBy(c => c.DisplayName).ToList();
        }

        public CultureInfoFlagViewModel GetCultureByName(string name)
        {
            // If the name is not found, "en-GB" is used instead, and null is returned if that is
            // absent too.
            return GetCultures().FirstOrDefault(c => c.Name == name) ?? GetCultures().FirstOrDefault(c => c.Name == "en-GB");
        }

        public Stream SetCulture(string name)
        {
            // An empty name returns null and leaves every culture setting unchanged.
            if (string.IsNullOrWhiteSpace(name)) return null;

            _log.Debug($"Loading culture {name}");

            var culture = CultureInfo.GetCultureInfo(name);
            LocalizeDictionary.Instance.Culture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            // These defaults apply to threads created after this call.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            // Get the STI Language File
            var stiLocalizationFile = "Sti_Localization".GetLocalizedValue<string>();
            // The key is read in the culture just set, so each language names its own STI file.
            if (string.IsNullOrWhiteSpace(stiLocalizationFile))
            {
                throw new Exception($"Sti_Localization tag could not be found in Localisation file for {name} ");
            }

            var stream = stiLocalizationFile.GetStiLocalizationXml();
            if (stream == null)
            {
                throw new Exception($"Sti_Localization: '{stiLocalizationFile}' is not valid or do not match any of the existing sti xml file");
            }


            return stream;
        }
    }
}
