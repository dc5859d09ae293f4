/*
 * Groups general settings; the constructor fills every nested part, so paths such as
 * CultureInformation.Name, read at startup, don't meet a null part.
 */
namespace Valsanix.Report.Models.OptionModels
{
    public class GeneralOptions
    {
        public GeneralOptions()
        {
            SymmertyRepository = new SymmertyRepository();
            CultureInformation = new CultureInformation();
            PrinterInformation = new PrinterInformation();
            ReportStyleInformation = new ReportStyleInformation();
        }

        public string FileOpenLastDirectory { get; set; }
        /// <summary>
        /// Left unset, this defaults to ExportType.Report, the enum's first member.
        /// </summary>
        public ExportType SelectedExportType { get; set; }
        public SymmertyRepository SymmertyRepository { get; set; }
        public CultureInformation CultureInformation { get; set; }
        public PrinterInformation PrinterInformation { get; set; }
        public ReportStyleInformation ReportStyleInformation { get; set; }
    }
}
