/*
 * Theme and accent names that startup passes to the theme services.
 */
namespace Valsanix.Report.Models.OptionModels
{
    public class ColorSchemeOptions
    {
        public string DefaultTheme { get; set; }
        public string DefaultAccent { get; set; }
    }
}
