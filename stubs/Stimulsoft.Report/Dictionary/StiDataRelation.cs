// Stand-in for the reporting engine's data relation: links a parent (master) data source to a
// child (detail) one through pairs of columns.
namespace Stimulsoft.Report.Dictionary
{
    public class StiDataRelation
    {
        public StiDataRelation(string nameInSource, string name, string alias, StiDataSource parentSource,
            StiDataSource childSource, string[] parentColumns, string[] childColumns)
        {
            NameInSource = nameInSource;
            Name = name;
            Alias = alias;
            ParentSource = parentSource;
            ChildSource = childSource;
            ParentColumns = parentColumns ?? new string[0];
            ChildColumns = childColumns ?? new string[0];
        }

        public string NameInSource { get; }

        public string Name { get; }

        public string Alias { get; }

        public StiDataSource ParentSource { get; }

        public StiDataSource ChildSource { get; }

        public string[] ParentColumns { get; }

        public string[] ChildColumns { get; }
    }

    public class StiDataRelationsCollection : StiCollection<StiDataRelation>
    {
    }
}
