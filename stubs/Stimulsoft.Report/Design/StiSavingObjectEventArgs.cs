// Stand-in for the reporting engine's designer save event data: a handler sets Processed when it
// has saved the report itself.
using System;

namespace Stimulsoft.Report.Design
{
    public class StiSavingObjectEventArgs : EventArgs
    {
        public bool Processed { get; set; }
    }
}
