/*
 * Exposes the current and available theme and accent data from the injected theme repository and
 * forwards theme changes to the repository's SetTheme.
 */
using System.Collections.Generic;
using Valsanix.Report.MahAppExtentions;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.UI.Services
{
    internal class ThemeService : IThemeService
    {
        private readonly IThemeRepository _themeRepository;

        public ThemeService(IThemeRepository themeRepository)
        {
            _themeRepository = themeRepository;
        }

        public ThemeColorData CurrentTheme => _themeRepository.CurrentThemeData;
        public AccentColorData CurrentAccent => _themeRepository.CurrentAccentData;
        public List<AccentColorData> GetAccent => _themeRepository.GetAvailableAccent;
        public List<ThemeColorData> GetThemes => _themeRepository.GetAvailableTheme;

        /// <summary>
        /// Null theme or accent values are passed through unchanged to SetTheme.
        /// </summary>
        public void ChangeAppTheme(string theme = null, string accent = null)
        {
            _themeRepository.SetTheme(theme, accent);
        }

        public void ChangeAppTheme(ColorSchemeOptions colorSchemeOptions)
        {
            // A null options object passes null for both values, the same as calling the other
            // overload with its defaults.
            ChangeAppTheme(colorSchemeOptions?.DefaultTheme, colorSchemeOptions?.DefaultAccent);
        }
    }
}
