/*
 * Bool-payload Prism event type that adds nothing to PubSubEvent.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class ColorChangedEvent : PubSubEvent<bool>
    {
    }
}
