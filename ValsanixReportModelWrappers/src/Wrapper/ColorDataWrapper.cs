/*
 * Wraps a ColorData model with the same three string values and companion members as
 * AccentColorDataWrapper, all routed through the ModelWrapper base. Each OriginalValue and
 * IsChanged member reaches its value only by a literal property name, which the compiler does not
 * check against the property. The class adds no validation, collections or nested wrappers.
 */
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class ColorDataWrapper : ModelWrapper<ColorData>
    {
        public ColorDataWrapper( ColorData model) : base( model)
        {
        }


        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string NameOriginalValue
        {
            get { return GetOriginalValue<string>("Name"); }
        }

        public bool NameIsChanged
        {
            get { return GetIsChanged("Name"); }
        }

        public string ColorBrush
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ColorBrushOriginalValue
        {
            get { return GetOriginalValue<string>("ColorBrush"); }
        }

        public bool ColorBrushIsChanged
        {
            get { return GetIsChanged("ColorBrush"); }
        }

        /// <summary>
        /// The name is spelled ForgroundColor in the property and in both literals, so all three
        /// must stay identical.
        /// </summary>
        public string ForgroundColor
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ForgroundColorOriginalValue
        {
            get { return GetOriginalValue<string>("ForgroundColor"); }
        }

        public bool ForgroundColorIsChanged
        {
            get { return GetIsChanged("ForgroundColor"); }
        }
    }
}
