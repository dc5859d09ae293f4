/*
 * Holds the default style file string, null until set.
 */
namespace Valsanix.Report.Models.OptionModels
{
    public class ReportStyleInformation
    {
        public string DefaultStyleFile { get; set; }
    }
}
