/*
 * Prism pub-sub event type; publishers send a bool to subscribers.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class CloseReportEditorEvent : PubSubEvent<bool>
    {
    }
}
