/*
 * Implements ILogger by turning each entry into one timestamped line with its level and writing it
 * through System.Diagnostics.Trace. The output therefore goes to whatever trace listeners the
 * process has.
 */
using System;
using System.Diagnostics;
using Valsanix.Report.Common.Logger;

namespace Valsanix.Report.Common.Logging
{
    /// <summary>
    /// Writes each entry as one line, with its level and the exception, to the trace listeners.
    /// </summary>
    public class TraceLogger : ILogger
    {
        public void Debug(string message, Exception exception = null) => Write("DEBUG", message, exception);

        public void Info(string message) => Write("INFO", message, null);

        /// <summary>
        /// When only an exception is given, its Message is the text. A null exception gives an
        /// empty text and no exception part.
        /// </summary>
        public void Warning(Exception exception) => Write("WARN", exception?.Message, exception);

        public void Warning(string message, Exception exception = null) => Write("WARN", message, exception);

        public void Error(Exception exception) => Write("ERROR", exception?.Message, exception);

        public void Error(string message, Exception exception = null) => Write("ERROR", message, exception);

        private static void Write(string level, string message, Exception exception)
        {
            // The local time is given to the second. The exception's ToString, with its stack
            // trace, follows on a new line only when there is one.
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}{(exception == null ? string.Empty : Environment.NewLine + exception)}");
        }
    }
}
