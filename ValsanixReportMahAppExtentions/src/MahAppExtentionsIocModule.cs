/*
 * Registers ThemeRepository as the one shared IThemeRepository for the whole container.
 */
using Autofac;

namespace Valsanix.Report.MahAppExtentions
{
    public class MahAppExtentionsIocModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ThemeRepository>().As<IThemeRepository>().SingleInstance();
        }
    }
}
