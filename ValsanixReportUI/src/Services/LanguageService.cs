/*
 * Passes the culture list through from the language repository. On a culture change it loads the
 * Stimulsoft localization stream returned by the repository into StiOptions.Localization, so the
 * Stimulsoft components follow the application's language.
 */
using System.Collections.Generic;
using Stimulsoft.Report;
using Valsanix.Report.Languages;
using Valsanix.Report.Models;

namespace Valsanix.Report.UI.Services
{
    public class LanguageService : ILanguageService
    {
        private readonly ILanguageRepository _languageRepository;

        public LanguageService(ILanguageRepository languageRepository)
        {
            _languageRepository = languageRepository;
        }

        public List<CultureInfoFlagViewModel> GetCultures()
        {
            return _languageRepository.GetCultures();
        }

        public void SetCulture(string name)
        {
            // The repository hands back the culture's Stimulsoft texts; a blank name changes
            // nothing and gives no stream.
            using (var stiLocalization = _languageRepository.SetCulture(name))
            {
                // The using disposes the stream as soon as Load returns, so Load must have read
                // all of it by then.
                if (stiLocalization != null)
                    StiOptions.Localization.Load(stiLocalization);
            }
        }
    }
}
