using System.Collections.Generic;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.MahAppExtentions
{
    /// <summary>
    /// The app themes and accents on offer, the current ones, and switching them.
    /// </summary>
    public interface IThemeRepository
    {
        ThemeColorData CurrentThemeData { get; }
        AccentColorData CurrentAccentData { get; }
        List<AccentColorData> GetAvailableAccent { get; }
        List<ThemeColorData> GetAvailableTheme { get; }

        /// <summary>
        /// A null or unknown name keeps the current theme or accent.
        /// </summary>
        void SetTheme(string theme, string accent);
    }
}
