/*
 * Report designer view that combines a ReportInformationFile loader, ISave, IDisposable and
 * property-change notification, and exposes the hosted Stimulsoft StiWpfDesignerControl.
 */
using Stimulsoft.Report.WpfDesign;
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.ViewModels.Base;
using System;
using System.ComponentModel;

namespace Valsanix.Report.UI.Views
{
    public interface IUcStimulsoftReportDesigner : IUStimulsoftReport, ISave, IDisposable, INotifyPropertyChanged
    {
        StiWpfDesignerControl StiWpfDesignerControlContainer { get; }
    }
}
