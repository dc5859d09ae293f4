// Stand-in for MahApps.Metro: an accent (colour scheme) by name with its colours as "#AARRGGBB" strings.
using System.Collections.Generic;

namespace MahApps.Metro
{
    public class Accent
    {
        public Accent(string name, IReadOnlyDictionary<string, string> resources)
        {
            Name = name;
            Resources = resources;
        }

        public string Name { get; }

        /// <summary>
        /// AccentBaseColor, AccentColor, AccentColor2..4, HighlightColor, IdealForegroundColor.
        /// </summary>
        public IReadOnlyDictionary<string, string> Resources { get; }
    }
}
