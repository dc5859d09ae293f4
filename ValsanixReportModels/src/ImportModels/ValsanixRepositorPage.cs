using System.Collections.Generic;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.Models.ImportModels
{
    /// <summary>
    /// One page of the reports held in the SQL Server report repository.
    /// </summary>
    public class ValsanixRepositorPage
    {
        public ValsanixRepositorPage()
        {
            ReportInformationDatabases = new List<ReportInformationDatabase>();
        }

        public int CurrentPage { get; set; }
        public int TotalCount { get; set; }
        public List<ReportInformationDatabase> ReportInformationDatabases { get; set; }
    }
}
