// Stand-in for the reporting engine's database connections: a named connection (Name is its key
// in the dictionary, Alias the name shown) and its SQL Server form with a connection string.
using System.Linq;

namespace Stimulsoft.Report.Dictionary
{
    public abstract class StiDatabase
    {
        protected StiDatabase(string name, string alias)
        {
            Name = name;
            Alias = alias;
        }

        public string Name { get; set; }

        public string Alias { get; set; }
    }

    public class StiSqlDatabase : StiDatabase
    {
        public StiSqlDatabase(string name, string alias, string connectionString)
            : base(name, alias)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }
    }

    public class StiDatabaseCollection : StiCollection<StiDatabase>
    {
        public System.Collections.Generic.IEnumerable<StiDatabase> Items => this.ToList();

        /// <summary>
        /// The position of the first database with this Name, or -1.
        /// </summary>
        public int IndexOf(string name)
        {
            return FindIndex(d => d.Name == name);
        }
    }
}
