/*
 * Names a recipient by id, name and address, unvalidated.
 */
using System;

namespace Valsanix.Report.Models.Emails
{
    public class MailRecipient
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
