/*
 * The culture name that startup passes to the language service.
 */
namespace Valsanix.Report.Models.OptionModels
{
    public class CultureInformation
    {
        public string Name { get; set; }
    }
}
