/*
 * Pairs a Stimulsoft export service with the bitmap icon shown for it, as a plain settable holder.
 */
using Stimulsoft.Report.Export;
using System.Windows.Media.Imaging;

namespace Valsanix.Report.UI.ViewModels.Base
{
    public class ExportServiceItem
    {
        #region Public Properties

        public BitmapImage Icon { get; set; }               
        public StiExportService Service { get; set; }

        #endregion
    }
}
