/*
 * Prism event aggregator channel whose payload is a bool flag.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class CloseMainMenuEvent : PubSubEvent<bool>
    {
    }
}
