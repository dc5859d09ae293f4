namespace Valsanix.Report.Models
{
    /// <summary>
    /// A culture offered for the user interface, with the pack path of its flag image.
    /// </summary>
    public class CultureInfoFlagViewModel
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Flag { get; set; }
    }
}
