/*
 * Wraps a SymmertyRepository options model so that IsUsed, Server, ConnectionString and
 * RowsPerPage can be edited through the base class, each with an original value and a change flag.
 * Validate adds one rule that ties the connection string to the IsUsed flag.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.OptionModels;
using Valsanix.Report.Languages;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class SymmertyRepositoryWrapper : ModelWrapper<SymmertyRepository>
    {
        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public SymmertyRepositoryWrapper(SymmertyRepository model)
            : base(model)
        {
        }
        #region Properties
        /// <summary>
        /// Validate reads this flag to decide whether ConnectionString is mandatory.
        /// </summary>
        public bool IsUsed
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsUsedOriginalValue { get { return GetOriginalValue<bool>(); } }

        public bool IsUsedIsChanged { get { return GetIsChanged("IsUsed"); } }
        public string Server
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string ServerOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool ServerIsChanged { get { return GetIsChanged("Server"); } }
        public string ConnectionString
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string ConnectionStringOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool ConnectionStringIsChanged { get { return GetIsChanged("ConnectionString"); } }
        /// <summary>
        /// No range is enforced here, so zero or negative values pass Validate.
        /// </summary>
        public int RowsPerPage
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public int RowsPerPageOriginalValue { get { return GetOriginalValue<int>(); } }

        public bool RowsPerPageIsChanged { get { return GetIsChanged("RowsPerPage"); } }
        #endregion
        #region IValidatableTrackingObject
        /// <summary>
        /// Validate properties.
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns></returns>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Only IsUsed true makes a connection string mandatory. IsUsed false passes whatever
            // ConnectionString holds, and IsUsed true with a null, empty or whitespace string
            // yields one error. The message is attached to the Server member, so a view that shows
            // errors per member places it beside Server rather than ConnectionString. Server is
            // not checked on its own.
            if (this.IsUsed && string.IsNullOrWhiteSpace(this.ConnectionString))
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("SymmertyRepositoryWrapper_Validate_ConnectionStringRequired"),
                    new[] { "Server" });
        }
        #endregion
    }
}
