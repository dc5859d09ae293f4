namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    /// <summary>
    /// An item that ChangeTrackingCollection can filter by search text and by group.
    /// </summary>
    public interface IFilterGroup
    {
        string GroupName { get; }

        /// <summary>
        /// The lower-cased text the search is matched against.
        /// </summary>
        string Filter();
    }
}
