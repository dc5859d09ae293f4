using Valsanix.Report.Models.Configurations;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// The application's configuration, kept in the configuration file.
    /// </summary>
    public interface IConfigurationDataFileService
    {
        Configuration Configuration { get; }

        void SaveToFile(Configuration configuration);
    }
}
