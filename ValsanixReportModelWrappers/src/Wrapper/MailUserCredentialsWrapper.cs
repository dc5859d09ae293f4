/*
 * Wraps the login settings for a mail host: the authentication type, whether authorisation is
 * required, the user name, the password and a plain-text flag. Each comes with its original value
 * and changed flag from the base wrapper. Validation applies only when authorisation is required,
 * and then demands both a user name and a password, each reported against its own member with a
 * localized message.
 */
using AegisImplicitMail;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Emails;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class MailUserCredentialsWrapper : ModelWrapper<MailUserCredentials>
    {
        public MailUserCredentialsWrapper(MailUserCredentials model) : base(model)
        {
        }

        /// <summary>
        /// The type is the AuthenticationType enum from AegisImplicitMail, so the values offered
        /// are the ones that library defines.
        /// </summary>
        public AuthenticationType AuthenticationType
        {
            get { return GetValue<AuthenticationType>(); }
            set { SetValue(value); }
        }

        public AuthenticationType AuthenticationTypeOriginalValue
        {
            get { return GetOriginalValue<AuthenticationType>(); }
        }

        public bool AuthenticationTypeIsChanged
        {
            get { return GetIsChanged(nameof(AuthenticationType)); }
        }

        public bool AuthorisationRequired
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool AuthorisationRequiredOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool AuthorisationRequiredIsChanged
        {
            get { return GetIsChanged(nameof(AuthorisationRequired)); }
        }

        public string UserName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string UserNameOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool UserNameIsChanged
        {
            get { return GetIsChanged(nameof(UserName)); }
        }

        /// <summary>
        /// The password goes through the same string accessors as the other fields, and its
        /// original value is exposed in the same way.
        /// </summary>
        public string Password
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string PasswordOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool PasswordIsChanged
        {
            get { return GetIsChanged(nameof(Password)); }
        }

        public bool IsPlainText
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsPlainTextOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool IsPlainTextIsChanged
        {
            get { return GetIsChanged(nameof(IsPlainText)); }
        }

        #region Validation

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // When AuthorisationRequired is false, neither check runs and blank credentials are
            // accepted. When it is true, the two checks are independent. For example, a blank
            // UserName with a blank Password yields two results, one per member, while a set
            // UserName with a blank Password yields only the password error.
            if (AuthorisationRequired)
            {
                if (string.IsNullOrWhiteSpace(UserName))
                {
                    yield return
                        new ValidationResult(
                            LocalizationExtentions.GetLocalizedValue<string>("MailUserCredentialsWrapper_Validate_UserNameRequired"),
                            new[] {nameof(UserName)});
                }

                if (string.IsNullOrWhiteSpace(Password))
                {
                    yield return
                        new ValidationResult(
                            LocalizationExtentions.GetLocalizedValue<string>("MailUserCredentialsWrapper_Validate_PasswordRequired"),
                            new[] {nameof(Password)});
                }
            }
        }

        #endregion
    }
}
