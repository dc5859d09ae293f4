/*
 * Hands the connection string to the view repository and returns its view definitions as they are;
 * nothing is cached at this level.
 */
using System.Collections.Generic;
using Valsanix.Report.DataAccess.Models.DatabaseViews;
using Valsanix.Report.DataAccess.Repositories.Databases;

namespace Valsanix.Report.UI.Services
{
    public class SqlViewService : ISqlViewService
    {
        private readonly IViewRepository _viewRepository;

        public SqlViewService(IViewRepository viewRepository)
        {
            _viewRepository = viewRepository;
        }

        public IList<ViewDefinition> GetViewDefinitions(string connectionString)
        {
            return _viewRepository.GetViewDefinitions(connectionString);
        }
    }
}
