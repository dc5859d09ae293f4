/*
 * Presents a Configuration model through the ModelWrapper base as a flat set of fourteen settings,
 * each with a value property, an OriginalValue reader and an IsChanged flag. Ten are strings and
 * four are booleans, covering schema and extended-property names, a library folder, theme name and
 * color, a wizard switch, three designer switches, a designer configuration file, three database
 * names and a settings string. No collections or nested wrappers are registered here and no
 * validation is overridden.
 */
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Configurations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class ConfigurationWrapper : ModelWrapper<Configuration>
    {
        public ConfigurationWrapper( Configuration model) : base( model)
        {
        }


        /// <summary>
        /// The getter and setter pass no property name, while the companions below repeat
        /// "ViewsSchemaName" as a literal, so all three must change together on a rename.
        /// </summary>
        public string ViewsSchemaName
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ViewsSchemaNameOriginalValue
        {
            get { return GetOriginalValue<string>("ViewsSchemaName"); }
        }

        public bool ViewsSchemaNameIsChanged
        {
            get { return GetIsChanged("ViewsSchemaName"); }
        }

        /// <summary>
        /// The OriginalValue and IsChanged members below are tied to this property only through the
        /// string "ViewExtendedPropertyName".
        /// </summary>
        public string ViewExtendedPropertyName
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ViewExtendedPropertyNameOriginalValue
        {
            get { return GetOriginalValue<string>("ViewExtendedPropertyName"); }
        }

        public bool ViewExtendedPropertyNameIsChanged
        {
            get { return GetIsChanged("ViewExtendedPropertyName"); }
        }

        /// <summary>
        /// A folder path stored as text; nothing here checks that it exists, unlike the ReportPath
        /// check in ImportFileWrapper.
        /// </summary>
        public string LibrarySaveFolder
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string LibrarySaveFolderOriginalValue
        {
            get { return GetOriginalValue<string>("LibrarySaveFolder"); }
        }

        public bool LibrarySaveFolderIsChanged
        {
            get { return GetIsChanged("LibrarySaveFolder"); }
        }

        /// <summary>
        /// ThemeName and ThemeColor are independent strings; setting one never changes the other,
        /// unlike SelectedTheme in ColorSchemeOptionsWrapper, which copies a name into
        /// DefaultTheme.
        /// </summary>
        public string ThemeName
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ThemeNameOriginalValue
        {
            get { return GetOriginalValue<string>("ThemeName"); }
        }

        public bool ThemeNameIsChanged
        {
            get { return GetIsChanged("ThemeName"); }
        }

        public string ThemeColor
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ThemeColorOriginalValue
        {
            get { return GetOriginalValue<string>("ThemeColor"); }
        }

        public bool ThemeColorIsChanged
        {
            get { return GetIsChanged("ThemeColor"); }
        }

        /// <summary>
        /// The four boolean switches follow the same pattern, with bool as the type argument.
        /// </summary>
        public bool ShowWizard
        {
            get { return GetValue<bool>(); }
            set { SetValue( value); }
        }

        /// <summary>
        /// Reads the recorded value by the literal "ShowWizard"; a misspelled literal would not be
        /// caught by the compiler.
        /// </summary>
        public bool ShowWizardOriginalValue
        {
            get { return GetOriginalValue<bool>("ShowWizard"); }
        }

        /// <summary>
        /// Reported per property, so each switch can show its own edited state.
        /// </summary>
        public bool ShowWizardIsChanged
        {
            get { return GetIsChanged("ShowWizard"); }
        }

        public bool ShowDesignerOptions
        {
            get { return GetValue<bool>(); }
            set { SetValue( value); }
        }

        public bool ShowDesignerOptionsOriginalValue
        {
            get { return GetOriginalValue<bool>("ShowDesignerOptions"); }
        }

        public bool ShowDesignerOptionsIsChanged
        {
            get { return GetIsChanged("ShowDesignerOptions"); }
        }

        public bool ShowDesignerReportSetup
        {
            get { return GetValue<bool>(); }
            set { SetValue( value); }
        }

        public bool ShowDesignerReportSetupOriginalValue
        {
            get { return GetOriginalValue<bool>("ShowDesignerReportSetup"); }
        }

        public bool ShowDesignerReportSetupIsChanged
        {
            get { return GetIsChanged("ShowDesignerReportSetup"); }
        }

        public bool ShowDesignerReportChecker
        {
            get { return GetValue<bool>(); }
            set { SetValue( value); }
        }

        public bool ShowDesignerReportCheckerOriginalValue
        {
            get { return GetOriginalValue<bool>("ShowDesignerReportChecker"); }
        }

        public bool ShowDesignerReportCheckerIsChanged
        {
            get { return GetIsChanged("ShowDesignerReportChecker"); }
        }

        /// <summary>
        /// A file reference held as a string; it is not opened or checked here.
        /// </summary>
        public string DesignerConfigurationFile
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string DesignerConfigurationFileOriginalValue
        {
            get { return GetOriginalValue<string>("DesignerConfigurationFile"); }
        }

        public bool DesignerConfigurationFileIsChanged
        {
            get { return GetIsChanged("DesignerConfigurationFile"); }
        }

        /// <summary>
        /// The three database names below are separate settings with no link between them in this
        /// class; each has its own value, original value and changed flag.
        /// </summary>
        public string ValsanixDatabaseName
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ValsanixDatabaseNameOriginalValue
        {
            get { return GetOriginalValue<string>("ValsanixDatabaseName"); }
        }

        public bool ValsanixDatabaseNameIsChanged
        {
            get { return GetIsChanged("ValsanixDatabaseName"); }
        }

        public string ValsanixTransactionDatabaseName
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ValsanixTransactionDatabaseNameOriginalValue
        {
            get { return GetOriginalValue<string>("ValsanixTransactionDatabaseName"); }
        }

        public bool ValsanixTransactionDatabaseNameIsChanged
        {
            get { return GetIsChanged("ValsanixTransactionDatabaseName"); }
        }

        public string ValsanixAuditDatabaseName
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ValsanixAuditDatabaseNameOriginalValue
        {
            get { return GetOriginalValue<string>("ValsanixAuditDatabaseName"); }
        }

        public bool ValsanixAuditDatabaseNameIsChanged
        {
            get { return GetIsChanged("ValsanixAuditDatabaseName"); }
        }

        /// <summary>
        /// Kept as one opaque string; this class does not split or parse it.
        /// </summary>
        public string StimulsoftSettings
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string StimulsoftSettingsOriginalValue
        {
            get { return GetOriginalValue<string>("StimulsoftSettings"); }
        }

        /// <summary>
        /// Last of the fourteen IsChanged flags; each one finds its state by the literal property
        /// name.
        /// </summary>
        public bool StimulsoftSettingsIsChanged
        {
            get { return GetIsChanged("StimulsoftSettings"); }
        }
    }
}
