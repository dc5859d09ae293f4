using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;

namespace Valsanix.Report.UI.Commands
{
    /// <summary>
    /// Runs a delegate as a command. CanExecuteChanged is raised through RaiseCanExecuteChanged,
    /// and for bound WPF controls also whenever WPF's command manager suggests a requery; the WPF
    /// type is named only in a method that a subscribing control calls.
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

        private EventHandler _canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                RequerySuggested(value, true);
            }
            remove
            {
                _canExecuteChanged -= value;
                RequerySuggested(value, false);
            }
        }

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
                _synchronizationContext.Post(o => _canExecuteChanged?.Invoke(this, EventArgs.Empty), null);
            else
                _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RequerySuggested(EventHandler handler, bool add)
        {
            if (add)
                CommandManager.RequerySuggested += handler;
            else
                CommandManager.RequerySuggested -= handler;
        }
    }
}
