/*
 * Holds one message string as a plain data carrier with no logic.
 */
namespace Valsanix.Report.ModelWrappers
{
    public class ToastInformation
    {
        public string Message { get; set; }
    }
}
