/*
 * Wraps ColorSchemeOptions, tracking the DefaultTheme and DefaultAccent strings through the
 * ModelWrapper base and adding two selection properties for the lists of themes and accents.
 * Choosing a theme or accent object copies its Name into the matching tracked string, so the model
 * stores only names while the UI works with wrapper objects. The selection fields themselves are
 * plain fields, so they have no original-value or changed state.
 */
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class ColorSchemeOptionsWrapper : ModelWrapper<ColorSchemeOptions>
    {
        public ColorSchemeOptionsWrapper( ColorSchemeOptions model) : base( model)
        {
        }


        public string DefaultTheme
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string DefaultThemeOriginalValue
        {
            get { return GetOriginalValue<string>("DefaultTheme"); }
        }

        public bool DefaultThemeIsChanged
        {
            get { return GetIsChanged("DefaultTheme"); }
        }

        public string DefaultAccent
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string DefaultAccentOriginalValue
        {
            get { return GetOriginalValue<string>("DefaultAccent"); }
        }

        public bool DefaultAccentIsChanged
        {
            get { return GetIsChanged("DefaultAccent"); }
        }
        private ThemeColorDataWrapper _selectedTheme;
        public ThemeColorDataWrapper SelectedTheme
        {
            get { return _selectedTheme; }
            set
            {
                _selectedTheme = value;
                // A null selection leaves DefaultTheme at its last value, yet the notification
                // still fires; picking a theme named Dark and then clearing the selection keeps
                // DefaultTheme as Dark.
                if (_selectedTheme != null)
                {
                    DefaultTheme = _selectedTheme.Name;
                }
                OnPropertyChanged("SelectedTheme");
            }
        }
        private AccentColorDataWrapper _selectedAccent;
        public AccentColorDataWrapper SelectedAccent
        {
            get { return _selectedAccent; }
            set
            {
                _selectedAccent = value;
                if (_selectedAccent != null)
                {
                    // Goes through the DefaultAccent setter, so the accent name is recorded as a
                    // tracked change on the model.
                    DefaultAccent = _selectedAccent.Name ;
                }
                OnPropertyChanged("SelectedAccent");
            }
        }
        /// <summary>
        /// Both lists are assigned by callers; this class does not build them from the model.
        /// </summary>
        public ChangeTrackingCollection<AccentColorDataWrapper> AccentColors { get; set; }
        public ChangeTrackingCollection<ThemeColorDataWrapper> AppThemes { get; set; }
    }
}
