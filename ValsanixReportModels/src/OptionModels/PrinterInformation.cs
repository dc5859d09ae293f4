/*
 * Holds a default printer name, null until something sets it.
 */
namespace Valsanix.Report.Models.OptionModels
{
    public class PrinterInformation
    {
        public string DefaultPrinterName { get; set; }
    }
}
