/*
 * Connects the MahApps.Metro ThemeManager to the app's option models. The current and available
 * themes and accents are read from ThemeManager on every access and mapped to ThemeColorData and
 * AccentColorData. SetTheme applies a theme and accent by name, keeping the current one for any
 * part it cannot find.
 */
using System.Collections.Generic;
using System.Linq;
using MahApps.Metro;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.MahAppExtentions
{
    /// <summary>
    /// Reads and changes the app style through the ThemeManager; colours are handed on as
    /// "#AARRGGBB" strings.
    /// </summary>
    public class ThemeRepository : IThemeRepository
    {
        /// <summary>
        /// DetectAppStyle is asked again on each read, so the value follows style changes made
        /// anywhere in the app.
        /// </summary>
        public ThemeColorData CurrentThemeData => ToThemeColorData(ThemeManager.DetectAppStyle().Item1);

        public AccentColorData CurrentAccentData => ToAccentColorData(ThemeManager.DetectAppStyle().Item2);

        /// <summary>
        /// A fresh list is built on every read, so changing it does not affect the ThemeManager.
        /// </summary>
        public List<AccentColorData> GetAvailableAccent => ThemeManager.Accents.Select(ToAccentColorData).ToList();

        public List<ThemeColorData> GetAvailableTheme => ThemeManager.AppThemes.Select(ToThemeColorData).ToList();

        public void SetTheme(string theme, string accent)
        {
            var currentStyle = ThemeManager.DetectAppStyle();
            // For a name it does not know, GetAppTheme returns null, and GetAccent likewise below,
            // so the current theme or accent is kept.
            var newTheme = ThemeManager.GetAppTheme(theme) ?? currentStyle.Item1;
            var newAccent = ThemeManager.GetAccent(accent) ?? currentStyle.Item2;
            ThemeManager.ChangeAppStyle(newAccent, newTheme);
        }

        private static ThemeColorData ToThemeColorData(AppTheme appTheme)
        {
            // A theme's background colour comes from its WhiteColor resource and its text colour
            // from BlackColor. The resource values are assigned as they stand.
            return new ThemeColorData
            {
                Name = appTheme.Name,
                ColorBrush = appTheme.Resources["WhiteColor"],
                ForgroundColor = appTheme.Resources["BlackColor"]
            };
        }

        private static AccentColorData ToAccentColorData(Accent accent)
        {
            // An accent's colour is its AccentColor resource, and its text colour the
            // IdealForegroundColor resource.
            return new AccentColorData
            {
                Name = accent.Name,
                ColorBrush = accent.Resources["AccentColor"],
                ForgroundColor = accent.Resources["IdealForegroundColor"]
            };
        }
    }
}
