/*
 * Adds a rendering state and message to the Stimulsoft view-model; because it is IDisposable, its
 * owner should dispose it.
 */
using Valsanix.Report.UI.ViewModels.Base;
using System;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IStimulsoftReportViewerViewModel : IStimulsoftViewModel, IDisposable
    {
        bool IsRendering { get; }

        string RenderingMessage { get; }
    }
}
