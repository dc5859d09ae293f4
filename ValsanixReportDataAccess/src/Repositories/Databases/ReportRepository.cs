/*
 * Reads and writes report templates in SQL Server through stored procedures in the Reporting
 * schema. Each method gets a command from the inherited GetCommandAsync, adds typed parameters,
 * runs the command and checks the cancellation token. The connection string is read once, in the
 * constructor, from the shared options repository, so a saved change reaches only instances
 * resolved after it. Report metadata travels as XML: AddUpdateTemplateAsync serialises a
 * ReportInformationFile, and GetTemplateAndInformationAsync deserialises it back onto the object
 * it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using Valsanix.Report.Common.Serialisers;
using Valsanix.Report.DataAccess.Extentions;
using Valsanix.Report.DataAccess.Repositories.Files;
using Valsanix.Report.Models.ImportModels;
using Valsanix.Report.Models.ReportInformations;

namespace Valsanix.Report.DataAccess.Repositories.Databases
{
    public class ReportRepository : SqlRepositoryBase, IReportRepository
    {
        private readonly IOptionsDataRepository _optionsDataRepository;

        public ReportRepository(IOptionsDataRepository optionsDataRepository)
        {
            _optionsDataRepository = optionsDataRepository;
            // MultipleActiveResultSets lets one connection keep more than one active reader or
            // command at a time; the rest of the stored connection string is used as it stands.
            SqlConnectionString = new SqlConnectionStringBuilder(
                optionsDataRepository.Options.GeneralOptions.SymmertyRepository.ConnectionString)
            { MultipleActiveResultSets = true }.ConnectionString;
        }

        /// <summary>
        /// Returns one page of reports matching search. The procedure must return two result sets:
        /// first the total match count in NumberOfResult, then the page's rows with Id, Name,
        /// Description and CreatedDate.
        /// </summary>
        public async Task<ValsanixRepositorPage> GetPageAsync(int pageNumber, string search, CancellationToken cancellationToken = default)
        {
            var result = new List<ReportInformationDatabase>();
            var totalCount = 0;

            using (var command = await GetCommandAsync("Reporting.GetValsanixReport", cancellationToken, CommandType.StoredProcedure))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // The page size comes from the options, so the count of rows returned depends on
                // the user's settings; 0 falls back to 10, as the import screen's pager does.
                var rowsPerPage = _optionsDataRepository.Options.GeneralOptions.SymmertyRepository.RowsPerPage;
                command.Parameters.AddRange(new[]
                {
                    new SqlParameter("@PageNumber",SqlDbType.Int){Value = pageNumber},
                    new SqlParameter("@Search",SqlDbType.VarChar){Value = search},
                    new SqlParameter("@RowsPerPage",SqlDbType.Int){Value = rowsPerPage == 0 ? 10 : rowsPerPage}
                });

                using (var reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Each row overwrites the count, so the last row of the first set wins; an
                    // empty first set leaves TotalCount at 0.
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        totalCount = await reader.GetValueAsync<int>("NumberOfResult", cancellationToken);
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                    // Moves on to the second result set; without this step the row loop below
                    // would read nothing.
                    await reader.NextResultAsync(cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        result.Add(new ReportInformationDatabase
                        {
                            Id = await reader.GetValueAsync<Guid>("Id", cancellationToken),
                            Name = await reader.GetValueAsync<string>("Name", cancellationToken),
                            Description = await reader.GetValueAsync<string>("Description", cancellationToken),
                            CreatedDate = await reader.GetValueAsync<DateTime>("CreatedDate", cancellationToken)
                        });
                    }
                }
            }
            // CurrentPage echoes the argument, because the procedure reports no page number.
            return new ValsanixRepositorPage
            {
                CurrentPage = pageNumber,
                TotalCount = totalCount,
                ReportInformationDatabases = result
            };
        }

        /// <summary>
        /// Fills the given object in place with its stored metadata and template text and returns
        /// nothing. If no row matches the Id, the object is left unchanged; if several rows came
        /// back, the last would win.
        /// </summary>
        public async Task GetTemplateAndInformationAsync(ReportInformationDatabase reportInformationDatabase,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (
                var command = await GetCommandAsync("Reporting.GetValsanixReportById", cancellationToken,
                    CommandType.StoredProcedure))
            {
                cancellationToken.ThrowIfCancellationRequested();

                command.Parameters.AddRange(new[] { new SqlParameter("@Id", SqlDbType.UniqueIdentifier) { Value = reportInformationDatabase.Id } });
                using (var reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var reportInfo = await reader.GetValueAsync<string>("ReportInformation", cancellationToken);
                        // A null string stays null and is not passed to the deserialiser, so
                        // callers must allow ReportInformation to be null.
                        reportInformationDatabase.ReportInformation = reportInfo == null
                            ? null
                            : XmlSerialisation.Deserialize<ReportInformationFile>(reportInfo);
                        reportInformationDatabase.ReportTemplateString =
                            await reader.GetValueAsync<string>("ReportTemplate", cancellationToken);
                    }
                }

            }
        }

        public async Task AddUpdateTemplateAsync(ReportInformationFile reportInformationDatabase, string reportTemplateString, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (
                var command = await GetCommandAsync("Reporting.AddUpdateValsanixReport", cancellationToken,
                    CommandType.StoredProcedure))
            {
                command.Parameters.AddRange(new[]
                {
                    new SqlParameter("@Id",SqlDbType.UniqueIdentifier){Value = reportInformationDatabase.Id},
                    new SqlParameter("@Name", SqlDbType.VarChar,30) {Value = reportInformationDatabase.Name},
                    new SqlParameter("@Description", SqlDbType.VarChar,500) {Value = reportInformationDatabase.Description ?? string.Empty},
                    new SqlParameter("@Creator",SqlDbType.VarChar,256){Value=Environment.UserName},
                    new SqlParameter("@CreatedDate",SqlDbType.DateTime){Value=reportInformationDatabase.CreatedDate},
                    new SqlParameter("@ReportInformation",SqlDbType.NVarChar){Value =XmlSerialisation.Serialize(reportInformationDatabase)},
                    new SqlParameter("@ReportTemplateString",SqlDbType.NVarChar){Value =reportTemplateString}
                });

                cancellationToken.ThrowIfCancellationRequested();

                // The scalar result is discarded; the method shows failure only by throwing.
                await command.ExecuteScalarAsync(cancellationToken);
            }
        }

        public async Task<bool> DeleteByIdAsync(Guid id, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (var command = await GetCommandAsync("Reporting.DeleteValsanixReportById", cancellationToken, CommandType.StoredProcedure))
            {
                command.Parameters.AddRange(new[] { new SqlParameter("@Id", SqlDbType.UniqueIdentifier) { Value = id } });

                cancellationToken.ThrowIfCancellationRequested();

                // True when the procedure reports at least one affected row, so an id with no
                // match gives false.
                return await command.ExecuteNonQueryAsync(cancellationToken) > 0;
            }
        }

        public async Task<int> GetCountAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (var command = await GetCommandAsync("Reporting.GetValsanixReportCount", cancellationToken, CommandType.StoredProcedure))
            {
                // Returns the procedure's single scalar value as the report count.
                return await command.ExecuteScalarAsync<int>();
            }
        }
    }
}
