/*
 * Keeps the options' data-source connections, starting with an empty list, and hands out ids
 * unique within that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valsanix.Report.Models.Connections;

namespace Valsanix.Report.Models.OptionModels
{
    public class DataSourcesOptions
    {
        public DataSourcesOptions()
        {
            ValsanixConnections = new List<ValsanixConnection>();
        }

        public List<ValsanixConnection> ValsanixConnections { get; set; }

        /// <summary>
        /// A new id that no connection in the list carries yet.
        /// </summary>
        public Guid GetNewId()
        {
            Guid id;
            do
            {
                id = Guid.NewGuid();
            } while (ValsanixConnections.Any(c => c.Id == id));
            return id;
        }
    }
}
