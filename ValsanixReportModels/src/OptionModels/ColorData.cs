namespace Valsanix.Report.Models.OptionModels
{
    /// <summary>
    /// A named colour: the brush colour it shows and the foreground colour drawn on it.
    /// </summary>
    public class ColorData
    {
        public string Name { get; set; }
        public string ColorBrush { get; set; }
        public string ForgroundColor { get; set; }
    }
}
