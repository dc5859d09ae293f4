using Valsanix.Report.Models.Emails;

namespace Valsanix.Report.EmailManager
{
    /// <summary>
    /// One message to send: the host it goes through, how its body is written, and the message.
    /// </summary>
    public class Envelop
    {
        public Envelop(MailHostConfiguration hostConfiguration, MailMesssageConfiguration messageConfiguration, MailMessage message)
        {
            HostConfiguration = hostConfiguration;
            MessageConfiguration = messageConfiguration;
            Message = message;
        }

        public MailHostConfiguration HostConfiguration { get; }
        public MailMesssageConfiguration MessageConfiguration { get; }
        public MailMessage Message { get; }
    }
}
