/*
 * Wraps a mail message whose Subject and Body are tracked scalars. The recipients and attachments
 * become change-tracking collections of MailRecipientWrapper and MailAttachmentWrapper, each
 * registered with its model list. Validate only requires at least one recipient.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class MailMessageWrapper :
            ModelWrapper<MailMessage>
    {
        public MailMessageWrapper(MailMessage model)
            : base(model)
        {
        }
        public string Subject
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string SubjectOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool SubjectIsChanged
        {
            get { return GetIsChanged(); }
        }
        public string Body
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string BodyOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool BodyIsChanged
        {
            get { return GetIsChanged(); }
        }

        /// <summary>
        /// Both collections are built during initialization and have private setters, so callers
        /// change their contents rather than replacing them.
        /// </summary>
        public ChangeTrackingCollection<MailRecipientWrapper> Recipients { get; private set; }

        public ChangeTrackingCollection<MailAttachmentWrapper> Attachments { get; private set; }




        /// <summary>
        /// Recipients are checked and registered before Attachments, so a null Attachments list
        /// throws only after the recipient collection has already been built and registered.
        /// </summary>
        protected override void InitializeCollectionProperties(MailMessage model)
        {
            if (model.Recipients == null)
                throw new ArgumentException("Recipients cannot be null");

            Recipients = new
                ChangeTrackingCollection
                    <MailRecipientWrapper>(
                        model.Recipients.Select(
                            e => new MailRecipientWrapper(e)));
            RegisterCollection(Recipients, model.Recipients);

            if (model.Attachments == null)
                throw new ArgumentException("Attachments cannot be null");

            Attachments = new
                ChangeTrackingCollection
                    <MailAttachmentWrapper>(
                        model.Attachments.Select(
                            e => new MailAttachmentWrapper(e)));
            RegisterCollection(Attachments, model.Attachments);
        }
        /// <summary>
        /// Yields one result against Recipients when that collection is empty. Its message is a
        /// literal string, unlike the localized messages of the other wrappers.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (!Recipients.Any())
                yield return
                    new ValidationResult("You must provide at least on recipient",
                                                   new[] { nameof(Recipients) });
        }
    }
}
