using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Connections;
using System;
using System.Linq;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class ValsanixConnectionManagerWrapper : ModelWrapper<ValsanixConnectionManager>
    {
        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public ValsanixConnectionManagerWrapper(ValsanixConnectionManager model)
            : base(model)
        {
        }
        #region Collection Properties
        public ChangeTrackingCollection<ValsanixConnectionWrapper> ValsanixConnections { get; private set; }
        #endregion
        /// <summary>
        /// Initializes the collection properties.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        protected override void InitializeCollectionProperties(ValsanixConnectionManager model)
        {
            // A null list is rejected rather than wrapped as empty, because the wrapper collection
            // must register against the model's list.
            if (model.ValsanixConnections == null)
                throw new ArgumentException("ValsanixConnections cannot be null");

            // One wrapper per connection entity, in the model's order.
            ValsanixConnections = new ChangeTrackingCollection<ValsanixConnectionWrapper>(
                model.ValsanixConnections.Select(e => new ValsanixConnectionWrapper(e)));
            // Registration ties additions and removals in the wrapper collection back to the model
            // list.
            RegisterCollection(ValsanixConnections, model.ValsanixConnections);
        }
    }
}
