using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// The user's options, kept in the options file.
    /// </summary>
    public interface IOptionsDataService
    {
        /// <summary>
        /// True when no options file was read, i.e. on a first run.
        /// </summary>
        bool IsNew { get; }

        Options Options { get; }

        void SaveToFile(Options options);
    }
}
