/*
 * Registers LanguageRepository with Autofac as one shared ILanguageRepository instance for the
 * container.
 */
using Autofac;

namespace Valsanix.Report.Languages
{
    public class LanguagesIocModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<LanguageRepository>().As<ILanguageRepository>().SingleInstance();
        }
    }

}
