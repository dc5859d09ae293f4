/*
 * Contract for a setup wizard. CurrentWizardControl holds the IWizardPage on screen, and the
 * previous and next commands come with CanGoPrevious and CanGoNext flags. An OptionsWrapper with
 * data source and library command lists, similar to members of the options contract, backs the
 * setup pages.
 */
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Wizard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IWizardViewModel : IViewModel
    {
        IWizardPage CurrentWizardControl { get; }

        ICommand PreviousWizardCommand { get; }

        ICommand NextWizardCommand { get; }

        ICommand SetLookAndFeelCommand { get; }

        ICommand CreateDataSourceCommand { get; }

        ICommand CreateLibraryCommand { get; }

        ICommand CloseWizardCommand { get; }

        ICommand ChangeValsanixRepositoryConnection { get; }

        bool CanGoPrevious { get; }

        bool CanGoNext { get; }

        OptionsWrapper Options { get; }

        List<NamedCommandViewModel> DataSourceOptionsCommands { get; }

        List<NamedCommandViewModel> LibraryOptionsCommands { get; }
    }
}
