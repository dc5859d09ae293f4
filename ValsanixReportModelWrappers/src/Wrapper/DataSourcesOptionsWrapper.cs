/*
 * Wraps DataSourcesOptions and exposes its connection list as a change-tracking collection of
 * ValsanixConnectionWrapper items registered with the ModelWrapper base.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class DataSourcesOptionsWrapper : ModelWrapper<DataSourcesOptions>
    {
        public DataSourcesOptionsWrapper( DataSourcesOptions model) : base( model)
        {
        }

        public ChangeTrackingCollection<ValsanixConnectionWrapper> ValsanixConnections { get; private set; }

        protected override void InitializeCollectionProperties(DataSourcesOptions model)
        {

            // A null list stops construction with ArgumentException, while an empty list gives an
            // empty collection.
            if (model.ValsanixConnections == null)
            {
                throw new ArgumentException("ValsanixConnections cannot be null");
            }

            // Each model connection gets its own wrapper in list order, and RegisterCollection
            // pairs the wrappers with the same model list.
            ValsanixConnections = new ChangeTrackingCollection<ValsanixConnectionWrapper>(
                 model.ValsanixConnections.Select(e => new ValsanixConnectionWrapper(e)));
            RegisterCollection(ValsanixConnections, model.ValsanixConnections);
        }

    }
}
