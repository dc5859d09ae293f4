/*
 * Binding whose converter culture is set to the current culture when it is constructed.
 */
using System.Globalization;
using System.Windows.Data;

namespace Valsanix.Report.ModelWrappers.Converters
{
    public class CultureAwareBinding : Binding
    {
        public CultureAwareBinding() =>
            ConverterCulture = CultureInfo.CurrentCulture;
    }
}
