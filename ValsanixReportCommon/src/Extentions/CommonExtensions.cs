using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace Valsanix.Report.Common.Extentions
{
    public static class CommonExtensions
    {
        // The characters Windows refuses in a file name, whatever system runs the check.
        private static readonly char[] InvalidFileNameChars =
            "\"<>|:*?\\/".ToCharArray().Concat(Enumerable.Range(0, 32).Select(c => (char)c)).Concat(Path.GetInvalidFileNameChars()).ToArray();

        /// <summary>
        /// Returns a new Guid that is not in the given list.
        /// </summary>
        public static Guid CreateNewGuid(List<Guid> existingIds)
        {
            Guid id;
            do
            {
                id = Guid.NewGuid();
            } while (existingIds != null && existingIds.Contains(id));
            return id;
        }

        public static bool IsvalidFileName(this string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName) && fileName.IndexOfAny(InvalidFileNameChars) < 0;
        }

        public static bool IsValidEmailAddress(this string email)
        {
            try
            {
                return new MailAddress(email).Address == email.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when a file can be created and deleted in the folder.
        /// </summary>
        public static bool IsDirectoryWritable(this string path)
        {
            try
            {
                var probe = Path.Combine(path, Path.GetRandomFileName());
                using (File.Create(probe, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The member's [Description] text, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var member = value.GetType().GetField(value.ToString());
            var attribute = member == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(member, typeof(DescriptionAttribute));
            return attribute?.Description ?? value.ToString();
        }
    }
}
