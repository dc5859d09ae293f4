/*
 * Hosts a Stimulsoft WPF designer whose DataContext is the injected view model. Load and Save pass
 * straight to that view model, then raise PropertyChanged for NeedSaving so that bindings read the
 * flag again. The constructor subscribes to the single ShowDesignerSubEvent instance that the
 * event aggregator shares, and each published value opens one of the designer's own dialogs.
 * Dispose removes that same handler before it disposes the view model, so it should run once, when
 * the view closes.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Prism.Events;
using Stimulsoft.Report.WpfDesign;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.UI.Events;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views
{
    /// <summary>
    /// Hosts the designer control bound to its view model's report; saving and disposal go to the
    /// view model, and the menu's designer links open the matching designer dialogs.
    /// </summary>
    public partial class UcStimulsoftReportDesigner : UserControl, IUcStimulsoftReportDesigner
    {
        private readonly IStimulsoftReportDesignerViewModel _viewModel;
        private readonly IEventAggregator _eventAggregator;

        public UcStimulsoftReportDesigner(IStimulsoftReportDesignerViewModel viewModel, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _eventAggregator = eventAggregator;
            DataContext = viewModel;
            _eventAggregator.GetEvent<ShowDesignerSubEvent>().Subscribe(OnShowDesignerSub);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public StiWpfDesignerControl StiWpfDesignerControlContainer => DesignerControl;

        /// <summary>
        /// NeedSaving is read through from the view model and is announced only after Load or Save
        /// here, so a change made inside the view model alone raises no notice from this control.
        /// </summary>
        public bool NeedSaving => _viewModel.NeedSaving;

        /// <summary>
        /// Callers cannot await this async void method, and the NeedSaving notice fires only after
        /// the view model's load has finished.
        /// </summary>
        public async void Load(ReportInformationFile model)
        {
            await _viewModel.Load(model);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NeedSaving)));
        }

        public void Save()
        {
            _viewModel.Save();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NeedSaving)));
        }

        public void Dispose()
        {
            // The handler is removed by the same method group it was added with, so any other view
            // listening on this event keeps its subscription.
            _eventAggregator.GetEvent<ShowDesignerSubEvent>().Unsubscribe(OnShowDesignerSub);
            _viewModel.Dispose();
        }

        private void OnShowDesignerSub(DesignerEventType designerEventType)
        {
            // Only the three listed event types open a dialog; any other value is ignored.
            switch (designerEventType)
            {
                case DesignerEventType.Options:
                    DesignerControl.ShowOptions();
                    break;
                case DesignerEventType.ReportSetup:
                    DesignerControl.ShowReportSetup();
                    break;
                case DesignerEventType.ReprtChecker:
                    DesignerControl.ShowReportChecker();
                    break;
            }
        }
    }
}
