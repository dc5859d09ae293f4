/*
 * Central point for showing dialogs: message boxes, editor windows, a loading window, and Windows
 * API Code Pack file and folder pickers. Apart from ShowLoading, each method wraps its work in a
 * delegate passed to the dispatch service's Invoke, and each Async variant ends by passing a
 * synchronous method to InvokeAsync. Most editor windows follow one sequence: resolve a view model
 * from the IoC service, Load it with the caller's data, then resolve the view and call ShowDialog
 * with that view model. The pickers start in the folder stored in the general options and write
 * the chosen folder back, saving the options file.
 */
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.UI.Extentions;
using Valsanix.Report.UI.ViewModels;
using Valsanix.Report.UI.Views.Base;
using Valsanix.Report.UI.Views.DialogBoxes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Valsanix.Report.UI.Services
{
    internal class DialogService : IDialogService
    {
        private readonly IDispatchService _dispatchService;
        private readonly IIocService _iocService;
        /// <summary>
        /// Holds GeneralOptions.FileOpenLastDirectory, the folder the pickers start in and later
        /// update.
        /// </summary>
        private readonly IOptionsDataService _optionsDataService;

        public DialogService(IDispatchService dispatchService, IIocService iocService,
            IOptionsDataService optionsDataService)
        {
            _dispatchService = dispatchService;
            _iocService = iocService;
            _optionsDataService = optionsDataService;
        }

        public async Task<MessageDialogResult> ShowYesNoDialogAsync(string title, string message,
            MessageDialogType messageDialogType)
        {
            // Runs the synchronous ShowYesNoDialog through InvokeAsync and returns the answer it
            // produced.
            return await _dispatchService.InvokeAsync(() => ShowYesNoDialog(title, message, messageDialogType));
        }

        public MessageDialogResult ShowYesNoDialog(string title, string message, MessageDialogType messageDialogType)
        {
            // The answer is No unless the dialog runs. result is read after Invoke returns, so
            // Invoke must finish running the delegate first.
            var result = MessageDialogResult.No;

            _dispatchService.Invoke(() =>
            {
                // The three extra result arguments are No, Yes and No, the same set ShowSavePrompt
                // passes.
                var dialog = new WinMessageDialog(title, message, messageDialogType, MessageDialogResult.No,
                        MessageDialogResult.Yes, MessageDialogResult.No)
                    { Owner = Application.Current.MainWindow };
                result = dialog.ShowDialog();
            });

            return result;
        }

        public void ShowDialog(string title, string message, MessageDialogType messageDialogType)
        {
            // Blank or whitespace text falls back to the enum name. For example, ShowWarning with
            // an empty message shows "Warning" as the message.
            if (string.IsNullOrWhiteSpace(title)) title = messageDialogType.ToString();
            if (string.IsNullOrWhiteSpace(message)) message = messageDialogType.ToString();

            _dispatchService.Invoke(() =>
            {
                var dialog = new WinMessageDialog(title, message, messageDialogType)
                    { Owner = Application.Current.MainWindow };
                dialog.ShowDialog();
            });
        }

        /// <summary>
        /// Hands the whole synchronous ShowDialog to InvokeAsync; the Error, Warning and Info async
        /// helpers all end here.
        /// </summary>
        public async Task ShowDialogAsync(string title, string message, MessageDialogType messageDialogType)
        {
            await _dispatchService.InvokeAsync(() => ShowDialog(title, message, messageDialogType));
        }

        public async Task ShowErrorAsync(string title, string message)
        {
            await ShowDialogAsync(title, message, MessageDialogType.Error);
        }

        public async Task ShowWarningAsync(string title, string message)
        {
            await ShowDialogAsync(title, message, MessageDialogType.Warning);
        }

        public async Task ShowInfoAsync(string title, string message)
        {
            await ShowDialogAsync(title, message, MessageDialogType.Information);
        }

        /// <summary>
        /// Synchronous shortcuts that fix the dialog type and share ShowDialog's fallback for blank
        /// text.
        /// </summary>
        public void ShowError(string title, string message)
        {
            ShowDialog(title, message, MessageDialogType.Error);
        }

        public void ShowWarning(string title, string message)
        {
            ShowDialog(title, message, MessageDialogType.Warning);
        }

        public void ShowInfo(string title, string message)
        {
            ShowDialog(title, message, MessageDialogType.Information);
        }

        /// <summary>
        /// Async counterpart of ShowSavePrompt, run through InvokeAsync.
        /// </summary>
        public async Task<MessageDialogResult> ShowSavePrompAsync(string message = null)
        {
            return await _dispatchService.InvokeAsync(() => ShowSavePrompt(message));
        }

        public MessageDialogResult ShowSavePrompt(string message = null)
        {
            var result = MessageDialogResult.No;
            _dispatchService.Invoke(() =>
            {
                // The title always comes from a localized resource. Only a null message gets the
                // localized default, so an empty string is shown as is, unlike in ShowDialog.
                var dialog = new WinMessageDialog("DialogService_ShowSavePromp_Title".GetLocalizedValue<string>(),
                        message ?? "DialogService_ShowSavePromp_DefaultMessage".GetLocalizedValue<string>(),
                        MessageDialogType.Warning, MessageDialogResult.No, MessageDialogResult.Yes,
                        MessageDialogResult.No)
                    { Owner = Application.Current.MainWindow };
                result = dialog.ShowDialog();
            });

            // result holds the dialog's answer once Invoke has completed, and stays No otherwise.
            return result;
        }

        public LibraryFile ShowLibrarySelector()
        {
            // Invoke's return value carries GetLibraryFile's result back to the caller; no view
            // model is involved.
            return _dispatchService.Invoke(() =>
            {
                var view = _iocService.GetView<IWinLibrarySelector>();
                return view.GetLibraryFile();
            });
        }

        public void ShowReportExporter(List<ReportInformationFileWrapper> model)
        {
            _dispatchService.Invoke(() =>
            {
                // The view model is resolved and loaded before the view is resolved, so the view
                // opens with its data in place. The other editor methods below keep this order.
                var viewModel =
                    _iocService.GetViewModel<IReportExportViewModel>();
                viewModel.Load(model);

                var view = _iocService.GetView<IWinReportExporter>();
                view.ShowDialog(viewModel);
            });
        }

        public void ShowReportConfiguration(ReportInformationFileWrapper model)
        {
            _dispatchService.Invoke(() =>
            {
                var viewModel =
                    _iocService.GetViewModel<IReportEditorViewModel>();
                viewModel.Load(model);

                var view = _iocService.GetView<IWinReportEditor>();
                view.ShowDialog(viewModel);
            });
        }

        /// <summary>
        /// The printing view model takes any enumerable of print wrappers, not only a list.
        /// </summary>
        public void ShowReportPrint(IEnumerable<PrintingReportInformationWrapper> reports)
        {
            _dispatchService.Invoke(() =>
            {
                var viewModel =
                    _iocService.GetViewModel<IReportPrintingViewModel>();
                viewModel.Load(reports);

                var view = _iocService.GetView<IWinReportPrint>();
                view.ShowDialog(viewModel);
            });
        }

        public bool ShowWinReportDuplicate(ReportInformationFileWrapper reportInformationFileWrapper)
        {
            return _dispatchService.Invoke(() =>
            {
                // The duplicate view takes the wrapper directly instead of a view model, and its
                // ShowDialog result is returned.
                var view = _iocService.GetView<IWinReportDuplicate>();
                return view.ShowDialog(reportInformationFileWrapper);
            });
        }

        public bool ShowEmailHostConfigurationEditor(MailHostConfigurationWrapper mailHostConfiguration)
        {
            // Returns the view's ShowDialog bool; the template and envelope editors below return
            // theirs the same way.
            return _dispatchService.Invoke(() =>
            {
                var viewModel =
                    _iocService.GetViewModel<IMailHostConfigurationViewModel>();
                viewModel.Load(mailHostConfiguration);
                var view = _iocService.GetView<IWinMailHostConfigurationEditor>();
                return view.ShowDialog(viewModel);
            });
        }

        public bool ShowEmailTemplatEditor(MailTemplateWrapper template)
        {
            return _dispatchService.Invoke(() =>
            {
                var viewModel =
                    _iocService.GetViewModel<IMailTemplateEditorViewModel>();
                viewModel.Load(template);

                var view = _iocService.GetView<IWinMailTemplateEditor>();
                return view.ShowDialog(viewModel);
            });
        }

        public bool ShowEmailEnvelopEditor(List<MailAttachment> mailAttachements,
            ReportInformationFile reportInformationFile)
        {
            return _dispatchService.Invoke(() =>
            {
                var viewModel =
                    _iocService.GetViewModel<IMailEnvelopCreateViewModel>();
                // The envelope editor's view model is loaded with both the attachment list and the
                // report file.
                viewModel.Load(mailAttachements, reportInformationFile);

                var view = _iocService.GetView<IWinMailEnvelopEditor>();
                return view.ShowDialog(viewModel);
            });
        }

        /// <summary>
        /// Like the exporter, the bulk mailer gets the whole list in one view model and shows a
        /// single dialog.
        /// </summary>
        public void ShowReportBulkEmailer(List<ReportInformationFileWrapper> model)
        {
            _dispatchService.Invoke(() =>
            {
                var viewModel =
                    _iocService.GetViewModel<IReportBulkMailerViewModel>();
                viewModel.Load(model);

                var view = _iocService.GetView<IWinReportBulkMailer>();
                view.ShowDialog(viewModel);
            });
        }

        public void ShowLibraryCreator(LibraryFileWrapper library = null)
        {
            _dispatchService.Invoke(() =>
            {
                var viewModel =
                    _iocService.GetViewModel<ILibraryCreateViewModel>();
                // With no library, Load receives null; otherwise it receives the wrapper's Model,
                // not the wrapper itself.
                viewModel.Load(library?.Model);

                var view = _iocService.GetView<IWinCreateLibrary>();
                view.ShowDialog(viewModel);
            });
        }

        public void ShowConnectionStringCreator(ValsanixConnectionWrapper valsanixConnection)
        {
            _dispatchService.Invoke(() =>
            {
                var viewModel =
                    _iocService.GetViewModel<IConnectionStringCreateViewModel>();
                // Unlike the library creator, this passes the connection wrapper itself to Load.
                viewModel.Load(valsanixConnection);
                var view = _iocService.GetView<IWinConnectionStringCreate>();
                view.ShowDialog(viewModel);
            });
        }

        /// <summary>
        /// Unlike the other dialogs, the window is created and shown on the calling thread, without
        /// the dispatch service.
        /// </summary>
        public ILoading ShowLoading(LoadingInfo loadingInfo)
        {
            var view = new WinLoading { DataContext = loadingInfo, Owner = Application.Current.MainWindow };
            // Show returns at once and leaves the window open. The service keeps no reference, so
            // the returned ILoading is the caller's only handle to it.
            view.Show();
            return view;
        }

        public string ShowFolderBrowse(string title)
        {
            string folder = null;
            _dispatchService.Invoke(() =>
            {
                var dlg = new CommonOpenFileDialog
                {
                    Title = title,
                    IsFolderPicker = true,
                    InitialDirectory = _optionsDataService.Options.GeneralOptions.FileOpenLastDirectory,
                    AddToMostRecentlyUsedList = false,
                    AllowNonFileSystemItems = false,
                    EnsurePathExists = true,
                    EnsureValidNames = true,
                    Multiselect = false,
                    ShowPlacesList = true
                };
                // A cancel returns the stored last directory rather than null, so with D:\Data
                // stored a cancel gives D:\Data; the file pickers return null instead.
                folder = dlg.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Ok
                    ? dlg.FileName
                    : _optionsDataService.Options.GeneralOptions.FileOpenLastDirectory;
                // A non-blank result is written back and the options file is saved, even on a
                // cancel where the value is unchanged. If no directory was stored, a cancel saves
                // nothing.
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    _optionsDataService.Options.GeneralOptions.FileOpenLastDirectory = folder;
                    _optionsDataService.SaveToFile(_optionsDataService.Options);
                }
            });
            // folder is null or blank only when the dialog was cancelled and no directory was
            // stored.
            return folder;
        }

        /// <summary>
        /// Async wrapper that runs ShowFolderBrowse through InvokeAsync.
        /// </summary>
        public async Task<string> ShowFolderBrowseAsync(string title)
        {
            return await _dispatchService.InvokeAsync(() => ShowFolderBrowse(title));
        }

        public string ShowFileSave(string title, string initialDirectory)
        {
            string filename = null;
            _dispatchService.Invoke(() =>
            {
                var dlg = new CommonSaveFileDialog
                {
                    Title = title,
                    InitialDirectory = _optionsDataService.Options.GeneralOptions.FileOpenLastDirectory
                };
                // accepted is checked again below, so a cancel never touches the stored directory.
                var accepted = dlg.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Ok;
                // On cancel null is returned, so callers can tell it from a chosen file.
                filename = accepted
                    ? dlg.FileName
                    : null;
                if (accepted && !string.IsNullOrWhiteSpace(filename))
                {
                    // Only the folder part is stored: saving D:\Out\r.pdf records D:\Out, where
                    // the next picker opens.
                    _optionsDataService.Options.GeneralOptions.FileOpenLastDirectory = System.IO.Path.GetDirectoryName(filename);
                    _optionsDataService.SaveToFile(_optionsDataService.Options);
                }
            });
            return filename;
        }

        /// <summary>
        /// Async wrapper that runs ShowFileSave through InvokeAsync.
        /// </summary>
        public async Task<string> ShowFileSaveAsync(string title, string initialDirectory)
        {
            return await _dispatchService.InvokeAsync(() => ShowFileSave(title, initialDirectory));
        }

        public string ShowFileOpen(string title, IEnumerable<CommonFileDialogFilter> filters = null)
        {
            string filename = null;
            _dispatchService.Invoke(() =>
            {
                // Unlike the folder picker, this one adds the chosen file to the recent list and
                // requires the file to exist.
                var dlg = new CommonOpenFileDialog
                {
                    Title = title,
                    IsFolderPicker = false,
                    InitialDirectory = _optionsDataService.Options.GeneralOptions.FileOpenLastDirectory,
                    AddToMostRecentlyUsedList = true,
                    AllowNonFileSystemItems = false,
                    EnsureFileExists = true,
                    EnsurePathExists = true,
                    EnsureReadOnly = false,
                    EnsureValidNames = true,
                    Multiselect = false,
                    ShowPlacesList = true
                };
                // Filters are added before the dialog opens; a null filters argument adds none.
                filters?.ToList().ForEach(dlg.Filters.Add);
                var accepted = dlg.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Ok;
                // Like the save picker, cancel returns null.
                filename = accepted
                    ? dlg.FileName
                    : null;
                if (accepted && !string.IsNullOrWhiteSpace(filename))
                {
                    // As with saving, the chosen file's folder becomes the next start directory,
                    // and the options are saved.
                    _optionsDataService.Options.GeneralOptions.FileOpenLastDirectory = System.IO.Path.GetDirectoryName(filename);
                    _optionsDataService.SaveToFile(_optionsDataService.Options);
                }
            });
            return filename;
        }

        /// <summary>
        /// Async wrapper that passes the title and filters to ShowFileOpen through InvokeAsync.
        /// </summary>
        public async Task<string> ShowFileOpenAsync(string title, IEnumerable<CommonFileDialogFilter> filters = null)
        {
            return await _dispatchService.InvokeAsync(() => ShowFileOpen(title, filters));
        }
    }
}
