using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class ThemeColorDataWrapper : ModelWrapper<ThemeColorData>
    {
        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public ThemeColorDataWrapper(ThemeColorData model)
            : base(model)
        {
        }
        #region Properties
        /// <summary>
        /// Theme name, tracked with its original value like the colour fields.
        /// </summary>
        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string NameOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool NameIsChanged { get { return GetIsChanged("Name"); } }
        /// <summary>
        /// Colour values are kept as strings. This wrapper does not parse or check them.
        /// </summary>
        public string ColorBrush
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string ColorBrushOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool ColorBrushIsChanged { get { return GetIsChanged("ColorBrush"); } }
        /// <summary>
        /// Change tracking keys on this exact property name, so renaming it changes the tracked
        /// entry.
        /// </summary>
        public string ForgroundColor
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string ForgroundColorOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool ForgroundColorIsChanged { get { return GetIsChanged("ForgroundColor"); } }
        #endregion
    }
}
