// Stand-in for the reporting engine's designer/viewer themes: the Office 2013 look in a base
// colour (White, light or dark grey) with an accent style. Kept free of WPF types so the theme
// choice can be made without loading WPF.
namespace Stimulsoft.Report.Wpf
{
    public enum StiOffice2013Theme
    {
        White,
        LightGray,
        DarkGray
    }

    /// <summary>
    /// The accent colours, named as the application's accents so an accent name parses into a
    /// style; 11 is Cobalt, the default.
    /// </summary>
    public enum StiOffice2013ThemeStyle
    {
        Red,
        Green,
        Blue,
        Purple,
        Orange,
        Lime,
        Emerald,
        Teal,
        Cyan,
        Indigo,
        Violet,
        Cobalt,
        Pink,
        Magenta,
        Crimson,
        Amber,
        Yellow,
        Brown,
        Olive,
        Steel,
        Mauve,
        Taupe,
        Sienna
    }

    public static class StiThemesHelper
    {
        public static StiOffice2013Theme Theme { get; private set; }

        public static StiOffice2013ThemeStyle Style { get; private set; } = StiOffice2013ThemeStyle.Cobalt;

        public static void SetOffice2013ThemeInfo(StiOffice2013Theme theme, StiOffice2013ThemeStyle style)
        {
            Theme = theme;
            Style = style;
        }
    }
}
