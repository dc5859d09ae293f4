/*
 * Describes an attachment by id, name, path and size; reads no file.
 */
using System;

namespace Valsanix.Report.Models.Emails
{
    public class MailAttachment
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public long Size { get; set; }
    }
}
