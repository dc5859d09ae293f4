using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.ImportModels;
using System;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class ValsanixRepositoryManagerModelWrapper : ModelWrapper<ValsanixRepositoryManagerModel>
    {
        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public ValsanixRepositoryManagerModelWrapper(ValsanixRepositoryManagerModel model)
            : base(model)
        {
        }
        #region Complex Properties
        public ValsanixRepositorPageWrapper Page { get; private set; }
        #endregion
        /// <summary>
        /// Initializes the complex properties.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        protected override void InitializeComplexProperties(ValsanixRepositoryManagerModel model)
        {
            // The page must exist before wrapping. A missing page throws instead of leaving Page
            // null.
            if (model.Page == null)
                throw new ArgumentException("Page cannot be null");
            this.Page = new ValsanixRepositorPageWrapper(model.Page);
            // Registering the page wrapper makes its changes count toward this manager wrapper's
            // state.
            RegisterComplex(Page);
        }
    }
}
