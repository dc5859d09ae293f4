/*
 * Prism PubSubEvent carrying a bool flag from publishers to subscribers.
 */
using Prism.Events;

namespace Valsanix.Report.UI.Events
{
    public class MailTemplateEditorCloseEvent : PubSubEvent<bool>
    {
    }
}
