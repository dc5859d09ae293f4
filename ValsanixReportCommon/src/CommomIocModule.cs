using Autofac;
using Valsanix.Report.Common.Logger;
using Valsanix.Report.Common.Logging;

namespace Valsanix.Report.Common
{
    /// <summary>
    /// Registers the logger every part shares.
    /// </summary>
    public class CommomIocModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<TraceLogger>().As<ILogger>().SingleInstance();
        }
    }
}
