// Stand-in for the reporting engine's localization: the texts its designer and viewer show, read
// from an XML document such as
// <Localization language="English"><Buttons><Save>Save</Save></Buttons></Localization>
// where each entry is found by its group and key ("Buttons", "Save").
using System.IO;
using System.Xml.Linq;

namespace Stimulsoft.Report
{
    public static partial class StiOptions
    {
        public static class Localization
        {
            private static System.Collections.Generic.Dictionary<string, string> _entries =
                new System.Collections.Generic.Dictionary<string, string>();

            /// <summary>
            /// The language attribute of the loaded document; null for the built-in texts.
            /// </summary>
            public static string Language { get; private set; }

            public static void Load(Stream stream)
            {
                var root = XDocument.Load(stream).Root;
                var entries = new System.Collections.Generic.Dictionary<string, string>();
                foreach (var group in root.Elements())
                {
                    foreach (var entry in group.Elements())
                        entries[Key(group.Name.LocalName, entry.Name.LocalName)] = entry.Value;
                }

                _entries = entries;
                Language = (string)root.Attribute("language");
            }

            /// <summary>
            /// Goes back to the built-in texts.
            /// </summary>
            public static void LoadDefault()
            {
                _entries = new System.Collections.Generic.Dictionary<string, string>();
                Language = null;
            }

            /// <summary>
            /// The loaded text for the entry, or the built-in text when none is loaded.
            /// </summary>
            public static string Get(string group, string key, string builtInText)
            {
                return _entries.TryGetValue(Key(group, key), out var text) ? text : builtInText;
            }

            private static string Key(string group, string key) => $"{group}.{key}";
        }
    }
}
