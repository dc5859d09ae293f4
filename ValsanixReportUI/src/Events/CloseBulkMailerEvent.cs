/*
 * Prism PubSubEvent with a bool payload; adds nothing to the base.
 */
using Prism.Events;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Events
{
    public class CloseBulkMailerEvent : PubSubEvent<bool>
    {
    }
}
