/*
 * Lists three designer actions: options, report setup and the report checker.
 */
namespace Valsanix.Report.UI.Views.Base
{
    public enum DesignerEventType
    {
        Options,
        ReportSetup,
        ReprtChecker        
    }
}
