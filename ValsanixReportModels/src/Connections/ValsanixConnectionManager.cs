/*
 * Holds connections in a list that starts empty, not null, so adding needs no check.
 */
using System.Collections.Generic;

namespace Valsanix.Report.Models.Connections
{
    public class ValsanixConnectionManager
    {
        public ValsanixConnectionManager()
        {
            ValsanixConnections = new List<ValsanixConnection>();
        }

        public List<ValsanixConnection> ValsanixConnections { get; set; }
    }
}
