/*
 * Plain data holder for a group's id, name and display name.
 */
namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    public class Group
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
