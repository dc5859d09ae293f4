/*
 * Sends one Envelop through a mailer built from its host configuration. The outcome is reported
 * three ways: the returned bool, the LastException and UserState properties, and the SendCompleted
 * event. CreateMessage turns the envelope's models into a System.Net.Mail message inside the same
 * try as the send. A bad address or a missing attachment file is therefore reported like a failed
 * send.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;

namespace Valsanix.Report.EmailManager
{
    public class EmailSender : IEmailSender
    {
        public event AsyncCompletedEventHandler SendCompleted;

        public object UserState { get; private set; }

        public Exception LastException { get; private set; }

        public async Task<bool> SendAsync(Envelop envelop)
        {
            // Both are cleared first, so values from an earlier failure never outlive a later send
            // that succeeds.
            UserState = null;
            LastException = null;
            try
            {
                // Disposing the message after the send also disposes its attachments.
                using (var message = CreateMessage(envelop))
                    await envelop.HostConfiguration.CreateMailer().SendMailAsync(message);
            }
            catch (Exception ex)
            {
                LastException = ex;
                // The failure text has the form "host:port: innermost error message", built by
                // DescribeFailure.
                UserState = envelop.HostConfiguration.DescribeFailure(ex);
            }

            // Raised on success too, after the properties are set. Cancelled is always false, and
            // Error is null when the mail went out.
            SendCompleted?.Invoke(this, new AsyncCompletedEventArgs(LastException, false, UserState));
            return LastException == null;
        }

        /// <summary>
        /// Every recipient goes in To; attachments are read from their paths under their names.
        /// </summary>
        private static System.Net.Mail.MailMessage CreateMessage(Envelop envelop)
        {
            var message = new System.Net.Mail.MailMessage
            {
                From = new MailAddress(envelop.HostConfiguration.From),
                Subject = envelop.Message.Subject,
                Body = envelop.Message.Body ?? string.Empty,
                IsBodyHtml = envelop.MessageConfiguration.HtmlBody
            };

            // Without an encoding name, the subject and body keep the MailMessage defaults.
            if (!string.IsNullOrEmpty(envelop.MessageConfiguration.EncodingName))
                message.SubjectEncoding = message.BodyEncoding = Encoding.GetEncoding(envelop.MessageConfiguration.EncodingName);

            foreach (var recipient in envelop.Message.Recipients)
                message.To.Add(new MailAddress(recipient.Email, recipient.Name));

            // The name falls back to the file part of the path, so an attachment at a path ending
            // in report.pdf is sent as "report.pdf".
            foreach (var attachment in envelop.Message.Attachments)
                message.Attachments.Add(new Attachment(attachment.Path) { Name = attachment.Name ?? Path.GetFileName(attachment.Path) });

            return message;
        }
    }
}
