/*
 * Runs the SQL side of DataAccess (the report repository, the view repository, connection checks
 * and the listing of database names) against a TdsServer that serves the XML catalog in Catalog.
 * StandIn starts one server per test on a free loopback port and builds a container over its own
 * folder. ReportRepository saves the connection string and page size into the options before it
 * resolves IReportRepository, and the paging asserts show the repository then uses that page size.
 * Failure paths use ClosedPort to get a real SqlException with no server behind the port.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Autofac;
using SqlServer;
using Valsanix.Report.Common;
using Valsanix.Report.DataAccess;
using Valsanix.Report.DataAccess.Extentions;
using Valsanix.Report.DataAccess.Repositories.Databases;
using Valsanix.Report.DataAccess.Repositories.Files;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.ReportInformations;
using Xunit;

namespace Valsanix.Report.Tests.DataAccess
{
    /// <summary>
    /// The SQL jobs of DataAccess against the SQL Server stand-in (stubs/SqlServer) on a free port.
    /// </summary>
    public class SqlRepositoryTests
    {
        /// <summary>
        /// Expected results traced from this catalog: the database listing gives MultiMax and Zeta
        /// (sorted, although Zeta is declared first; master is not listed); only Customers has
        /// links under the ValsanixDD property, and Log's link under another property name comes
        /// back as null; dbo.Hidden does not appear among the views.
        /// </summary>
        private const string Catalog = @"<Catalog>
  <Database name='master' owner='0x01' />
  <Database name='Zeta' owner='0x0105' />
  <Database name='MultiMax' owner='0x0105' />
  <Schema name='reporting'>
    <View name='Orders'>
      <Column name='Id' type='int' nullable='NO' />
      <Column name='Shipped' type='datetime' nullable='YES' />
    </View>
    <View name='Customers'>
      <Property name='ValsanixDD'><Links><Link name='Bought' view='reporting.Orders'><Column from='Id' to='CustomerId' /></Link></Links></Property>
      <Column name='Name' type='nvarchar' nullable='NO' />
    </View>
  </Schema>
  <Schema name='auditing'>
    <View name='Log'>
      <Property name='Other'><Links><Link view='auditing.Log'><Column from='a' to='b' /></Link></Links></Property>
    </View>
  </Schema>
  <Schema name='dbo'>
    <View name='Hidden' />
  </Schema>
</Catalog>";

        /// <summary>
        /// One server, folder and container per test; everything is torn down in Dispose.
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            private readonly TdsServer _server;

            public StandIn()
            {
                // Folder is set by its property initializer, which runs before this constructor
                // body, so its Path can be used here.
                File.WriteAllText(System.IO.Path.Combine(Folder.Path, "catalog.xml"), Catalog);
                _server = new TdsServer(System.IO.Path.Combine(Folder.Path, "catalog.xml"));
                // The value returned by Start goes after the comma, which in a SQL Server data
                // source names the port.
                Connection = new ReportSqlConnection { Server = $"127.0.0.1,{_server.Start()}", Database = "MultiMax", UserName = "sa", Password = "secret" };
                var builder = new ContainerBuilder();
                builder.RegisterModule<CommomIocModule>();
                builder.RegisterModule(new DataAccessIocModule(Folder.Path));
                Container = builder.Build();
            }

            public TempFolder Folder { get; } = new TempFolder();
            public ReportSqlConnection Connection { get; }
            public IContainer Container { get; }

            /// <summary>
            /// Saves the repository connection and page size in the options, as the wizard does.
            /// </summary>
            public IReportRepository ReportRepository(int rowsPerPage)
            {
                var optionsRepository = Container.Resolve<IOptionsDataRepository>();
                var options = optionsRepository.Options;
                options.GeneralOptions.SymmertyRepository.ConnectionString = Connection.GetConnectionString();
                options.GeneralOptions.SymmertyRepository.RowsPerPage = rowsPerPage;
                optionsRepository.SaveToFile(options);
                return Container.Resolve<IReportRepository>();
            }

            /// <summary>
            /// Torn down in reverse of creation: the container first, then the server, then the
            /// folder that holds the catalog and the data files.
            /// </summary>
            public void Dispose()
            {
                Container.Dispose();
                _server.Stop();
                Folder.Dispose();
            }
        }

        /// <summary>
        /// The fixed CreatedDate has no fractional seconds, so comparing it after a round trip in
        /// the "s" format is exact.
        /// </summary>
        private static ReportInformationFile Report(string name, string description) => new ReportInformationFile
        {
            Id = Guid.NewGuid(),
            Name = name,
            Description = description,
            CreatedDate = new DateTime(2020, 5, 17, 10, 30, 0),
            GroupName = "Sales",
            ValsanixConnections = new List<ValsanixConnection> { new ValsanixConnection { Id = Guid.NewGuid(), Name = "Main", Server = "db", Database = "MultiMax" } }
        };

        /// <summary>
        /// Binding port 0 lets the system choose a free port; stopping the listener right away
        /// leaves a port that nothing listens on, so connecting there fails at once.
        /// </summary>
        private static ReportSqlConnection ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new ReportSqlConnection { Server = $"127.0.0.1,{port}", Database = "MultiMax", UserName = "sa", Password = "secret" };
        }

        [Fact]
        public async Task Report_repository_adds_updates_pages_counts_reads_and_deletes()
        {
            using (var sql = new StandIn())
            {
                // With one row per page, each page holds a single report.
                var repository = sql.ReportRepository(1);
                var alpha = Report("Alpha sales", "monthly");
                var stock = Report("Stock list", "warehouse");
                await repository.AddUpdateTemplateAsync(alpha, "<StiReport>alpha</StiReport>");
                await repository.AddUpdateTemplateAsync(stock, "<StiReport>stock</StiReport>");
                alpha.Name = "Zulu sales";
                // The same Id is saved a third time, which updates the first report (name and
                // template) instead of adding a row; the count stays 2.
                await repository.AddUpdateTemplateAsync(alpha, "<StiReport>zulu</StiReport>");

                // "tOCk" matches "Stock list", so the filter ignores case, and TotalCount counts
                // only the rows that match.
                var found = await repository.GetPageAsync(1, "tOCk");
                Assert.Equal(1, found.TotalCount);
                var row = Assert.Single(found.ReportInformationDatabases);
                Assert.Equal(new[] { stock.Id.ToString(), "Stock list", "warehouse", stock.CreatedDate.ToString("s") },
                    new[] { row.Id.ToString(), row.Name, row.Description, row.CreatedDate.ToString("s") });

                // An empty filter over two rows at one per page gives page 2 with one row, "Zulu
                // sales", which sorts after "Stock list" by name.
                var second = await repository.GetPageAsync(2, "");
                Assert.Equal(2, second.TotalCount);
                Assert.Equal(2, second.CurrentPage);
                Assert.Equal("Zulu sales", Assert.Single(second.ReportInformationDatabases).Name);
                Assert.Equal(2, await repository.GetCountAsync());

                var read = new ReportInformationDatabase { Id = alpha.Id };
                // The lookup fills the passed object in place by its Id: the template string and
                // the stored report information, including group and connections.
                await repository.GetTemplateAndInformationAsync(read);
                Assert.Equal("<StiReport>zulu</StiReport>", read.ReportTemplateString);
                Assert.Equal(new[] { alpha.Id.ToString(), "Zulu sales", "monthly", "Sales", "Main" },
                    new[] { read.ReportInformation.Id.ToString(), read.ReportInformation.Name, read.ReportInformation.Description, read.ReportInformation.GroupName, read.ReportInformation.ValsanixConnections.Single().Name });

                var missing = new ReportInformationDatabase { Id = Guid.NewGuid(), ReportTemplateString = "kept" };
                // For an unknown Id the object is left untouched, so the earlier template value
                // survives.
                await repository.GetTemplateAndInformationAsync(missing);
                Assert.Equal("kept", missing.ReportTemplateString);

                // The result is true only when a row was deleted; the second call finds nothing
                // and gives false.
                Assert.True(await repository.DeleteByIdAsync(alpha.Id));
                Assert.False(await repository.DeleteByIdAsync(alpha.Id));
                Assert.Equal(1, await repository.GetCountAsync());
            }
        }

        [Fact]
        public void View_repository_reads_the_configured_schemas_views_with_links_and_typed_columns()
        {
            using (var sql = new StandIn())
            {
                var views = sql.Container.Resolve<IViewRepository>().GetViewDefinitions(sql.Connection.GetConnectionString());

                // Only views of the reporting and auditing schemas come back, ordered by view name
                // (Customers, Log, Orders) rather than by schema.
                Assert.Equal(new[] { "reporting.Customers", "auditing.Log", "reporting.Orders" }, views.Select(v => v.FullName));
                var link = Assert.Single(views[0].Links);
                Assert.Equal(new[] { "Bought", "reporting.Orders", "Id", "CustomerId" }, new[] { link.Name, link.View, link.Columns.Single().From, link.Columns.Single().To });
                Assert.Null(views[1].Links);
                Assert.Null(views[2].Links);
                // Column types map from SQL: nvarchar to string, int with nullable NO to int, and
                // datetime with nullable YES to DateTime?.
                Assert.Equal(typeof(string), views[0].ColumnDefinitions.Single().Type);
                Assert.Empty(views[1].ColumnDefinitions);
                Assert.Equal(new[] { "Id", "Shipped" }, views[2].ColumnDefinitions.Select(c => c.Name));
                Assert.Equal(new[] { typeof(int), typeof(DateTime?) }, views[2].ColumnDefinitions.Select(c => c.Type));

                // A one-second connect timeout keeps the failing connection short.
                var closed = new SqlConnectionStringBuilder(ClosedPort().GetConnectionString()) { ConnectTimeout = 1 }.ConnectionString;
                // The view repository does not let the SqlException through; it wraps it as the
                // inner exception of an ArgumentException.
                var failure = Assert.Throws<ArgumentException>(() => sql.Container.Resolve<IViewRepository>().GetViewDefinitions(closed));
                Assert.IsType<SqlException>(failure.InnerException);
            }
        }

        [Fact]
        public async Task Connection_checks_and_database_names()
        {
            using (var sql = new StandIn())
            {
                // The connection checks return a result carrying IsValid and any Exception instead
                // of throwing.
                Assert.True(sql.Connection.CanConnect().IsValid);
                Assert.True((await sql.Connection.CanConnectAsync()).IsValid);
                Assert.Equal(new[] { "MultiMax", "Zeta" }, SqlExtentions.GetDatabaseNames(sql.Connection.GetConnectionString()));
                Assert.Equal(new[] { "MultiMax", "Zeta" }, (await sql.Connection.GetConnectionString().GetDatabaseNamesAsync(default)).Values);

                var closed = ClosedPort();
                var result = closed.CanConnect();
                Assert.False(result.IsValid);
                Assert.IsType<SqlException>(result.Exception);
                Assert.IsType<SqlException>((await closed.CanConnectAsync()).Exception);
                // On failure the synchronous listing of database names gives null rather than
                // throwing.
                Assert.Null(SqlExtentions.GetDatabaseNames(closed.GetConnectionString()));
            }
        }
    }
}
