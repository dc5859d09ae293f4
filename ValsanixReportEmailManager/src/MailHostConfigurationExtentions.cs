/*
 * Turns a MailHostConfiguration into the MimeMailer that EmailSender and HostConfigurationManager
 * use, and formats connection failures as one line of text.
 */
using System;
using AegisImplicitMail;
using Valsanix.Report.Models.Emails;

namespace Valsanix.Report.EmailManager
{
    internal static class MailHostConfigurationExtentions
    {
        /// <summary>
        /// The user name and password are handed on only when the host requires authorisation.
        /// </summary>
        public static MimeMailer CreateMailer(this MailHostConfiguration configuration)
        {
            var credentials = configuration.UserCredentials;
            // A new mailer is built on every call, so configuration changes apply from the next
            // send or check.
            return new MimeMailer
            {
                Host = configuration.Host,
                Port = configuration.Port,
                SslType = configuration.SslMode,
                AuthenticationMode = credentials.AuthenticationType,
                User = credentials.AuthorisationRequired ? credentials.UserName : null,
                Password = credentials.AuthorisationRequired ? credentials.Password : null
            };
        }

        public static string DescribeFailure(this MailHostConfiguration configuration, Exception exception)
        {
            // GetBaseException reaches the innermost exception, so a wrapped error shows its own
            // message. For example, host "mail" on port 587 gives "mail:587: " followed by that
            // message.
            return string.Format("{0}:{1}: {2}", configuration.Host, configuration.Port, exception.GetBaseException().Message);
        }
    }
}
