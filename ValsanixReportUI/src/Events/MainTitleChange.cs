/*
 * Prism pub-sub event type whose payload is a single string.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class MainTitleChange : PubSubEvent<string>
    {
    }
}
