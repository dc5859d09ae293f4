/*
 * Lists the available themes and accents and switches the running application to one of them.
 * ChangeAppTheme takes either names, both null by default, or a stored ColorSchemeOptions.
 */
using System.Collections.Generic;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// The application's themes and accents.
    /// </summary>
    public interface IThemeService
    {
        List<AccentColorData> GetAccent { get; }

        List<ThemeColorData> GetThemes { get; }

        void ChangeAppTheme(string theme = null, string accent = null);

        void ChangeAppTheme(ColorSchemeOptions colorSchemeOptions);
    }
}
