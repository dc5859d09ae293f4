/*
 * Sign-in data for an SMTP host, using the AegisImplicitMail authentication type; it holds no
 * logic.
 */
using AegisImplicitMail;

namespace Valsanix.Report.Models.Emails
{
    public class MailUserCredentials
    {
        public AuthenticationType AuthenticationType { get; set; }
        public bool AuthorisationRequired { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsPlainText { get; set; }
    }
}
