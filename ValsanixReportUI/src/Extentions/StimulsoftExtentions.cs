/*
 * Extension that parses a Stimulsoft SQL data source's connection string, takes its Application
 * Name entry and converts it to a Guid. If parsing or conversion throws, it returns null.
 */
using Stimulsoft.Report.Dictionary;
using System;
using System.Data.SqlClient;
using Valsanix.Report.Common;

namespace Valsanix.Report.UI.Extentions
{
    public static class StimulsoftExtentions
    {
        public static Guid? GetConnectionId(this StiSqlDatabase stiSqlDatabase)
        {
            try
            {
                return new SqlConnectionStringBuilder(stiSqlDatabase.ConnectionString).ApplicationName
                    .ConvertTo<Guid>();
            }
            catch
            {
                return null;
            }
        }
    }
}
