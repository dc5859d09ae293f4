/*
 * Supplies the current Configuration, whether it is new, a way to create a new one, and saving it
 * to a file; ViewRepository reads its schema and property names from it.
 */
using Valsanix.Report.Models.Configurations;

namespace Valsanix.Report.DataAccess.Repositories.Files
{
    public interface IConfigurationDataFileRepository
    {
        bool IsNew { get; }
        Configuration Configuration { get; }
        Configuration GetNew();
        void SaveToFile(Configuration configuration);
    }
}
