/*
 * Holds a message's subject, body, recipients and attachments; both lists start empty, so a new
 * message takes items without null checks.
 */
using System.Collections.Generic;

namespace Valsanix.Report.Models.Emails
{
    public class MailMessage
    {
        public MailMessage()
        {
            Recipients = new List<MailRecipient>();
            Attachments = new List<MailAttachment>();
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public List<MailRecipient> Recipients { get; set; }
        public List<MailAttachment> Attachments { get; set; }
    }
}
