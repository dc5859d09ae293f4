// Stand-in for MahApps.Metro: the app style ThemeManager.IsThemeChanged reports.
using System;

namespace MahApps.Metro
{
    public class OnThemeChangedEventArgs : EventArgs
    {
        public OnThemeChangedEventArgs(AppTheme appTheme, Accent accent)
        {
            AppTheme = appTheme;
            Accent = accent;
        }

        public AppTheme AppTheme { get; }
        public Accent Accent { get; }
    }
}
