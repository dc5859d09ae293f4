// Stand-in for MahApps.Metro: an app theme (light or dark base) with its colours as "#AARRGGBB" strings.
using System.Collections.Generic;

namespace MahApps.Metro
{
    public class AppTheme
    {
        public AppTheme(string name, IReadOnlyDictionary<string, string> resources)
        {
            Name = name;
            Resources = resources;
        }

        public string Name { get; }

        /// <summary>
        /// WhiteColor (background) and BlackColor (text).
        /// </summary>
        public IReadOnlyDictionary<string, string> Resources { get; }
    }
}
