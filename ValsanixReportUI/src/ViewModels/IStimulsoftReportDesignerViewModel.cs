using System;
using Valsanix.Report.UI.ViewModels.Base;

namespace Valsanix.Report.UI.ViewModels
{
    /// <summary>
    /// Designer contract; ISave lets the main window save an edited report before it is left, and
    /// owners dispose it when the view closes.
    /// </summary>
    public interface IStimulsoftReportDesignerViewModel : IStimulsoftViewModel, ISave, IDisposable
    {
    }
}
