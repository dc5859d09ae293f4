/*
 * Wraps CultureInformation, tracking a single Name string and offering a list of culture wrappers
 * with a selected item. Setting SelectedCulture writes that culture's Name into the tracked value,
 * so the model keeps only the name.
 */
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class CultureInformationWrapper : ModelWrapper<CultureInformation>
    {
        public CultureInformationWrapper( CultureInformation model) : base( model)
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
        private CultureInfoFlagViewModelWrapper _selectedCulture;
        public CultureInfoFlagViewModelWrapper SelectedCulture
        {
            get { return _selectedCulture; }
            set
            {
                _selectedCulture = value;
                // A null selection keeps the previous Name unchanged, though the notification
                // still fires.
                if (_selectedCulture != null)
                {
                    Name = _selectedCulture.Name ;
                }
                OnPropertyChanged("SelectedCulture");
            }
        }
        /// <summary>
        /// Assigned by callers; not built from the model here.
        /// </summary>
        public ChangeTrackingCollection<CultureInfoFlagViewModelWrapper> Cultures { get; set; }
    }
}
