using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.Models.Libraries
{
    /// <summary>
    /// A library of reports, saved as "{Id}.afl" in the Savepath folder; its report templates live
    /// under ReportSavePath.
    /// </summary>
    public class LibraryFile
    {
        public LibraryFile()
        {
            ReportInformations = new List<ReportInformationFile>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Savepath { get; set; }
        public string ReportSavePath { get; set; }
        public List<ReportInformationFile> ReportInformations { get; set; }

        /// <summary>
        /// The library's own file, named by Id so a renamed library keeps its file.
        /// </summary>
        [XmlIgnore]
        public string FileName => Path.Combine(Savepath ?? string.Empty, $"{Id}.afl");

        /// <summary>
        /// A new id that no report of this library carries yet.
        /// </summary>
        public Guid CreateNewReportId()
        {
            Guid id;
            do
            {
                id = Guid.NewGuid();
            } while (ReportInformations != null && ReportInformations.Any(r => r.Id == id));
            return id;
        }
    }
}
