using Valsanix.Report.ModelWrappers.Wrapper.Base;
namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class GroupWrapper : ModelWrapper<Group>
    {
        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public GroupWrapper(Group model)
            : base(model)
        {
        }
        #region Properties
        /// <summary>
        /// Numeric Id, unlike the Guid ids in other wrappers.
        /// </summary>
        public int Id
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public int IdOriginalValue { get { return GetOriginalValue<int>(); } }

        public bool IdIsChanged { get { return GetIsChanged("Id"); } }
        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string NameOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool NameIsChanged { get { return GetIsChanged("Name"); } }
        /// <summary>
        /// Kept separate from Name, so the displayed text can differ from the stored name.
        /// </summary>
        public string DisplayName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DisplayNameOriginalValue { get { return GetOriginalValue<string>(); } }

        /// <summary>
        /// The string must match the property name for the changed flag to work.
        /// </summary>
        public bool DisplayNameIsChanged { get { return GetIsChanged("DisplayName"); } }
        #endregion
    }
}
