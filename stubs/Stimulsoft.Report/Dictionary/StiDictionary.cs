// Stand-in for the reporting engine's report dictionary: the report's database connections, data
// sources and relations.
namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        public StiDatabaseCollection Databases { get; } = new StiDatabaseCollection();

        public StiDataSourcesCollection DataSources { get; } = new StiDataSourcesCollection();

        public StiDataRelationsCollection Relations { get; } = new StiDataRelationsCollection();

        /// <summary>
        /// Brings the relations in line with the data sources: a relation whose parent or child
        /// source is missing or no longer in the dictionary (e.g. replaced by a regenerated source
        /// of the same name) is dropped.
        /// </summary>
        public void Synchronize()
        {
            Relations.RemoveAll(r => r.ParentSource == null || r.ChildSource == null ||
                                     !DataSources.Contains(r.ParentSource) || !DataSources.Contains(r.ChildSource));
        }

        internal void Clear()
        {
            Databases.Clear();
            DataSources.Clear();
            Relations.Clear();
        }
    }
}
