using System.Collections.Generic;

namespace Valsanix.Report.Models.Emails
{
    /// <summary>
    /// A message being written, with the hosts it can be sent through.
    /// </summary>
    public class MailEnvelopCreate
    {
        public MailEnvelopCreate()
        {
            MailMessage = new MailMessage();
            HostConfigurations = new List<MailHostConfiguration>();
        }

        public MailMessage MailMessage { get; set; }
        public List<MailHostConfiguration> HostConfigurations { get; set; }
    }
}
