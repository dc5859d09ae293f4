using System.ComponentModel;
using System.Threading.Tasks;
using Valsanix.Report.Models.Emails;

namespace Valsanix.Report.EmailManager
{
    public interface IHostConfigurationManager
    {
        /// <summary>
        /// Raised after every connection check; Error holds the failure and UserState its text.
        /// </summary>
        event AsyncCompletedEventHandler SendCompleted;

        MailHostConfiguration MailHostConfiguration { get; set; }

        Task<bool> CheckConnectionAsync();

        /// <summary>
        /// The largest message the server takes, from its SIZE extension; 0 when it names none.
        /// </summary>
        Task<long> GetMaxSizeAsync();
    }
}
