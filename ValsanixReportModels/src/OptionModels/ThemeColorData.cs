namespace Valsanix.Report.Models.OptionModels
{
    /// <summary>
    /// An application theme (for example BaseLight) as offered in the colour options.
    /// </summary>
    public class ThemeColorData : ColorData
    {
    }
}
