// Stand-in for MahApps.Metro: ThemeManager offers the accents and app themes and keeps the current
// app style. It holds plain colour strings only (no WPF); a WPF start applies the style to its
// resources by handling IsThemeChanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MahApps.Metro
{
    public static class ThemeManager
    {
        private static readonly List<Accent> _accents = new List<Accent>
        {
            CreateAccent("Red", 0xE51400),
            CreateAccent("Green", 0x60A917),
            CreateAccent("Blue", 0x1E6FD9),
            CreateAccent("Purple", 0x6459DF),
            CreateAccent("Orange", 0xFA6800),
            CreateAccent("Lime", 0xA4C400),
            CreateAccent("Emerald", 0x008A00),
            CreateAccent("Teal", 0x00ABA9),
            CreateAccent("Cyan", 0x1BA1E2),
            CreateAccent("Cobalt", 0x0050EF),
            CreateAccent("Indigo", 0x6A00FF),
            CreateAccent("Violet", 0xAA00FF),
            CreateAccent("Pink", 0xF472D0),
            CreateAccent("Magenta", 0xD80073),
            CreateAccent("Crimson", 0xA20025),
            CreateAccent("Amber", 0xF0A30A),
            CreateAccent("Yellow", 0xE3C800),
            CreateAccent("Brown", 0x825A2C),
            CreateAccent("Olive", 0x6D8764),
            CreateAccent("Steel", 0x647687),
            CreateAccent("Mauve", 0x76608A),
            CreateAccent("Taupe", 0x87794E),
            CreateAccent("Sienna", 0xA0522D)
        };

        private static readonly List<AppTheme> _appThemes = new List<AppTheme>
        {
            new AppTheme("BaseLight", new Dictionary<string, string> { { "WhiteColor", "#FFFFFFFF" }, { "BlackColor", "#FF000000" } }),
            new AppTheme("BaseDark", new Dictionary<string, string> { { "WhiteColor", "#FF252525" }, { "BlackColor", "#FFFFFFFF" } })
        };

        // The style in force until ChangeAppStyle is called.
        private static AppTheme _currentTheme = _appThemes[0];
        private static Accent _currentAccent = GetAccent("Blue");

        public static event EventHandler<OnThemeChangedEventArgs> IsThemeChanged;

        public static IEnumerable<Accent> Accents => _accents;

        public static IEnumerable<AppTheme> AppThemes => _appThemes;

        /// <summary>
        /// Null when no accent has that name (case-insensitive).
        /// </summary>
        public static Accent GetAccent(string accentName)
        {
            return _accents.FirstOrDefault(a => string.Equals(a.Name, accentName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Null when no theme has that name (case-insensitive).
        /// </summary>
        public static AppTheme GetAppTheme(string appThemeName)
        {
            return _appThemes.FirstOrDefault(t => string.Equals(t.Name, appThemeName, StringComparison.OrdinalIgnoreCase));
        }

        public static Tuple<AppTheme, Accent> DetectAppStyle()
        {
            return Tuple.Create(_currentTheme, _currentAccent);
        }

        public static void ChangeAppStyle(Accent newAccent, AppTheme newTheme)
        {
            if (newAccent == null)
                throw new ArgumentNullException(nameof(newAccent));
            if (newTheme == null)
                throw new ArgumentNullException(nameof(newTheme));

            _currentAccent = newAccent;
            _currentTheme = newTheme;
            IsThemeChanged?.Invoke(null, new OnThemeChangedEventArgs(newTheme, newAccent));
        }

        /// <summary>
        /// Derives the accent's shades from its base colour: the accent colours fade from 80% to
        /// 20% opacity, the highlight is 20% darker, and the text on it is white or black by
        /// brightness.
        /// </summary>
        private static Accent CreateAccent(string name, int rgb)
        {
            int red = (rgb >> 16) & 0xFF, green = (rgb >> 8) & 0xFF, blue = rgb & 0xFF;
            var highlight = ((red * 4 / 5) << 16) | ((green * 4 / 5) << 8) | (blue * 4 / 5);
            var brightness = (red * 299 + green * 587 + blue * 114) / 1000;
            return new Accent(name, new Dictionary<string, string>
            {
                { "AccentBaseColor", ToColor(0xFF, rgb) },
                { "AccentColor", ToColor(0xCC, rgb) },
                { "AccentColor2", ToColor(0x99, rgb) },
                { "AccentColor3", ToColor(0x66, rgb) },
                { "AccentColor4", ToColor(0x33, rgb) },
                { "HighlightColor", ToColor(0xFF, highlight) },
                { "IdealForegroundColor", brightness > 160 ? "#FF000000" : "#FFFFFFFF" }
            });
        }

        private static string ToColor(int alpha, int rgb)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X6}", alpha, rgb);
        }
    }
}
