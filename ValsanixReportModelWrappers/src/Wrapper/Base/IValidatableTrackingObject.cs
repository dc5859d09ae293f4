using System.ComponentModel;

namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    /// <summary>
    /// A wrapper or collection that tracks its changes and knows whether it is valid.
    /// </summary>
    public interface IValidatableTrackingObject : IRevertibleChangeTracking, INotifyPropertyChanged
    {
        bool IsValid { get; }
    }
}
