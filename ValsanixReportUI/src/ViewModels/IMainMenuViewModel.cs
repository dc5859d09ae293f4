/*
 * Contract for the main menu view-model. Settable flags track whether a library or the designer is
 * open and whether the report needs saving. Read-only flags decide which designer entries show,
 * and CurrentMenuTransitionControl holds the IView shown in the menu area. The interface is
 * declared partial, so other declarations may add members.
 */
using Valsanix.Report.UI.ViewModels.Base;
using Valsanix.Report.UI.Views.Base;
using System.Windows.Input;

namespace Valsanix.Report.UI.ViewModels
{
    public partial interface IMainMenuViewModel : IViewModel
    {
        bool IsLibraryOpened { get; set; }

        bool ReportNeedSaving { get; set; }

        bool IsDesignerOpened { get; set; }

        bool ShowDesignerLinks { get; }

        bool ShowDesignerOptions { get; }

        bool ShowDesignerReportSetup { get; }

        bool ShowDesignerReportChecker { get; }

        string Version { get; }

        IView CurrentMenuTransitionControl { get; set; }

#pragma warning disable S927, S3442
        ICommand CloseMenuCommand { get; }

        ICommand NewMenuCommand { get; }

        ICommand ViewLibraryCommand { get; }

        ICommand ImportCommand { get; }

        ICommand SaveCommand { get; }

        ICommand OptionsCommand { get; }

        ICommand DesignerOptionsCommand { get; }

        ICommand DesignerReportSetupCommand { get; }

        ICommand DesignerReportCheckerCommand { get; }

        ICommand AboutCommand { get; }

        ICommand HelpCommand { get; }

        ICommand ExitCommand { get; }

#pragma warning restore S927, S3442
    }
}
