/*
 * Lets subclasses raise PropertyChanged by calling OnPropertyChanged from a setter, where the
 * caller's member name fills propertyName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    /// <summary>
    /// Raises PropertyChanged for the view models and wrappers.
    /// </summary>
    public class Observable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
