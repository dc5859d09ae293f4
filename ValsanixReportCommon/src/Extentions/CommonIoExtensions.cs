using System;
using System.IO;

namespace Valsanix.Report.Common.Extentions
{
    public static class CommonIoExtensions
    {
        /// <summary>
        /// Creates a new, empty folder under the system's temp path.
        /// </summary>
        public static DirectoryInfo GetTempPath()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        /// <summary>
        /// The folder the program runs from.
        /// </summary>
        public static string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Copies every file and subfolder of source into target, overwriting files of the same name.
        /// </summary>
        public static void CopyAll(this DirectoryInfo source, DirectoryInfo target)
        {
            Directory.CreateDirectory(target.FullName);
            foreach (var file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            foreach (var directory in source.GetDirectories())
                directory.CopyAll(target.CreateSubdirectory(directory.Name));
        }
    }
}
