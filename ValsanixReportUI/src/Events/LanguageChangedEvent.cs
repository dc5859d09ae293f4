/*
 * Prism PubSubEvent with a bool payload and no members of its own.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class LanguageChangedEvent : PubSubEvent<bool>
    {
    }
}
