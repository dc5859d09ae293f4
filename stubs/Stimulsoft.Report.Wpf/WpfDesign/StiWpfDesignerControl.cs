// Stand-in for the reporting engine's WPF designer control: a plain control showing the report's
// name, its dictionary and (when StiOptions.Designer.CodeTabVisible) its template XML, with Save,
// report setup, report check and options. It has no page designer.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Stimulsoft.Report.Design;
using Stimulsoft.Report.Wpf;

namespace Stimulsoft.Report.WpfDesign
{
    public class StiWpfDesignerControl : UserControl
    {
        public static readonly DependencyProperty ReportProperty = DependencyProperty.Register(
            nameof(Report), typeof(StiReport), typeof(StiWpfDesignerControl),
            new PropertyMetadata(null, (d, e) => ((StiWpfDesignerControl)d).Refresh()));

        private readonly TextBlock _header = new TextBlock { Padding = new Thickness(8), FontSize = 16 };
        private readonly TextBox _dictionary = ReadOnlyText();
        private readonly TextBox _code = ReadOnlyText();
        private readonly TabItem _codeTab;

        public StiWpfDesignerControl()
        {
            var tools = new StackPanel { Orientation = Orientation.Horizontal };
            tools.Children.Add(Button("Save", "Save", Save));
            tools.Children.Add(Button("ReportSetup", "Report setup", ShowReportSetup));
            tools.Children.Add(Button("ReportChecker", "Report checker", ShowReportChecker));
            tools.Children.Add(Button("Options", "Options", ShowOptions));

            _codeTab = new TabItem { Header = Text("Code", "Code"), Content = _code };
            var tabs = new TabControl();
            tabs.Items.Add(new TabItem { Header = Text("Dictionary", "Dictionary"), Content = _dictionary });
            tabs.Items.Add(_codeTab);

            var panel = new DockPanel();
            DockPanel.SetDock(tools, Dock.Top);
            DockPanel.SetDock(_header, Dock.Top);
            panel.Children.Add(tools);
            panel.Children.Add(_header);
            panel.Children.Add(tabs);
            Content = panel;
            Refresh();
        }

        public StiReport Report
        {
            get => (StiReport)GetValue(ReportProperty);
            set => SetValue(ReportProperty, value);
        }

        /// <summary>
        /// Offers the report to SavingReportInDesigner handlers; when none marks it processed the
        /// designer saves the template to a file the user picks.
        /// </summary>
        public void Save()
        {
            if (Report == null)
                return;

            var args = new StiSavingObjectEventArgs();
            StiOptions.Engine.GlobalEvents.InvokeSavingReportInDesigner(Report, args);
            if (args.Processed)
                return;

            var dialog = new SaveFileDialog { FileName = Report.ReportName, DefaultExt = ".mrt", Filter = "Report template|*.mrt" };
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
                Report.Save(dialog.FileName);
        }

        /// <summary>
        /// Edits the report's name, alias and description, leaving out the properties hidden
        /// through StiOptions.Designer.Properties.
        /// </summary>
        public void ShowReportSetup()
        {
            if (Report == null)
                return;

            var name = new TextBox { Text = Report.ReportName };
            var alias = new TextBox { Text = Report.ReportAlias };
            var description = new TextBox { Text = Report.ReportDescription, AcceptsReturn = true, Height = 60 };
            var fields = new StackPanel { Margin = new Thickness(8) };
            AddField(fields, nameof(StiReport.ReportName), Text("ReportName", "Name"), name);
            AddField(fields, nameof(StiReport.ReportAlias), Text("ReportAlias", "Alias"), alias);
            AddField(fields, nameof(StiReport.ReportDescription), Text("ReportDescription", "Description"), description);

            if (ShowDialog(Text("ReportSetup", "Report setup"), fields) != true)
                return;

            if (name.Text != (Report.ReportName ?? string.Empty) || alias.Text != (Report.ReportAlias ?? string.Empty) ||
                description.Text != (Report.ReportDescription ?? string.Empty))
            {
                Report.ReportName = name.Text;
                Report.ReportAlias = alias.Text;
                Report.ReportDescription = description.Text;
                Report.IsModified = true;
                Refresh();
            }
        }

        /// <summary>
        /// Lists what would stop the report from getting its data: data sources without their
        /// connection or columns, and relations missing a data source.
        /// </summary>
        public void ShowReportChecker()
        {
            if (Report == null)
                return;

            var problems = Report.DataSources
                .Where(s => Report.Dictionary.Databases.IndexOf(s.GetCategoryName()) < 0)
                .Select(s => $"{s.Name}: {Text("ConnectionMissing", "connection not found")} ({s.GetCategoryName()})")
                .Concat(Report.DataSources.Where(s => s.Columns.Count == 0)
                    .Select(s => $"{s.Name}: {Text("NoColumns", "no columns")}"))
                .Concat(Report.Dictionary.Relations.Where(r => r.ParentSource == null || r.ChildSource == null)
                    .Select(r => $"{r.Name}: {Text("RelationSourceMissing", "data source not found")}"))
                .ToList();

            MessageBox.Show(Window.GetWindow(this) ?? Application.Current?.MainWindow,
                problems.Any() ? string.Join("\n", problems) : Text("NoProblems", "No problems found."),
                Text("ReportChecker", "Report checker"));
        }

        /// <summary>
        /// Lets the user show or hide the Code tab; the choice is kept through StiSettings.
        /// </summary>
        public void ShowOptions()
        {
            var codeTab = new CheckBox { Content = Text("ShowCodeTab", "Show code tab"), IsChecked = StiOptions.Designer.CodeTabVisible, Margin = new Thickness(8) };
            if (ShowDialog(Text("Options", "Options"), codeTab) != true)
                return;

            StiOptions.Designer.CodeTabVisible = codeTab.IsChecked == true;
            StiSettings.Save();
            Refresh();
        }

        private void Refresh()
        {
            _header.Background = StiAccent.Brush;
            _header.Text = Report?.ReportName ?? string.Empty;
            _dictionary.Text = Report?.ToText(true, StiOptions.Designer.HideConnectionString) ?? string.Empty;
            _code.Text = Report?.SaveToString() ?? string.Empty;
            _codeTab.Visibility = StiOptions.Designer.CodeTabVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private bool? ShowDialog(string title, UIElement content)
        {
            var window = new Window
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                MinWidth = 320,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Window.GetWindow(this)
            };
            var ok = new Button { Content = Text("Ok", "OK"), IsDefault = true, MinWidth = 80, Margin = new Thickness(8) };
            ok.Click += (s, e) => window.DialogResult = true;
            var panel = new StackPanel();
            panel.Children.Add(content);
            panel.Children.Add(ok);
            window.Content = panel;
            return window.ShowDialog();
        }

        private static void AddField(Panel fields, string property, string label, TextBox box)
        {
            if (StiOptions.Designer.Properties.IsHidden(property))
                return;

            fields.Children.Add(new Label { Content = label });
            fields.Children.Add(box);
        }

        private static Button Button(string key, string builtInText, System.Action action)
        {
            var button = new Button { Content = Text(key, builtInText), Margin = new Thickness(2), Padding = new Thickness(6, 2, 6, 2) };
            button.Click += (s, e) => action();
            return button;
        }

        private static TextBox ReadOnlyText()
        {
            return new TextBox
            {
                IsReadOnly = true,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
            };
        }

        private static string Text(string key, string builtInText) => StiOptions.Localization.Get("Designer", key, builtInText);
    }
}
