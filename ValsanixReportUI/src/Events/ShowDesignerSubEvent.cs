/*
 * Prism pub-sub event whose payload is a DesignerEventType value.
 */
using Prism.Events;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Events
{
    public class ShowDesignerSubEvent : PubSubEvent<DesignerEventType>
    {
    }
}
