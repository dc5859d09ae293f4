/*
 * Prism event aggregator channel with a bool payload and no own members.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class CloseApplicationEvent : PubSubEvent<bool>
    {
    }
}
