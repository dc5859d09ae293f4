/*
 * Wraps the data for composing a mail. The message becomes a MailMessageWrapper registered as a
 * complex child, and the available host configurations become a change-tracking collection. The
 * chosen server is held separately in SelectedMailHostConfiguration, and Validate only requires
 * that one has been chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using System.Linq;
using Valsanix.Report.Languages;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class MailEnvelopCreateWrapper :
            ModelWrapper<MailEnvelopCreate>
    {
        public MailEnvelopCreateWrapper(MailEnvelopCreate model)
            : base(model)
        {
        }

        public MailMessageWrapper MailMessage { get; private set; }
        /// <summary>
        /// Throws ArgumentException when the model carries no MailMessage, so every model must
        /// arrive with a message object.
        /// </summary>
        protected override void InitializeComplexProperties(MailEnvelopCreate model)
        {
            if (model.MailMessage == null)
                throw new ArgumentException("MailMessage cannot be null");

            MailMessage = new MailMessageWrapper(model.MailMessage);
            RegisterComplex(MailMessage);
        }

        public ChangeTrackingCollection<MailHostConfigurationWrapper> HostConfigurations { get; private set; }
        /// <summary>
        /// The same null rule applies to HostConfigurations. Each entry gets its own
        /// MailHostConfigurationWrapper, and the collection is registered with the model list.
        /// </summary>
        protected override void InitializeCollectionProperties(MailEnvelopCreate model)
        {
            if (model.HostConfigurations == null)
                throw new ArgumentException("HostConfigurations cannot be null");

            HostConfigurations = new
                ChangeTrackingCollection
                    <MailHostConfigurationWrapper>(
                        model.HostConfigurations.Select(
                            e => new MailHostConfigurationWrapper(e)));
            RegisterCollection(HostConfigurations, model.HostConfigurations);
        }

        /// <summary>
        /// Held in a field, not in the model, so picking a server does not count as a change.
        /// Nothing here checks that the value belongs to HostConfigurations.
        /// </summary>
        private MailHostConfigurationWrapper _selectedMailHostConfiguration;

        public MailHostConfigurationWrapper SelectedMailHostConfiguration
        {
            get { return _selectedMailHostConfiguration; }
            set
            {
                _selectedMailHostConfiguration = value;
                OnPropertyChanged(nameof(SelectedMailHostConfiguration));
            }
        }
        /// <summary>
        /// Yields a single result against SelectedMailHostConfiguration while it is null. Neither
        /// the message nor the chosen configuration is validated here.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (SelectedMailHostConfiguration == null)
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("MailEnvelopCreateWrapper_Validate_SelectedMailServerRequired"),
                        new[] { nameof(SelectedMailHostConfiguration) });
            }

            
        }
    }
}
