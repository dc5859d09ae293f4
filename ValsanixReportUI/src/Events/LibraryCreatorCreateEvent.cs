/*
 * Prism pub-sub event whose payload is a LibraryListItem from the models.
 */
using Prism.Events;
using Valsanix.Report.Models.Libraries;

namespace Valsanix.Report.UI.Events
{
    public class LibraryCreatorCreateEvent : PubSubEvent<LibraryListItem>
    {
    }
}
