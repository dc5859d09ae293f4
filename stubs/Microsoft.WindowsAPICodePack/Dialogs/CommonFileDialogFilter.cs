// Stand-in for the Windows API Code Pack's file dialog filter: a display name and its extensions
// ("arx" or "arx;mrt"), turned into the framework's "Name (*.arx)|*.arx" form.
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonFileDialogFilter
    {
        private readonly string _displayName;
        private readonly string[] _patterns;

        public CommonFileDialogFilter(string rawDisplayName, string extensionList)
        {
            _displayName = rawDisplayName;
            _patterns = (extensionList ?? string.Empty)
                .Split(new[] { ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Trim().TrimStart('*').TrimStart('.'))
                .Where(e => e.Length > 0)
                .Select(e => "*." + e)
                .ToArray();
        }

        internal string ToFilterString()
        {
            var patterns = _patterns.Length == 0 ? "*.*" : string.Join(";", _patterns);
            return $"{_displayName} ({patterns.Replace(";", ", ")})|{patterns}";
        }
    }
}
