// Stand-in for the reporting engine's data sources: a named source of rows belonging to one
// connection (its category), its columns, and the SQL form that reads them with a command.
using System;
using System.Linq;

namespace Stimulsoft.Report.Dictionary
{
    public abstract class StiDataSource
    {
        protected StiDataSource(string nameInSource, string name, string alias)
        {
            NameInSource = nameInSource;
            Name = name;
            Alias = alias;
        }

        /// <summary>
        /// The name of the connection (database) the rows come from.
        /// </summary>
        public string NameInSource { get; set; }

        public string Name { get; set; }

        public string Alias { get; set; }

        public StiDataColumnsCollection Columns { get; } = new StiDataColumnsCollection();

        /// <summary>
        /// The dictionary groups data sources under their connection's name.
        /// </summary>
        public string GetCategoryName() => NameInSource;
    }

    public class StiSqlSource : StiDataSource
    {
        public StiSqlSource(string nameInSource, string name, string alias, string sqlCommand)
            : base(nameInSource, name, alias)
        {
            SqlCommand = sqlCommand;
        }

        public string SqlCommand { get; set; }
    }

    public class StiDataColumn
    {
        public StiDataColumn(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        public Type Type { get; set; }
    }

    public class StiDataColumnsCollection : StiCollection<StiDataColumn>
    {
        public void Add(string name, Type type)
        {
            Add(new StiDataColumn(name, type));
        }
    }

    public class StiDataSourcesCollection : StiCollection<StiDataSource>
    {
        /// <summary>
        /// The first data source with this Name, or null.
        /// </summary>
        public StiDataSource this[string name] => this.FirstOrDefault(d => d.Name == name);
    }
}
