using Microsoft.Win32;

namespace Valsanix.Report.Common
{
    public static class RegistryReader
    {
        /// <summary>
        /// Reads a value from the 32-bit view of the registry; a missing key or value gives default(T).
        /// </summary>
        public static T Get32BitRegisteryValue<T>(RegistryHive hive, string key, string name)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
            using (var subKey = baseKey.OpenSubKey(key))
            {
                return subKey == null ? default(T) : subKey.GetValue(name).ConvertTo<T>();
            }
        }
    }
}
