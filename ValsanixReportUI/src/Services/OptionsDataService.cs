/*
 * Passes the options through to the options file repository. IsNew and Options read the repository
 * on each get, and SaveToFile hands the object on; the service is registered as a single instance.
 */
using Valsanix.Report.DataAccess.Repositories.Files;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.UI.Services
{
    public class OptionsDataService : IOptionsDataService
    {
        private readonly IOptionsDataRepository _optionsDataRepository;

        public OptionsDataService(IOptionsDataRepository optionsDataRepository)
        {
            _optionsDataRepository = optionsDataRepository;
        }

        public bool IsNew => _optionsDataRepository.IsNew;

        public Options Options => _optionsDataRepository.Options;

        public void SaveToFile(Options options)
        {
            _optionsDataRepository.SaveToFile(options);
        }
    }
}
