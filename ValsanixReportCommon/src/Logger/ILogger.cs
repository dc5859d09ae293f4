/*
 * Declares the log calls used across the program: debug, info, warning and error, each taking a
 * message, an exception or both.
 */
using System;

namespace Valsanix.Report.Common.Logger
{
    /// <summary>
    /// Writes the application's log entries.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message, Exception exception = null);
        void Info(string message);
        void Warning(Exception exception);
        void Warning(string message, Exception exception = null);
        void Error(Exception exception);
        void Error(string message, Exception exception = null);
    }
}
