/*
 * Checks a mail host's settings. The caller sets MailHostConfiguration first; CheckConnectionAsync
 * then builds a mailer from it, tests the connection and reports through both the returned bool
 * and SendCompleted. GetMaxSizeAsync asks the same host for its message size limit.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Valsanix.Report.Models.Emails;

namespace Valsanix.Report.EmailManager
{
    public class HostConfigurationManager : IHostConfigurationManager
    {
        public event AsyncCompletedEventHandler SendCompleted;

        public MailHostConfiguration MailHostConfiguration { get; set; }

        public async Task<bool> CheckConnectionAsync()
        {
            Exception error = null;
            try
            {
                await MailHostConfiguration.CreateMailer().TestConnectionAsync();
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // UserState carries the "host:port: message" text only when the check failed.
            SendCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, error == null ? null : MailHostConfiguration.DescribeFailure(error)));
            return error == null;
        }

        public Task<long> GetMaxSizeAsync()
        {
            // Unlike the check, this call does not catch failures; they reach whoever awaits the
            // task.
            return MailHostConfiguration.CreateMailer().GetMaxMessageSizeAsync();
        }
    }
}
