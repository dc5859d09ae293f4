/*
 * Wraps a ValsanixConnection model for an edit view. Connection settings are tracked model
 * properties with original values and change flags, while the UI region keeps view state in
 * private fields that raise PropertyChanged when set. Choosing a SelectedConnectionType writes the
 * type into the model and shows or hides the name and database inputs. Validate yields localized
 * errors for missing fields, for a name that IsUniqueName rejects against
 * CurrentValsanixConnections, and for missing credentials when integrated security is off.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.ModelWrappers.Extentions;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Languages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class ValsanixConnectionWrapper : ModelWrapper<ValsanixConnection>
    {
        /// <summary>
        /// These fields back the UI properties only and are never written to the model, so changing
        /// them leaves the model's tracked values untouched.
        /// </summary>
        private List<DisplayConnectionType> _connectionTypes;
        private bool _showConnectionTypes;
        private bool _showConnectionName;
        private bool _showDatabaseSelection;
        private bool _canBeSelected;
        /// <summary>
        /// SwapWith, DataSourceSwapCommands and CanBeSwapped are held here with change notification
        /// only; this class does not derive anything from them.
        /// </summary>
        private ValsanixConnectionWrapper _swapWith;
        private List<NamedCommandViewModel> _dataSourceSwapCommands;
        private bool _canBeSwapped;

        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public ValsanixConnectionWrapper(ValsanixConnection model)
            : base(model)
        {
        }
        #region Properties
        /// <summary>
        /// Stored in the model; SelectedConnectionType is derived from this value rather than
        /// stored separately.
        /// </summary>
        public ReportSqlConnectionType ConnectionType
        {
            get { return GetValue<ReportSqlConnectionType>(); }
            set { SetValue(value); }
        }

        public ReportSqlConnectionType ConnectionTypeOriginalValue { get { return GetOriginalValue<ReportSqlConnectionType>(); } }

        public bool ConnectionTypeIsChanged { get { return GetIsChanged("ConnectionType"); } }
        /// <summary>
        /// Unlike a view-only selection flag, IsSelected here is a model property, so selecting
        /// goes through SetValue and has an original value and a change flag.
        /// </summary>
        public bool IsSelected
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsSelectedOriginalValue { get { return GetOriginalValue<bool>(); } }

        public bool IsSelectedIsChanged { get { return GetIsChanged("IsSelected"); } }
        public Guid Id
        {
            get { return GetValue<Guid>(); }
            set { SetValue(value); }
        }

        public Guid IdOriginalValue { get { return GetOriginalValue<Guid>(); } }

        public bool IdIsChanged { get { return GetIsChanged("Id"); } }
        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string NameOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool NameIsChanged { get { return GetIsChanged("Name"); } }
        public string Server
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string ServerOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool ServerIsChanged { get { return GetIsChanged("Server"); } }
        public string Database
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DatabaseOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool DatabaseIsChanged { get { return GetIsChanged("Database"); } }
        public string UserName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string UserNameOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool UserNameIsChanged { get { return GetIsChanged("UserName"); } }
        /// <summary>
        /// Kept as a string in the model like the other fields; Validate requires it only when
        /// IntegratedSecurity is false.
        /// </summary>
        public string Password
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string PasswordOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool PasswordIsChanged { get { return GetIsChanged("Password"); } }
        public bool IntegratedSecurity
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IntegratedSecurityOriginalValue { get { return GetOriginalValue<bool>(); } }

        public bool IntegratedSecurityIsChanged { get { return GetIsChanged("IntegratedSecurity"); } }
        #endregion
        #region UI
        /// <summary>
        /// Servers and Databases are auto-properties with public setters, so replacing either list
        /// raises no PropertyChanged from this class.
        /// </summary>
        public ChangeTrackingCollection<GroupWrapper> Servers { get; set; }
        public ChangeTrackingCollection<GroupWrapper> Databases { get; set; }

        /// <summary>
        /// Whether the connection types are shown.
        /// </summary>
        public bool ShowConnectionTypes
        {
            // This setter raises PropertyChanged on every assignment, even an unchanged one, as do
            // the other UI setters below.
            get
            {
                return _showConnectionTypes;
            }
            set
            {
                _showConnectionTypes = value;
                OnPropertyChanged("ShowConnectionTypes");
            }
        }

        /// <summary>
        /// Whether the connection name is shown.
        /// </summary>
        public bool ShowConnectionName
        {
            get
            {
                return _showConnectionName;
            }
            set
            {
                _showConnectionName = value;
                OnPropertyChanged("ShowConnectionName");
            }
        }
        /// <summary>
        /// Whether the database selection is shown.
        /// </summary>
        public bool ShowDatabaseSelection
        {
            get
            {
                return _showDatabaseSelection;
            }
            set
            {
                _showDatabaseSelection = value;
                OnPropertyChanged("ShowDatabaseSelection");
            }
        }
        /// <summary>
        /// List of connection types.
        /// </summary>
        public List<DisplayConnectionType> ConnectionTypes
        {
            // Replacing this list raises only ConnectionTypes, although the SelectedConnectionType
            // getter's result depends on it.
            get
            {
                return _connectionTypes;
            }
            set
            {
                _connectionTypes = value;
                OnPropertyChanged("ConnectionTypes");
            }
        }
        /// <summary>
        /// Selected connection type.
        /// </summary>
        public DisplayConnectionType SelectedConnectionType
        {
            get
            {
                // With no ConnectionTypes list there is nothing to match, so null is returned;
                // null also comes back when no entry's ConnectionType equals the model's.
                if (ConnectionTypes == null) return null;

                // FirstOrDefault picks the earliest matching entry, so duplicates for one type
                // resolve to the first.
                return ConnectionTypes.FirstOrDefault(c => c.ConnectionType == ConnectionType);
            }
            set
            {
                // The type is written into the model first, and visibility is then derived from
                // the stored ConnectionType.
                ConnectionType = value.ConnectionType;
                // SQLServer shows both the connection name and the database selection, and every
                // other type hides both; ShowConnectionTypes is left as it is either way.
                if (ConnectionType == ReportSqlConnectionType.SQLServer)
                {
                    ShowConnectionName = true;
                    ShowDatabaseSelection = true;
                }
                else
                {
                    ShowConnectionName = false;
                    ShowDatabaseSelection = false;
                }
            }
        }
        /// <summary>
        /// Check whether or not the connection can be selection.
        /// </summary>
        public bool CanBeSelected
        {
            get { return _canBeSelected; }
            set
            {
                _canBeSelected = value;
                OnPropertyChanged("CanBeSelected");
            }
        }
        /// <summary>
        /// Check whether or not the connection can be swapped.
        /// </summary>
        public bool CanBeSwapped
        {
            get { return _canBeSwapped; }
            set
            {
                _canBeSwapped = value;
                OnPropertyChanged("CanBeSwapped");
            }
        }
        /// <summary>
        /// Commands to swap with each data source.
        /// </summary>
        public List<NamedCommandViewModel> DataSourceSwapCommands
        {
            get { return _dataSourceSwapCommands; }
            set
            {
                _dataSourceSwapCommands = value;
                OnPropertyChanged("DataSourceSwapCommands");
            }
        }
        /// <summary>
        /// Connection to swap with.
        /// </summary>
        public ValsanixConnectionWrapper SwapWith
        {
            get { return _swapWith; }
            set
            {
                _swapWith = value;
                OnPropertyChanged("SwapWith");
            }
        }
        /// <summary>
        /// Current effected valsanix connections
        /// </summary>
        public List<ValsanixConnection> CurrentValsanixConnections { get; set; }

        #endregion UI
        #region IValidatableTrackingObject
        /// <summary>
        /// Validate properties.
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns></returns>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Each failing check yields its own result, so a fully blank connection with
            // IntegratedSecurity off reports Name, Server, Database, UserName and Password in one
            // pass.
            if (string.IsNullOrWhiteSpace(Name))
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ValsanixConnectionWrapper_Validate_NameRequired"),
                    new[] { "Name" });

            // Uniqueness is checked only when CurrentValsanixConnections has been assigned; while
            // it is null the rule is skipped. The list holds model objects, not wrappers, and goes
            // to the IsUniqueName extension along with this wrapper.
            if (CurrentValsanixConnections != null && !this.IsUniqueName(CurrentValsanixConnections))
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ValsanixConnectionWrapper_Validate_NameNotUnique"),
                    new[] { "Name" });

            if (string.IsNullOrWhiteSpace(Server))
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ValsanixConnectionWrapper_Validate_ServerRequired"),
                    new[] { "Server" });

            // Server and Database are required for every connection type, including types for
            // which the setter above hides the database selection.
            if (string.IsNullOrWhiteSpace(Database))
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ValsanixConnectionWrapper_Validate_DatabaseRequired"),
                   new[] { "Database" });

            // Credentials are required only without integrated security. For example,
            // IntegratedSecurity true with a blank UserName and Password yields no credential
            // errors, while false with both blank yields two.
            if (!IntegratedSecurity)
            {
                if (string.IsNullOrWhiteSpace(UserName))
                    yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ValsanixConnectionWrapper_Validate_UsernameRequired"),
                        new[] { "UserName" });

                if (string.IsNullOrWhiteSpace(Password))
                    yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ValsanixConnectionWrapper_Validate_PasswordRequired"),
                        new[] { "Password" });
            }
        }
        #endregion
    }
}
