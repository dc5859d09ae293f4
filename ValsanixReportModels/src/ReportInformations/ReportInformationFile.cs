using System;
using System.Collections.Generic;
using System.Linq;
using Valsanix.Report.Models.Connections;

namespace Valsanix.Report.Models.ReportInformations
{
    /// <summary>
    /// A report of a library: its template file (SavePath) and the data sources it uses.
    /// </summary>
    public class ReportInformationFile
    {
        public ReportInformationFile()
        {
            ValsanixConnections = new List<ValsanixConnection>();
        }

        public Guid Id { get; set; }
        public Guid LibraryId { get; set; }
        public Guid MailTemplateId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? LastAccesseDate { get; set; }
        public string GroupName { get; set; }
        public string SavePath { get; set; }
        public List<ValsanixConnection> ValsanixConnections { get; set; }

        /// <summary>
        /// The properties a library's reports can be sorted by, the default first.
        /// </summary>
        public static List<string> GetOrderByValues()
        {
            return new List<string> { nameof(Name), nameof(GroupName), nameof(CreatedDate), nameof(LastAccesseDate) };
        }

        /// <summary>
        /// A copy whose connections are copies too, so editing the copy leaves this one unchanged.
        /// </summary>
        public ReportInformationFile Clone()
        {
            var clone = (ReportInformationFile)MemberwiseClone();
            clone.ValsanixConnections = ValsanixConnections?.Select(c => c.Clone()).ToList();
            return clone;
        }
    }
}
