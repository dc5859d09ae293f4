/*
 * Bundles an id, a resource name, a display name and a command, and raises a change notification
 * only for the display name.
 */
using System;
using System.Windows.Input;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers
{
    public class NamedCommandViewModel : Observable
    {
        #region Properties

        private string _name;

        public Guid Id { get; set; }
        public string ResourceName { get; set; }

        public string Name
        {
            get { return _name; }
            // The setter raises the notification every time, even when the new name equals the old
            // one.
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public ICommand Command { get; set; }
        #endregion
    }
}
