/*
 * Pairs a new report with a library list; both start null, as nothing here creates them.
 */
using System.Collections.Generic;
using Valsanix.Report.Models.Libraries;

namespace Valsanix.Report.Models.ReportInformations
{
    public class ReportCreateNew
    {
        public ReportInformationFile ReportInformation { get; set; }
        public List<LibraryListItem> LibraryList { get; set; }
    }
}
