/*
 * Prism pub-sub event type whose subscribers receive a bool flag.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class ApplicationLoadedEvent : PubSubEvent<bool>
    {
    }
}
