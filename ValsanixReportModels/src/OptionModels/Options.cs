namespace Valsanix.Report.Models.OptionModels
{
    /// <summary>
    /// The user's options; every part starts filled so a new Options can be wrapped at once.
    /// </summary>
    public class Options
    {
        public Options()
        {
            GeneralOptions = new GeneralOptions();
            LibraryOptions = new LibraryOptions();
            DataSourcesOptions = new DataSourcesOptions();
            ColorSchemeOptions = new ColorSchemeOptions();
            EmailHostOptions = new EmailHostOptions();
        }

        public GeneralOptions GeneralOptions { get; set; }
        public LibraryOptions LibraryOptions { get; set; }
        public DataSourcesOptions DataSourcesOptions { get; set; }
        public ColorSchemeOptions ColorSchemeOptions { get; set; }
        public EmailHostOptions EmailHostOptions { get; set; }
    }
}
