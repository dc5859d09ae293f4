/*
 * Prism event type that delivers a LibraryFileWrapper to its subscribers.
 */
using Prism.Events;
using Valsanix.Report.ModelWrappers.Wrapper;

namespace Valsanix.Report.UI.Events
{
    public class LibraryDeletedEvent : PubSubEvent<LibraryFileWrapper>
    {
    }
}
