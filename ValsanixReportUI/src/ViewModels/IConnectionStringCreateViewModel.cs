using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Prism.Events;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;

namespace Valsanix.Report.UI.ViewModels
{
    /// <summary>
    /// Contract for building and testing a data source's connection, shown through
    /// IWinConnectionStringCreate.
    /// </summary>
    public interface IConnectionStringCreateViewModel : IViewModel
    {
        IEventAggregator EventAggregator { get; }

        ValsanixConnectionWrapper ConnectionSettings { get; set; }

        /// <summary>
        /// True once the connection test passed; confirming needs it.
        /// </summary>
        bool IsValid { get; set; }

        bool IsValidating { get; set; }

        /// <summary>
        /// The side panel listing servers or databases to pick from.
        /// </summary>
        bool FlyoutIsOpened { get; set; }

        string FlyoutHeader { get; set; }

        List<string> CurrentList { get; set; }

        string CurrentListSelectedItem { get; set; }

        bool CurrentListLoading { get; set; }

        ICommand ServerBrowseCommand { get; }

        ICommand DatabaseBrowseCommand { get; }

        ICommand CurrentListSelectedCommand { get; }

        ICommand CurrentListCancelledCommand { get; }

        ICommand ValidateCommand { get; }

        ICommand CancelValidateCommand { get; }

        ICommand SelectCommand { get; }

        ICommand CloseCommand { get; }

        void Load(ValsanixConnectionWrapper valsanixConnection);

        /// <summary>
        /// An open side panel takes the first close request and cancels it.
        /// </summary>
        void OnClosing(CancelEventArgs e);
    }
}
