/*
 * Pairs a list of names, null when the lookup failed, with whether the token was cancelled by the
 * time the lookup finished.
 */
using System.Collections.Generic;

namespace Valsanix.Report.DataAccess.Models
{
    public class SqlObjectList
    {
        public readonly List<string> Values;
        public readonly bool IsCancelled;

        public SqlObjectList(List<string> values, bool isCancelled)
        {
            Values = values;
            IsCancelled = isCancelled;
        }
    }
}
