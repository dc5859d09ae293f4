/*
 * Wraps a mail template model. Its Id, Name and the Guid of a mail host configuration are tracked
 * scalar values. Its MailMessage is wrapped in a nested MailMessageWrapper that is registered with
 * the base as a complex child. Validation requires a non-blank Name, with the message taken from
 * the localization resources.
 */
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Emails;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class MailTemplateWrapper : ModelWrapper<MailTemplate>
    {
        public MailTemplateWrapper(MailTemplate model) : base(model)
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
            get { return GetIsChanged(nameof(Id)); }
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
            get { return GetIsChanged(nameof(Name)); }
        }

        public Guid MailHostConfigurationId
        {
            get { return GetValue<Guid>(); }
            set { SetValue(value); }
        }

        public Guid MailHostConfigurationIdOriginalValue
        {
            get { return GetOriginalValue<Guid>(); }
        }

        public bool MailHostConfigurationIdIsChanged
        {
            get { return GetIsChanged(nameof(MailHostConfigurationId)); }
        }

        public MailMessageWrapper MailMessage { get; private set; }

        protected override void InitializeComplexProperties(MailTemplate model)
        {
            // A template without a message is rejected with an ArgumentException instead of
            // leaving MailMessage null. The nested wrapper is built first and then handed to
            // RegisterComplex. MailMessage has a private setter, so this override is the only
            // place in the class that assigns it.
            if (model.MailMessage == null)
                throw new ArgumentException("MailMessage cannot be null");

            MailMessage = new MailMessageWrapper(model.MailMessage);
            RegisterComplex(MailMessage);
        }

        #region Validation

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Null, empty and whitespace-only names all fail, and the error is attached to the
            // Name member.
            if (String.IsNullOrWhiteSpace(Name))
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailTemplateWrapper_Validate_NameRequired"), new[] {nameof(Name)});
            }
        }

        #endregion
    }
}
