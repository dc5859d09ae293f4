using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Valsanix.Report.EmailManager
{
    public interface IEmailSender
    {
        /// <summary>
        /// Raised after every send; Error holds the failure and UserState its text.
        /// </summary>
        event AsyncCompletedEventHandler SendCompleted;

        /// <summary>
        /// The text telling why the last send failed; null after a send that went out.
        /// </summary>
        object UserState { get; }

        Exception LastException { get; }

        /// <summary>
        /// Returns false instead of throwing when the message cannot be sent.
        /// </summary>
        Task<bool> SendAsync(Envelop envelop);
    }
}
