/*
 * Registers the data-access repositories with Autofac. The configuration, library and options
 * repositories are single instances that every resolver shares. The view and report repositories
 * have no lifetime set, so Autofac's default gives a new instance for each resolve. The options
 * repository takes the configuration repository in its constructor, and the report repository
 * reads the options in its constructor, so the three form one chain of shared state.
 */
using System.Collections.Generic;
using System.IO;
using Autofac;
using Valsanix.Report.DataAccess.Repositories.Databases;
using Valsanix.Report.DataAccess.Repositories.Files;

namespace Valsanix.Report.DataAccess
{
    public class DataAccessIocModule : Module
    {
        private readonly string _applicationDataPath;

        public DataAccessIocModule(string applicationDataPath)
        {
            _applicationDataPath = applicationDataPath;
        }


        protected override void Load(ContainerBuilder builder)
        {
            // NamedParameter matches constructor parameters by name, so renaming
            // applicationDataPath here or path below in those constructors breaks resolution.
            builder.RegisterType<ConfigurationDataFileRepository>()
                .WithParameters(new List<NamedParameter>
                {
                    new NamedParameter("applicationDataPath", _applicationDataPath),
                })
                .As<IConfigurationDataFileRepository>()
                .SingleInstance();

            builder.RegisterType<LibraryDataRepository>()
                .As<ILibraryDataRepository>()
                .SingleInstance();

            builder.RegisterType<OptionsDataFileRepository>()
                .WithParameters(new List<NamedParameter>
                {
                    new NamedParameter("path", Path.Combine(_applicationDataPath,"Data", "options.adf")),
                })
                .As<IOptionsDataRepository>()
                .SingleInstance();

            builder.RegisterType<ViewRepository>()
                .As<IViewRepository>();

            builder.RegisterType<ReportRepository>()
                .As<IReportRepository>();
        }
    }
}
