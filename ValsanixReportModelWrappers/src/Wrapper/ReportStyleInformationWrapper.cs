using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class ReportStyleInformationWrapper : ModelWrapper<ReportStyleInformation>
    {
        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public ReportStyleInformationWrapper(ReportStyleInformation model)
            : base(model)
        {
        }
        #region Properties
        /// <summary>
        /// Tracked through the base class like the other wrapped properties. The original value
        /// stays readable after edits.
        /// </summary>
        public string DefaultStyleFile
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DefaultStyleFileOriginalValue { get { return GetOriginalValue<string>(); } }

        /// <summary>
        /// The name passed in must stay equal to the property name for change tracking to find it.
        /// </summary>
        public bool DefaultStyleFileIsChanged { get { return GetIsChanged("DefaultStyleFile"); } }
        #endregion
    }
}
