/*
 * Supplies the current Options, whether they are new, creating new Options, and saving them to a
 * file.
 */
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.DataAccess.Repositories.Files
{
    public interface IOptionsDataRepository
    {
        bool IsNew { get; }
        Options Options { get; }
        Options GetNew();
        void SaveToFile(Options options);
    }
}
