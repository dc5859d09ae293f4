/*
 * Wraps one repository page, created empty so Page is non-null from construction.
 */
namespace Valsanix.Report.Models.ImportModels
{
    public class ValsanixRepositoryManagerModel
    {
        public ValsanixRepositoryManagerModel()
        {
            Page = new ValsanixRepositorPage();
        }

        public ValsanixRepositorPage Page { get; set; }
    }
}
