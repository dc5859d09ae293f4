using System;

namespace Valsanix.Report.DataAccess.Models
{
    /// <summary>
    /// The outcome of a connection check: valid, or the exception that made it fail.
    /// </summary>
    public class ValidityResult
    {
        public bool IsValid { get; set; }
        public Exception Exception { get; set; }
    }
}
