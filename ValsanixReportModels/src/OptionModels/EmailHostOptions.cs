/*
 * Keeps the SMTP hosts and mail templates of the options; both lists start empty, and a template
 * names its host by MailHostConfigurationId.
 */
using System.Collections.Generic;
using Valsanix.Report.Models.Emails;

namespace Valsanix.Report.Models.OptionModels
{
    public class EmailHostOptions
    {
        public EmailHostOptions()
        {
            MailHostConfigurations = new List<MailHostConfiguration>();
            MailTemplates = new List<MailTemplate>();
        }

        public List<MailHostConfiguration> MailHostConfigurations { get; set; }
        public List<MailTemplate> MailTemplates { get; set; }
    }
}
