/*
 * Wraps the printer choice: a tracked default printer name plus a read-only list of the printers
 * installed on this machine, taken from System.Drawing.Printing. Validation accepts a blank name
 * and otherwise requires it to match one of those printers.
 */
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing.Printing;
using System.Linq;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class PrinterInformationWrapper : ModelWrapper<PrinterInformation>
    {
        public PrinterInformationWrapper(PrinterInformation model) : base(model)
        {
        }

        public string DefaultPrinterName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DefaultPrinterNameOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool DefaultPrinterNameIsChanged
        {
            get { return GetIsChanged(nameof(DefaultPrinterName)); }
        }

        public List<string> AvailablePrinters
        {
            // Builds a new list from InstalledPrinters on every read, so nothing is cached and
            // each access reflects the printers installed at that moment.
            get { return PrinterSettings.InstalledPrinters.Cast<string>().ToList(); }
        }

        #region Validation

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (!string.IsNullOrWhiteSpace(DefaultPrinterName))
            {
                // The name must match an installed printer exactly, by case-sensitive string
                // equality, and with no printers installed every non-blank name fails. The failing
                // name is inserted into the localized message with string.Format.
                if (!AvailablePrinters.Any() ||
                    !AvailablePrinters.Contains(DefaultPrinterName))
                {
                    yield return
                    new ValidationResult(
                        string.Format(LocalizationExtentions.GetLocalizedValue<string>("PrinterInformationWrapper_Validate_DefaultPrinterInvalid"),
                        DefaultPrinterName), new[] {nameof(DefaultPrinterName)});
                }
            }
        }

        #endregion
    }
}
