using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// Hands work to the WPF application's dispatcher. Without a running WPF application (tests,
    /// or before the application starts) Invoke runs the work inline and InvokeAsync on the
    /// thread pool. The WPF types are named only in methods called once PresentationFramework is
    /// loaded, so the rest runs where WPF does not exist.
    /// </summary>
    internal class DispatchService : IDispatchService
    {
        private bool _wpfLoaded;

        public void Invoke(Action action)
        {
            if (HasDispatcher())
                DispatcherInvoke(action);
            else
                action();
        }

        public T Invoke<T>(Func<T> func)
        {
            return HasDispatcher() ? DispatcherInvoke(func) : func();
        }

        public Task InvokeAsync(Action action)
        {
            return HasDispatcher() ? DispatcherInvokeAsync(action) : Task.Run(action);
        }

        public Task<T> InvokeAsync<T>(Func<T> func)
        {
            return HasDispatcher() ? DispatcherInvokeAsync(func) : Task.Run(func);
        }

        private bool HasDispatcher()
        {
            // Once loaded, an assembly stays loaded, so the scan stops after the first hit.
            if (!_wpfLoaded)
                _wpfLoaded = AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework");
            return _wpfLoaded && ApplicationExists();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplicationExists()
        {
            return Application.Current != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DispatcherInvoke(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T DispatcherInvoke<T>(Func<T> func)
        {
            return Application.Current.Dispatcher.Invoke(func);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Task DispatcherInvokeAsync(Action action)
        {
            return Application.Current.Dispatcher.InvokeAsync(action).Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Task<T> DispatcherInvokeAsync<T>(Func<T> func)
        {
            return Application.Current.Dispatcher.InvokeAsync(func).Task;
        }
    }
}
