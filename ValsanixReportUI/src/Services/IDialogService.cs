/*
 * Lists the dialogs that view models open through DialogService, so they never touch window types.
 * Message boxes, prompts, file and folder pickers and the application's editor and tool windows
 * all go through it. DialogService is registered without SingleInstance in Ioc.Services, so each
 * resolve gets its own instance.
 */
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.Dialogs;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Services
{
    /// <summary>
    /// Messages, prompts, pickers and the application's dialog windows.
    /// </summary>
    public interface IDialogService
    {
        MessageDialogResult ShowYesNoDialog(string title, string message, MessageDialogType messageDialogType);

        void ShowError(string title, string message);

        void ShowWarning(string title, string message);

        void ShowInfo(string title, string message);

        /// <summary>
        /// message defaults to null, so callers may call ShowSavePrompt() with no argument.
        /// </summary>
        MessageDialogResult ShowSavePrompt(string message = null);

        LibraryFile ShowLibrarySelector();

        void ShowReportExporter(List<ReportInformationFileWrapper> model);

        void ShowReportConfiguration(ReportInformationFileWrapper model);

        void ShowReportPrint(IEnumerable<PrintingReportInformationWrapper> reports);

        bool ShowWinReportDuplicate(ReportInformationFileWrapper reportInformationFileWrapper);

        bool ShowEmailHostConfigurationEditor(MailHostConfigurationWrapper mailHostConfiguration);

        bool ShowEmailTemplatEditor(MailTemplateWrapper template);

        /// <summary>
        /// Unlike the other editors, this one takes plain models (a list of MailAttachment and a
        /// ReportInformationFile) rather than wrappers.
        /// </summary>
        bool ShowEmailEnvelopEditor(List<MailAttachment> mailAttachements, ReportInformationFile reportInformationFile);

        void ShowReportBulkEmailer(List<ReportInformationFileWrapper> model);

        void ShowLibraryCreator(LibraryFileWrapper library = null);

        void ShowConnectionStringCreator(ValsanixConnectionWrapper valsanixConnection);

        string ShowFolderBrowse(string title);

        /// <summary>
        /// filters defaults to null and is a sequence of Windows API Code Pack
        /// CommonFileDialogFilter, so a caller that builds filters depends on that library.
        /// </summary>
        string ShowFileOpen(string title, IEnumerable<CommonFileDialogFilter> filters = null);
    }
}
