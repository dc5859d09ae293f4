using System;

namespace Valsanix.Report.Models.ReportInformations
{
    /// <summary>
    /// A report kept in the SQL Server report repository.
    /// </summary>
    public class ReportInformationDatabase
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ReportTemplateString { get; set; }
        public ReportInformationFile ReportInformation { get; set; }
    }
}
