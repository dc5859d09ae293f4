/*
 * Passes the configuration through to the file repository. Configuration reads the repository's
 * property on each get, and SaveToFile hands the object on as it is, so any caching or file work
 * happens in the repository.
 */
using Valsanix.Report.DataAccess.Repositories.Files;
using Valsanix.Report.Models.Configurations;

namespace Valsanix.Report.UI.Services
{
    public class ConfigurationDataFileService : IConfigurationDataFileService
    {
        private readonly IConfigurationDataFileRepository _configurationDataFileRepository;

        public ConfigurationDataFileService(IConfigurationDataFileRepository configurationDataFileRepository)
        {
            _configurationDataFileRepository = configurationDataFileRepository;
        }

        public Configuration Configuration => _configurationDataFileRepository.Configuration;

        public void SaveToFile(Configuration configuration)
        {
            _configurationDataFileRepository.SaveToFile(configuration);
        }
    }
}
