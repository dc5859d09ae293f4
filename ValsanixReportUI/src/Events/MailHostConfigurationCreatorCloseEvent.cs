/*
 * Bool-payload Prism pub-sub event type that adds nothing to its base.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class MailHostConfigurationCreatorCloseEvent : PubSubEvent<bool>
    {
    }
}
