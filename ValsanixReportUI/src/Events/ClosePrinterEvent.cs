/*
 * Bool-payload Prism PubSubEvent that declares no members of its own.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class ClosePrinterEvent : PubSubEvent<bool>
    {
    }
}
