using System.Windows.Input;

namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    /// <summary>
    /// A wrapper whose item can be deleted through a command handed in from outside.
    /// </summary>
    public interface IDeletableWrapper
    {
        ICommand DeleteCommand { get; set; }

        bool CanDelete { get; }
    }
}
