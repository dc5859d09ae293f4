/*
 * Defines a contract to list cultures as flag view models, look one up by name, and set one, which
 * returns a stream.
 */
using Valsanix.Report.Models;
using System.Collections.Generic;
using System.IO;

namespace Valsanix.Report.Languages
{
    public interface ILanguageRepository
    {
        List<CultureInfoFlagViewModel> GetCultures();

        CultureInfoFlagViewModel GetCultureByName(string name);

        Stream SetCulture(string name);
    }
}
