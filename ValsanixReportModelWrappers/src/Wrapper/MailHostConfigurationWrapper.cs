/*
 * Wraps one mail server configuration for editing. Name, host, port, sender, default recipient,
 * the AegisImplicitMail SSL mode, three security flags and a maximum size are tracked scalars, and
 * the user credentials become a registered MailUserCredentialsWrapper child. Validate checks the
 * required text fields, email formats through IsValidEmailAddress, a positive port and, only when
 * ValidateMaxSize is on, a non-negative MaxSize. Nothing here ties SslMode, IsImplicit, IsSsl and
 * IsEncrypted to one another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class MailHostConfigurationWrapper :
            ModelWrapper<MailHostConfiguration>
    {
        public MailHostConfigurationWrapper(MailHostConfiguration model)
            : base(model)
        {
        }
        public Guid Id
        {
            get { return GetValue<Guid>(); }
            set { SetValue(value); }
        }

        public Guid IdOriginalValue
        {
            get { return GetOriginalValue<Guid>(); }
        }

        public bool IdIsChanged
        {
            get { return GetIsChanged(); }
        }
        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string NameOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool NameIsChanged
        {
            get { return GetIsChanged(); }
        }
        public string Host
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string HostOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool HostIsChanged
        {
            get { return GetIsChanged(); }
        }
        /// <summary>
        /// Validate only rejects zero and negative values; no upper bound is enforced here.
        /// </summary>
        public int Port
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public int PortOriginalValue
        {
            get { return GetOriginalValue<int>(); }
        }

        public bool PortIsChanged
        {
            get { return GetIsChanged(); }
        }
        public string From
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string FromOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool FromIsChanged
        {
            get { return GetIsChanged(); }
        }
        public string DefaultRecipient
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DefaultRecipientOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool DefaultRecipientIsChanged
        {
            get { return GetIsChanged(); }
        }
        /// <summary>
        /// The type comes from the AegisImplicitMail library, so stored values follow that
        /// library's enum.
        /// </summary>
        public AegisImplicitMail.SslMode SslMode
        {
            get { return GetValue<AegisImplicitMail.SslMode>(); }
            set { SetValue(value); }
        }

        public AegisImplicitMail.SslMode SslModeOriginalValue
        {
            get { return GetOriginalValue<AegisImplicitMail.SslMode>(); }
        }

        public bool SslModeIsChanged
        {
            get { return GetIsChanged(); }
        }
        public bool IsImplicit
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsImplicitOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool IsImplicitIsChanged
        {
            get { return GetIsChanged(); }
        }
        public bool IsSsl
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsSslOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool IsSslIsChanged
        {
            get { return GetIsChanged(); }
        }
        public bool IsEncrypted
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsEncryptedOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool IsEncryptedIsChanged
        {
            get { return GetIsChanged(); }
        }
        /// <summary>
        /// A negative value is only an error when ValidateMaxSize is true, so otherwise it can be
        /// stored without complaint.
        /// </summary>
        public long MaxSize
        {
            get { return GetValue<long>(); }
            set { SetValue(value); }
        }

        public long MaxSizeOriginalValue
        {
            get { return GetOriginalValue<long>(); }
        }

        public bool MaxSizeIsChanged
        {
            get { return GetIsChanged(); }
        }

        public MailUserCredentialsWrapper UserCredentials { get; private set; }
        /// <summary>
        /// Throws ArgumentException when the model has no UserCredentials. Otherwise the
        /// credentials wrapper is registered as a complex child with the base.
        /// </summary>
        protected override void InitializeComplexProperties(MailHostConfiguration model)
        {
            if (model.UserCredentials == null)
                throw new ArgumentException("UserCredentials cannot be null");

            UserCredentials = new MailUserCredentialsWrapper(model.UserCredentials);
            RegisterComplex(UserCredentials);
        }

        /// <summary>
        /// A plain auto-property outside change tracking that switches the MaxSize check on. It
        /// defaults to false, so MaxSize is not validated unless a caller opts in.
        /// </summary>
        public bool ValidateMaxSize { get; set; }
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Each rule is checked on its own, so one call can yield several results; a
            // configuration with a blank Name, a blank Host and port 0 yields three.
            if (string.IsNullOrWhiteSpace(Name))
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailHostConfigurationWrapper_Validate_NameRequired"),
                        new[] { nameof(Name) });
            }

            // A blank From gets only the required message. The format check below needs non-blank
            // text, so the two From messages never appear together.
            if (string.IsNullOrWhiteSpace(From))
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailHostConfigurationWrapper_Validate_FromEmailRequired"),
                        new[] { nameof(From) });
            }

            if (!string.IsNullOrWhiteSpace(From) && !From.IsValidEmailAddress())
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailHostConfigurationWrapper_Validate_FromEmailIsInvalid"),
                        new[] { nameof(From) });
            }

            // DefaultRecipient is optional: blank passes, and only non-blank text that fails
            // IsValidEmailAddress is reported.
            if (!string.IsNullOrWhiteSpace(DefaultRecipient) && !DefaultRecipient.IsValidEmailAddress())
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailHostConfigurationWrapper_Validate_DefaultRecipientEmailIsInvaid"),
                        new[] { nameof(DefaultRecipient) });
            }

            if (string.IsNullOrWhiteSpace(Host))
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailHostConfigurationWrapper_Validate_HostIsRequired"),
                        new[] { nameof(Host) });
            }

            // Zero is rejected along with negative numbers; for example, 0 fails and 25 passes.
            if (Port <= 0)
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailHostConfigurationWrapper_Validate_PortNotValid"),
                        new[] { nameof(Port) });
            }

            // With ValidateMaxSize on, 0 passes and only values below zero, such as -1, are
            // reported.
            if (ValidateMaxSize && MaxSize < 0)
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailHostConfigurationWrapper_Validate_MaxSizeMustBeSetManually"),
                        new[] { nameof(MaxSize) });
            }
        }
    }
}
