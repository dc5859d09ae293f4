/*
 * Treats two view definitions as equal when their schema and name match. It hashes by XOR of the
 * same two fields, so equal items share a hash, and a null item hashes to zero.
 */
using System.Collections.Generic;

namespace Valsanix.Report.DataAccess.Models.DatabaseViews
{
    public class ViewDefinitionComparer : IEqualityComparer<ViewDefinition>
    {
        public bool Equals(ViewDefinition first, ViewDefinition second) => first.Schema == second.Schema && first.Name == second.Name;

        public int GetHashCode(ViewDefinition obj)
        {
            if (obj == null)
                return 0;
            var hashCodeSchema = obj.Schema?.GetHashCode() ?? 0;
            var hashCodeName = obj.Name?.GetHashCode() ?? 0;
            return hashCodeSchema ^ hashCodeName;
        }
    }
}
