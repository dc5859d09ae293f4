/*
 * Static helpers. One reads a database instance name from the machine-wide registry and returns
 * null if the read throws. The other returns this assembly's configuration attribute string, or an
 * empty string.
 */
using System.Linq;
using Microsoft.Win32;
using System;
using System.Reflection;
using Valsanix.Report.Common;

namespace Valsanix.Report.UI.Extentions
{
    public static class CommonFunctions
    {
        public static string GetMultimaxServerNameFromRegistry()
        {
            try
            {
                // On a 64-bit OS the lookup uses the Wow6432Node path, where Windows keeps 32-bit
                // application keys; otherwise it uses the plain SOFTWARE path.
                return Environment.Is64BitOperatingSystem
                    ? RegistryReader.Get32BitRegisteryValue<string>(RegistryHive.LocalMachine,
                        @"SOFTWARE\Wow6432Node\Fenvinor\multiMAX\multiMAX", "DatabaseInstance")
                    : RegistryReader.Get32BitRegisteryValue<string>(RegistryHive.LocalMachine,
                        @"SOFTWARE\Fenvinor\multiMAX\multiMAX",
                        "DatabaseInstance");
            }
            catch
            {
                return null;
            }
        }

        public static string ApplicationVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var attributes = assembly.GetCustomAttributes(true);
            // If the assembly carries no AssemblyConfigurationAttribute, the result is null and
            // the method returns an empty string.
            var result = attributes.OfType<AssemblyConfigurationAttribute>().FirstOrDefault();
            return result?.Configuration ?? String.Empty;
        }
    }
}
