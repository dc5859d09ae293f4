/*
 * Prism event type delivering a ReportInformationFile to each of its subscribers.
 */
using Prism.Events;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Events
{
    public class EditReportEvent : PubSubEvent<ReportInformationFile>
    {
    }
}
