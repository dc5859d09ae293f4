/*
 * Prism pub-sub event type carrying a single bool to its subscribers.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class CloseExporterEvent : PubSubEvent<bool>
    {
    }
}
