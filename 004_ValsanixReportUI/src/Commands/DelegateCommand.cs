using System;
using System.Threading;
using System.Windows.Input;

namespace Valsanix.Report.UI.Commands
{
    /// <summary>
    /// Runs a delegate as a command. CanExecuteChanged is raised only through
    /// RaiseCanExecuteChanged, so the command names no WPF type.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;
        private readonly SynchronizationContext _synchronizationContext;

        /// <summary>
        /// A null canExecute makes the command always executable.
        /// </summary>
        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            // Bound controls listen on the thread that built the command, so a change raised from
            // another thread is posted back there.
            _synchronizationContext = SynchronizationContext.Current;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                _synchronizationContext.Post(o => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
            else
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
