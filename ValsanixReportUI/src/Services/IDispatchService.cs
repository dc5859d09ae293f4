using System;
using System.Threading.Tasks;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// Runs work on the UI thread: Invoke waits for it, InvokeAsync hands back a task.
    /// </summary>
    public interface IDispatchService
    {
        void Invoke(Action action);

        T Invoke<T>(Func<T> func);

        Task InvokeAsync(Action action);

        Task<T> InvokeAsync<T>(Func<T> func);
    }
}
