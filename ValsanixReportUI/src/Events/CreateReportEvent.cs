/*
 * Prism pub-sub event whose payload is a ReportInformationFile instance.
 */
using Prism.Events;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Events
{
    public class CreateReportEvent : PubSubEvent<ReportInformationFile>
    {
    }
}
