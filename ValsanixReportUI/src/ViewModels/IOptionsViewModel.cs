/*
 * Contract for the options screen. An OptionsWrapper holds the settings, and four named-command
 * lists group entries for libraries, data sources, mail hosts and mail templates. Separate
 * commands create, edit or delete libraries, data sources and mail hosts. Through ISave it reports
 * pending changes, beside the apply and reject commands.
 */
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.ViewModels.Base;
using System.Collections.Generic;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public interface IOptionsViewModel : IViewModel, ISave
    {
        OptionsWrapper Options { get; }

        List<NamedCommandViewModel> LibraryOptionsCommands { get; }

        List<NamedCommandViewModel> DataSourceOptionsCommands { get; }

        List<NamedCommandViewModel> EmailHostOptionsCommands { get; }

        List<NamedCommandViewModel> MailTemplateOptionsCommands { get; }

        /// <summary>
        /// Unlike the others, this command has no Command suffix; bindings must use this exact
        /// name.
        /// </summary>
        ICommand ChangeValsanixRepositoryConnection { get; }

        ICommand EditLibraryCommand { get; }

        ICommand DeleteLibraryCommand { get; }

        ICommand CreateLibraryCommand { get; }

        ICommand CreateDataSourceCommand { get; }

        ICommand EditDatasourceCommand { get; }

        ICommand DeleteDatasourceCommand { get; }

        ICommand EditMailHostCommand { get; }

        ICommand DeleteMailHostCommand { get; }

        ICommand CreateMailHostCommand { get; }

        ICommand SetLookAndFeelCommand { get; }

        ICommand ApplyChangesCommand { get; }

        ICommand RejectChangesCommand { get; }
    }
}
