/*
 * Prism event type delivering a ToastInformation object to its subscribers.
 */
using Prism.Events;
using Valsanix.Report.ModelWrappers;

namespace Valsanix.Report.UI.Events
{
    public class ToastEvent : PubSubEvent<ToastInformation>
    {
    }
}
