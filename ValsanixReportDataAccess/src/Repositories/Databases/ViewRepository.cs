/*
 * Loads the views of the configured schemas together with their column lists. The constructor
 * turns the semicolon-separated schema names from configuration into a quoted SQL IN list.
 * GetViewDefinitions opens the inherited connection, reads each view with its link property, fills
 * in the columns from a second query and releases the connection. Both queries run on the same
 * connection, and the column query is built from the list the first one produced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using Valsanix.Report.Common;
using Valsanix.Report.DataAccess.Extentions;
using Valsanix.Report.DataAccess.Models.DatabaseViews;
using Valsanix.Report.DataAccess.Repositories.Files;

namespace Valsanix.Report.DataAccess.Repositories.Databases
{
    public class ViewRepository : SqlRepositoryBase, IViewRepository
    {
        private readonly string _schemaName;
        private readonly string _viewExtendedPropertyName;

        public ViewRepository(IConfigurationDataFileRepository configurationDataFileRepository)
        {
            if (string.IsNullOrWhiteSpace(configurationDataFileRepository.Configuration.ViewsSchemaName))
                throw new ArgumentNullException(nameof(configurationDataFileRepository.Configuration.ViewsSchemaName));

            if (string.IsNullOrWhiteSpace(configurationDataFileRepository.Configuration.ViewExtendedPropertyName))
                throw new ArgumentNullException(nameof(configurationDataFileRepository.Configuration.ViewExtendedPropertyName));

            _viewExtendedPropertyName = configurationDataFileRepository.Configuration.ViewExtendedPropertyName;
            // Splits on semicolons, doubles single quotes and quotes each entry, e.g. dbo;o'x
            // becomes 'dbo','o''x'. A value made only of semicolons leaves no entries, and
            // Aggregate then throws InvalidOperationException.
            _schemaName = configurationDataFileRepository.Configuration.ViewsSchemaName.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries).Select(s => $"'{s.Replace("'", "''")}'").Aggregate((a, b) => $"{a},{b}");
        }

        /// <summary>
        /// Views must be read before columns because the column query is built from their names.
        /// The finally releases the connection even when a step throws, and the exception still
        /// reaches the caller.
        /// </summary>
        public IList<ViewDefinition> GetViewDefinitions(string connectionString)
        {
            var viewDefinitions = new List<ViewDefinition>();
            try
            {
                SetConnection(connectionString);
                GetViewsDefinitions(viewDefinitions);
                GetColumnNames(viewDefinitions);
            }
            finally
            {
                ReleaseConnection();
            }
            return viewDefinitions;
        }

        private void GetViewsDefinitions(List<ViewDefinition> viewDefinitions)
        {
            // The LEFT JOIN keeps views without the property, whose null Property leaves Links
            // null. The schema list is spliced into the text because an IN list cannot be a single
            // parameter.
            var sqlCommandText = $@"SELECT SCHEMA_NAME(v.schema_Id) AS [Schema],
                                    v.name                   AS Name, 
                                    p.value                  AS Property
                             FROM  SYS.VIEWS v
                             LEFT JOIN  SYS.EXTENDED_PROPERTIES p ON P.MAJOR_ID = v.[OBJECT_ID] AND p.name = @ViewExtendedPropertyName
                             WHERE SCHEMA_NAME(v.schema_Id) IN ({_schemaName})
                             ORDER BY v.name";

            using (var sqlCommand = GetCommand(sqlCommandText))
            {
                sqlCommand.Parameters.AddRange(new[]
                {
                    new SqlParameter("@ViewExtendedPropertyName", SqlDbType.VarChar) {Value = _viewExtendedPropertyName}
                });
                using (var reader = sqlCommand.ExecuteReader())
                    while (reader.Read())
                        viewDefinitions.Add(new ViewDefinition(reader.GetValue<string>("Schema"), reader.GetValue<string>("Name"), reader.GetValue<string>("Property")));
            }
        }

        private void GetColumnNames(List<ViewDefinition> viewDefinitions)
        {
            // With no views there are no names to join: Aggregate would throw and the IN list
            // would be empty.
            if (!viewDefinitions.Any())
                return;

            // The list can hold several entries with the same full name, so names are deduplicated
            // here and every matching entry later receives the columns.
            var names = viewDefinitions.Select(v => $"'{v.FullName.Replace("'", "''")}'").Distinct().Aggregate((a, b) => $"{a},{b}");

            // For each view, the subquery returns its columns in ordinal order as XML of the form
            // <Columns><row columnName=".." dataType=".." isNullable=".."/></Columns>. The name is
            // cast to VARCHAR(200) on both sides so that it compares like the list.
            var sqlCommandText = $@"SELECT CAST(V.TABLE_SCHEMA + '.' + V.TABLE_NAME AS VARCHAR(200)) As Name,
	                                (SELECT COLUMN_NAME                                       AS 'columnName',
		                                    DATA_TYPE                                         AS 'dataType', 
		                                    IS_NULLABLE                                       AS 'isNullable'
                                     FROM INFORMATION_SCHEMA.Columns
                                     WHERE TABLE_SCHEMA = V.TABLE_SCHEMA
                                     AND TABLE_NAME = V.TABLE_NAME
                                     ORDER BY ORDINAL_POSITION
                                     FOR XML RAW, ROOT('Columns')) AS ColumDefinitions
                            FROM INFORMATION_SCHEMA.Views V
                            WHERE CAST(V.TABLE_SCHEMA + '.' + V.TABLE_NAME AS VARCHAR(200)) IN({names})";

            using (var sqlCommand = GetCommand(sqlCommandText))
            {
                using (var reader = sqlCommand.ExecuteReader())
                    while (reader.Read())
                    {
                        // Where is lazy, so the name is read from the reader when the foreach
                        // below enumerates, while the reader is still on this row.
                        var views = viewDefinitions.Where(v => v.FullName == reader.GetValue<string>("Name"));
                        var columnDefinitionsRawXml = reader.GetValue<string>("ColumDefinitions");
                        // The subquery yields NULL for a view with no visible columns; its entry
                        // then keeps the empty list created by its constructor.
                        if (!string.IsNullOrEmpty(columnDefinitionsRawXml))
                        {
                            var columnDefinitions = new List<ColumnDefinition>();
                            foreach (var rowElement in XElement.Parse(columnDefinitionsRawXml).Descendants("row"))
                            {
                                // Only the value NO marks a column as non-nullable; anything else,
                                // such as YES, counts as nullable.
                                var nullable = rowElement.Attribute("isNullable").Value != "NO";
                                columnDefinitions.Add(new ColumnDefinition {Name = rowElement.Attribute("columnName").Value, Type = Converters.GetClrType(rowElement.Attribute("dataType").Value, nullable)});
                            }

                            // All entries with the same full name get the same list instance.
                            foreach (var view in views)
                                view.ColumnDefinitions = columnDefinitions;
                        }
                    }
            }
        }
    }
}
