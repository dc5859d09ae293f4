/*
 * Describes an SMTP host and its sign-in; the constructor gives each instance a fresh id and empty
 * credentials, so UserCredentials is non-null until replaced.
 */
using System;
using AegisImplicitMail;

namespace Valsanix.Report.Models.Emails
{
    /// <summary>
    /// An SMTP server that mail is sent through.
    /// </summary>
    public class MailHostConfiguration
    {
        public MailHostConfiguration()
        {
            // Any Id assigned later through the setter replaces this generated one.
            Id = Guid.NewGuid();
            UserCredentials = new MailUserCredentials();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string From { get; set; }
        public string DefaultRecipient { get; set; }
        /// <summary>
        /// SslMode, IsImplicit, IsSsl and IsEncrypted are set independently; nothing here keeps
        /// them consistent.
        /// </summary>
        public SslMode SslMode { get; set; }
        public bool IsImplicit { get; set; }
        public bool IsSsl { get; set; }
        public bool IsEncrypted { get; set; }
        public long MaxSize { get; set; }
        public MailUserCredentials UserCredentials { get; set; }
    }
}
