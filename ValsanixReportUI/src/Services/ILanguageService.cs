using System.Collections.Generic;
using Valsanix.Report.Models;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// The interface languages and the switch between them.
    /// </summary>
    public interface ILanguageService
    {
        List<CultureInfoFlagViewModel> GetCultures();

        /// <summary>
        /// Switches the application and the report designer and viewer to the culture.
        /// </summary>
        void SetCulture(string name);
    }
}
