using System;

namespace Valsanix.Report.Models.Emails
{
    /// <summary>
    /// A prepared message sent through the host it names.
    /// </summary>
    public class MailTemplate
    {
        public MailTemplate()
        {
            Id = Guid.NewGuid();
            MailMessage = new MailMessage();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid MailHostConfigurationId { get; set; }
        public MailMessage MailMessage { get; set; }
    }
}
