namespace Valsanix.Report.Models.OptionModels
{
    /// <summary>
    /// The SQL Server report repository that reports are imported from and exported to.
    /// </summary>
    public class SymmertyRepository
    {
        public bool IsUsed { get; set; }
        public string Server { get; set; }
        public string ConnectionString { get; set; }
        public int RowsPerPage { get; set; }
    }
}
