using System;
using System.Collections.Generic;
using System.Linq;
using Valsanix.Report.ModelWrappers.Wrapper;

namespace Valsanix.Report.ModelWrappers.Extentions
{
    /// <summary>
    /// Extentions for the default ModelWrapper
    /// </summary>
    public static class ValsanixConnectionWrapperExtentions
    {
        /// <summary>
        /// Validates if the giving <Paramref name="datasource"></Paramref> has a uniq name in the giving group
        /// </summary>
        /// <returns>True when the name is unique</returns>
        public static bool IsUniqueName(this ValsanixConnectionWrapper datasource, IEnumerable<Models.Connections.ValsanixConnection> datasources)
        {
            // A set Id excludes the connection's own entry; names compare by current culture,
            // ignoring case.
            if (datasource.Id != Guid.Empty)
            {
                return !datasources.Any(l => string.Equals(l.Name, datasource.Name, StringComparison.CurrentCultureIgnoreCase) && l.Id != datasource.Id);
            }

            // With an empty Id any same-named connection is a clash; an empty collection counts as
            // unique.
            return datasources.All(l => !string.Equals(l.Name, datasource.Name, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
