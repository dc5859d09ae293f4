/*
 * Exposes the Name, ColorBrush and ForgroundColor strings of an AccentColorData model through the
 * ModelWrapper base, with an original-value reader and a changed flag for each. The main getters
 * and setters call GetValue and SetValue without naming a property, while each companion passes
 * its name as a string literal, so renaming a property means updating that literal too. The
 * constructor only hands the model to the base.
 */
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class AccentColorDataWrapper : ModelWrapper<AccentColorData>
    {
        public AccentColorDataWrapper( AccentColorData model) : base( model)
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

        /// <summary>
        /// Kept as plain text; nothing here parses it into a brush or checks its format.
        /// </summary>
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
