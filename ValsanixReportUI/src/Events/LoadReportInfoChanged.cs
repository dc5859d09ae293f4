/*
 * Prism PubSubEvent whose payload is a ReportInformationFile instance.
 */
using Prism.Events;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.UI.Events
{
    public class LoadReportInfoChanged : PubSubEvent<ReportInformationFile>
    {
    }
}
