using Autofac;

namespace Valsanix.Report.EmailManager
{
    /// <summary>
    /// Each resolve gets its own sender and host manager, so their state and events stay with the
    /// view model that asked; the view model sets the host configuration to check.
    /// </summary>
    public class EmailManagerIocModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<EmailSender>().As<IEmailSender>();
            builder.RegisterType<HostConfigurationManager>().As<IHostConfigurationManager>();
        }
    }
}
