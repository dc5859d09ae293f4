namespace Valsanix.Report.Models.OptionModels
{
    /// <summary>
    /// An accent colour (for example Cobalt) as offered in the colour options.
    /// </summary>
    public class AccentColorData : ColorData
    {
    }
}
