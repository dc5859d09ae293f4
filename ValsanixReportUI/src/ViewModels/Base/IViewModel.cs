namespace Valsanix.Report.UI.ViewModels.Base
{
    /// <summary>
    /// Marks a class that a view takes as its DataContext.
    /// </summary>
    public interface IViewModel
    {
    }
}
