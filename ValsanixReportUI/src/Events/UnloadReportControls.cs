/*
 * Prism pub-sub event whose payload is a list of Guid values.
 */
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Valsanix.Report.UI.Events
{
    public class UnloadReportControls : PubSubEvent<List<Guid>>
    {
    }
}
