/*
 * Configures the global, static Stimulsoft reporting options: viewer buttons, report cache, hidden
 * designer ribbon and menu entries, and the storage paths for designer configuration and report
 * settings, which come from the configuration data file service. Each call to SetStiOptions adds
 * another handler to the global dialog box designer event. SetStiTheme maps a style name onto the
 * white Office 2013 theme, and CreateStiStylesFromMahapp writes one Stimulsoft style XAML file per
 * MahApps accent from a text template.
 */
using MahApps.Metro;
using Stimulsoft.Report;
using Stimulsoft.Report.Viewer;
using Stimulsoft.Report.Wpf;
using Stimulsoft.Report.WpfDesign;
using Valsanix.Report.UI.Services;
using System;
using System.Windows;
using Forms = System.Windows.Forms;
using Path = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;

namespace Valsanix.Report.UI.Startup
{
    public static class StiOptionsStartup
    {
        #region Public Method(s)

        public static void SetStiOptions(this Application application, IConfigurationDataFileService configurationDataFileService)
        {
            // ForEach runs only when ViewerConfig is not null; close and open are then disabled on
            // every viewer configuration it holds.
            StiOptions.Services.ViewerConfig?.ForEach(c => c.CloseEnabled = false);
            StiOptions.Services.ViewerConfig?.ForEach(c => c.OpenEnabled = false);

            StiOptions.Engine.ReportCache.AllowGCCollect = true;
            StiOptions.Engine.ReportCache.ThreadMode = StiReportCacheThreadMode.On;
            StiOptions.Engine.FIPSCompliance = true;

            StiOptions.Wpf.CurrentTheme = "Office 2013";

            StiOptions.Engine.GlobalEvents.SaveChangesInDialogBoxDesigner += GlobalEventsSaveChangesInDialogBoxDesigner;

            StiOptions.Dictionary.HideRelationExceptions = true;

            StiOptions.Wpf.Viewer.UsePageShadow = true;

            StiOptions.Designer.Ribbon.ShowHelp = false;
            StiOptions.Designer.Ribbon.ShowMainMenuNew = false;
            StiOptions.Designer.Ribbon.ShowMainMenuReportNew = false;
            StiOptions.Designer.Ribbon.ShowMainMenuReportOpen = false;
            StiOptions.Designer.Ribbon.ShowMainMenuReportSaveAs = false;
            StiOptions.Designer.Ribbon.ShowMainMenuReportPreview = false;
            StiOptions.Designer.Ribbon.ShowMainMenuRecentFiles = false;
            StiOptions.Designer.Ribbon.ShowMainMenuClose = false;
            StiOptions.Designer.Ribbon.ShowMainMenuExit = false;
            StiOptions.Designer.Ribbon.ShowAbout = false;
            StiOptions.Designer.MainMenu.ShowFileRecentFiles = false;
            StiOptions.Designer.ShowSelectTypeOfGuiOption = false;
            StiOptions.Designer.HideConnectionString = true;
            StiOptions.Designer.CanDesignerChangeReportFileName = false;
            StiOptions.Designer.Properties.Hide("ReportAlias");
            StiOptions.Designer.Properties.Hide("ReportName");
            StiOptions.Designer.CodeTabVisible = true;

            StiWpfDesigner.DontSaveDesignerConfig = false;
            // Designer configuration is saved, since DontSaveDesignerConfig is false, to the file
            // named by the configuration service.
            StiWpfDesigner.DefaultDesignerConfigPath = configurationDataFileService.Configuration.DesignerConfigurationFile;

            StiSettings.DefaultReportSettingsPath = configurationDataFileService.Configuration.StimulsoftSettings;
            // Load reads from the path assigned on the line above, so the path has to be set
            // first.
            StiSettings.Load(); 
        }

        /// <summary>
        /// Setting Cancel with ShowDefaultDialogBox off means the dialog box designer never shows
        /// its save prompt and the result is always Cancel.
        /// </summary>
        private static void GlobalEventsSaveChangesInDialogBoxDesigner(object sender, StiSaveChangesInDialogBoxDesignerEvenArgs e)
        {
            e.DialogResult = Forms.DialogResult.Cancel;
            e.ShowDefaultDialogBox = false;
        }

        public static void SetStiTheme(string styleName)
        {
            // A null name becomes "Cobalt"; matching ignores case, so "cobalt" parses to Cobalt,
            // and an unrecognised name such as "Foo" also falls back to Cobalt.
            if (!Enum.TryParse(styleName ?? "Cobalt", true, out StiOffice2013ThemeStyle style))
                style = StiOffice2013ThemeStyle.Cobalt;

            StiThemesHelper.SetOffice2013ThemeInfo(StiOffice2013Theme.White, style);
        }

        public static void CreateStiStylesFromMahapp()
        {
            // Relative path, resolved against the current working directory; if it does not exist,
            // one more "..\" is prefixed, giving ..\..\..\..\Templates\, which is used without a
            // further check.
            string templatePath = @"..\..\..\Templates\";
            if (!Directory.Exists(templatePath))
                templatePath = string.Format("..\\{0}", templatePath);

            using (var sr = File.OpenText(Path.Combine(templatePath, "StimulsoftStyleTemplateMaker.txt")))
            {
                var fileContents = sr.ReadToEnd();

                foreach (var theme in ThemeManager.Accents)
                {
                    var resources = theme.Resources;

                    var themeHighlightColor = resources["HighlightColor"];
                    var themeAccentColor = resources["AccentColor"];
                    var themeAccentColor2 = resources["AccentColor2"];
                    var themeAccentColor3 = resources["AccentColor3"];
                    var themeAccentColor4 = resources["AccentColor4"];

                    // The template is a composite format string: the ten arguments fill {0} to {9}
                    // in this order, so {1} gets AccentColor4 and {3} HighlightColor, and literal
                    // braces in it must be doubled.
                    var fileOut = string.Format(fileContents, themeAccentColor, themeAccentColor4, themeAccentColor3, themeHighlightColor, themeAccentColor2, themeAccentColor3, themeAccentColor3, themeAccentColor, themeAccentColor4, themeAccentColor4);

                    // For an accent named Blue the file is templatePath plus "BlueWhite.xaml";
                    // existing files are left untouched, so a changed template only reaches them
                    // once they are deleted.
                    var path = string.Format(@"{0}{1}White.xaml", templatePath, theme.Name);
                    if (!File.Exists(path))
                        File.WriteAllText(path, fileOut);
                }
            }
        } 

        #endregion
    }
}
