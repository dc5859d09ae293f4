using System.Collections.Generic;
using Valsanix.Report.DataAccess.Models.DatabaseViews;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// Reads the report views (with their columns and links) of a SQL Server database.
    /// </summary>
    public interface ISqlViewService
    {
        IList<ViewDefinition> GetViewDefinitions(string connectionString);
    }
}
