using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Screen state for creating a mail template. It is observable but not change-tracked.
    /// </summary>
    public class MailTemplateCreateWrapper : Observable
    {
        private MailHostConfigurationWrapper _selectedMailHostConfiguration;
        public MailHostConfigurationWrapper SelectedMailHostConfiguration
        {
            get { return _selectedMailHostConfiguration; }
            set
            {
                _selectedMailHostConfiguration = value;
                // Choosing a host copies its Id into the template, so the template points at the
                // selected host; a cleared selection or a template not yet set is left as it is.
                if (value != null && MailTemplate != null)
                    this.MailTemplate.MailHostConfigurationId = _selectedMailHostConfiguration.Id;
                OnPropertyChanged("SelectedMailHostConfiguration");
            }
        }

        private ChangeTrackingCollection<MailHostConfigurationWrapper> _mailHostConfigurations;

        public ChangeTrackingCollection<MailHostConfigurationWrapper> MailHostConfigurations
        {
            get { return _mailHostConfigurations; }
            set
            {
                _mailHostConfigurations = value;
                OnPropertyChanged("MailHostConfigurations");
            }
        }

        private MailTemplateWrapper _mailTemplate;

        public MailTemplateWrapper MailTemplate
        {
            get { return _mailTemplate; }
            set
            {
                _mailTemplate = value;
                OnPropertyChanged("MailTemplate");
            }
        }

    }
}
