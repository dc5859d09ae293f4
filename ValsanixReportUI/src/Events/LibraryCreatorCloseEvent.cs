/*
 * Bool-payload Prism event type, looked up by type to publish or subscribe.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class LibraryCreatorCloseEvent : PubSubEvent<bool>
    {
    }
}
