namespace Valsanix.Report.Models.ReportInformations
{
    /// <summary>
    /// The model behind the report editor; what is edited is held by its wrapper.
    /// </summary>
    public class ReportEdit
    {
    }
}
