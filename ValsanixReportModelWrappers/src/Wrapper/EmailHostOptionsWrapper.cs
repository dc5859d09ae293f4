/*
 * Wraps EmailHostOptions and turns its mail host configurations and mail templates into two
 * change-tracking collections of item wrappers. Each list is checked for null, wrapped item by
 * item and registered with the ModelWrapper base against the model list it came from.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class EmailHostOptionsWrapper : ModelWrapper<EmailHostOptions>
    {
        public EmailHostOptionsWrapper( EmailHostOptions model) : base( model)
        {
        }

        public ChangeTrackingCollection<MailHostConfigurationWrapper> MailHostConfigurations { get; private set; }
        public ChangeTrackingCollection<MailTemplateWrapper> MailTemplates { get; private set; }

        protected override void InitializeCollectionProperties(EmailHostOptions model)
        {

            if (model.MailHostConfigurations == null)
            {
                throw new ArgumentException("MailHostConfigurations cannot be null");
            }

            MailHostConfigurations = new ChangeTrackingCollection<MailHostConfigurationWrapper>(
                 model.MailHostConfigurations.Select(e => new MailHostConfigurationWrapper(e)));
            RegisterCollection(MailHostConfigurations, model.MailHostConfigurations);
            // This check runs after MailHostConfigurations is already built and registered, so a
            // null MailTemplates throws with the first collection already set up.
            if (model.MailTemplates == null)
            {
                throw new ArgumentException("MailTemplates cannot be null");
            }

            // An empty template list yields an empty collection rather than an error.
            MailTemplates = new ChangeTrackingCollection<MailTemplateWrapper>(
                 model.MailTemplates.Select(e => new MailTemplateWrapper(e)));
            RegisterCollection(MailTemplates, model.MailTemplates);
        }

    }
}
