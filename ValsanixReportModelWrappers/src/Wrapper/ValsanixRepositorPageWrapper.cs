using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.ImportModels;
using System;
using System.Linq;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class ValsanixRepositorPageWrapper : ModelWrapper<ValsanixRepositorPage>
    {
        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public ValsanixRepositorPageWrapper(ValsanixRepositorPage model)
            : base(model)
        {
        }
        #region Properties
        /// <summary>
        /// Plain tracked value. This wrapper checks no bounds against TotalCount.
        /// </summary>
        public int CurrentPage
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public int CurrentPageOriginalValue { get { return GetOriginalValue<int>(); } }

        public bool CurrentPageIsChanged { get { return GetIsChanged("CurrentPage"); } }
        public int TotalCount
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public int TotalCountOriginalValue { get { return GetOriginalValue<int>(); } }

        public bool TotalCountIsChanged { get { return GetIsChanged("TotalCount"); } }
        #endregion
        #region Collection Properties
        public ChangeTrackingCollection<ReportInformationDatabaseWrapper> ReportInformationDatabases { get; private set; }
        #endregion
        /// <summary>
        /// Initializes the collection properties.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        protected override void InitializeCollectionProperties(ValsanixRepositorPage model)
        {
            // A null list is rejected rather than treated as an empty page.
            if (model.ReportInformationDatabases == null)
                throw new ArgumentException("ReportInformationDatabases cannot be null");

            // Wraps each database entry of the page, keeping the model's order.
            ReportInformationDatabases = new ChangeTrackingCollection<ReportInformationDatabaseWrapper>(
                model.ReportInformationDatabases.Select(e => new ReportInformationDatabaseWrapper(e)));
            // Registered so the changes in the page's list count toward this wrapper's state.
            RegisterCollection(ReportInformationDatabases, model.ReportInformationDatabases);
        }
    }
}
