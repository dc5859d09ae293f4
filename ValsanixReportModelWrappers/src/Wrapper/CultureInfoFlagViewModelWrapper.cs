/*
 * Wraps a CultureInfoFlagViewModel so its Name, DisplayName and Flag strings go through the
 * ModelWrapper base with original-value and changed readers. CultureInformationWrapper holds these
 * wrappers in its Cultures list, and choosing one copies this Name into the culture setting.
 * Nothing here validates the strings or relates the three values to each other.
 */
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class CultureInfoFlagViewModelWrapper : ModelWrapper<CultureInfoFlagViewModel>
    {
        public CultureInfoFlagViewModelWrapper( CultureInfoFlagViewModel model) : base( model)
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
        /// DisplayName is separate from Name; only Name is copied when a culture is selected.
        /// </summary>
        public string DisplayName
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string DisplayNameOriginalValue
        {
            get { return GetOriginalValue<string>("DisplayName"); }
        }

        public bool DisplayNameIsChanged
        {
            get { return GetIsChanged("DisplayName"); }
        }

        /// <summary>
        /// Stored as a plain string with no format check in this class.
        /// </summary>
        public string Flag
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string FlagOriginalValue
        {
            get { return GetOriginalValue<string>("Flag"); }
        }

        public bool FlagIsChanged
        {
            get { return GetIsChanged("Flag"); }
        }
    }
}
