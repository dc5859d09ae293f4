// Stand-in for the reporting engine's "send by e-mail" event data: the exported file to send, and
// whether the engine's own mail handling should still run.
using System;

namespace Stimulsoft.Report.Events
{
    public class StiSendEMailEventArgs : EventArgs
    {
        public StiSendEMailEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public bool CallStandardHandler { get; set; } = true;
    }
}
