/*
 * Reads view definitions from the database that a connection string points to; implementations
 * must be disposable.
 */
using System;
using System.Collections.Generic;
using Valsanix.Report.DataAccess.Models.DatabaseViews;

namespace Valsanix.Report.DataAccess.Repositories.Databases
{
    public interface IViewRepository : IDisposable
    {
        IList<ViewDefinition> GetViewDefinitions(string connectionString);
    }
}
