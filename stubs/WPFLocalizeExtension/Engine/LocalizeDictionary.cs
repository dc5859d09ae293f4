// Stand-in for WPFLocalizeExtension's LocalizeDictionary (WPFLocalizeExtension.Engine): the shared
// culture and the lookup of localized values in an assembly's compiled .resx resources. It loads no
// WPF type, so it also runs where WPF is missing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary : INotifyPropertyChanged
    {
        private readonly Dictionary<string, ResourceManager> _resourceManagers = new Dictionary<string, ResourceManager>();
        private CultureInfo _culture = CultureInfo.CurrentUICulture;
        private bool _includeInvariantCulture = true;

        private LocalizeDictionary()
        {
            MergedAvailableCultures = new ObservableCollection<CultureInfo> { CultureInfo.InvariantCulture };
        }

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assembly and dictionary (resource file name) used when a key names neither.
        /// </summary>
        public string DefaultAssembly { get; set; }

        public string DefaultDictionary { get; set; }

        /// <summary>
        /// When true, setting <see cref="Culture"/> also sets the current thread's cultures.
        /// </summary>
        public bool SetCurrentThreadCulture { get; set; }

        public ObservableCollection<CultureInfo> MergedAvailableCultures { get; }

        public bool IncludeInvariantCulture
        {
            get { return _includeInvariantCulture; }
            set
            {
                _includeInvariantCulture = value;
                var hasInvariant = MergedAvailableCultures.Contains(CultureInfo.InvariantCulture);
                if (value && !hasInvariant)
                {
                    MergedAvailableCultures.Insert(0, CultureInfo.InvariantCulture);
                }
                else if (!value && hasInvariant)
                {
                    MergedAvailableCultures.Remove(CultureInfo.InvariantCulture);
                }
            }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                _culture = value;
                if (SetCurrentThreadCulture)
                {
                    Thread.CurrentThread.CurrentCulture = _culture;
                    Thread.CurrentThread.CurrentUICulture = _culture;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
            }
        }

        /// <summary>
        /// Looks a key up; it may be given as "Key", "Dictionary:Key" or "Assembly:Dictionary:Key",
        /// the missing parts taken from the defaults. The target is not used here.
        /// </summary>
        public object GetLocalizedObject(string key, object target, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(key)) return null;
            var parts = key.Split(':');
            var assembly = parts.Length > 2 ? parts[parts.Length - 3] : DefaultAssembly;
            var dictionary = parts.Length > 1 ? parts[parts.Length - 2] : DefaultDictionary;
            return GetLocalizedObject(assembly, dictionary, parts[parts.Length - 1], culture);
        }

        /// <summary>
        /// Reads the key from the resource named "*.&lt;dictionary&gt;.resources" in the named
        /// assembly, for the culture (falling back as the resource manager does). Gives null when
        /// the assembly, the dictionary or the key is missing.
        /// </summary>
        public object GetLocalizedObject(string assembly, string dictionary, string key, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(assembly) || string.IsNullOrEmpty(dictionary) || string.IsNullOrEmpty(key)) return null;
            var resourceManager = GetResourceManager(assembly, dictionary);
            return resourceManager?.GetObject(key, culture ?? Culture);
        }

        private ResourceManager GetResourceManager(string assemblyName, string dictionary)
        {
            var cacheKey = assemblyName + ":" + dictionary;
            lock (_resourceManagers)
            {
                ResourceManager resourceManager;
                if (_resourceManagers.TryGetValue(cacheKey, out resourceManager)) return resourceManager;

                var assembly = FindAssembly(assemblyName);
                var suffix = "." + dictionary + ".resources";
                var resourceName = assembly?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix, StringComparison.Ordinal));
                if (resourceName == null) return null;

                resourceManager = new ResourceManager(resourceName.Substring(0, resourceName.Length - ".resources".Length), assembly);
                _resourceManagers[cacheKey] = resourceManager;
                return resourceManager;
            }
        }

        private static Assembly FindAssembly(string name)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (assembly != null) return assembly;
            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
