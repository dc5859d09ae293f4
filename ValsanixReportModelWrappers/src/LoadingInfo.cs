/*
 * Carries a single message string and has no behavior of its own.
 */
namespace Valsanix.Report.ModelWrappers
{
    public class LoadingInfo
    {
        public string Message { get; set; }
    }
}
