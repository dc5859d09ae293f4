/*
 * Prism event type delivering a ReportInformationFile to its subscribers.
 */
using Prism.Events;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Events
{
    public class PreviewReportEvent : PubSubEvent<ReportInformationFile>
    {
    }
}
