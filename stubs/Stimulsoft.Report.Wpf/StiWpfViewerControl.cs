// Stand-in for the reporting engine's WPF viewer control: a plain control showing the report as
// a page of text (its name, description, data sources and relations), with export through the
// services of StiOptions.Services.Exports and sending an export by e-mail. It has no renderer.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using Stimulsoft.Report.Events;
using Stimulsoft.Report.Export;

namespace Stimulsoft.Report.Wpf
{
    public class StiWpfViewerControl : UserControl
    {
        public static readonly DependencyProperty ReportProperty = DependencyProperty.Register(
            nameof(Report), typeof(StiReport), typeof(StiWpfViewerControl),
            new PropertyMetadata(null, (d, e) => ((StiWpfViewerControl)d).Refresh()));

        private readonly ComboBox _exports = new ComboBox { MinWidth = 120, Margin = new Thickness(2), DisplayMemberPath = nameof(StiExportService.ServiceName) };
        private readonly TextBlock _page = new TextBlock { Padding = new Thickness(24), FontFamily = new FontFamily("Consolas") };

        public StiWpfViewerControl()
        {
            _exports.ItemsSource = StiOptions.Services.Exports;
            _exports.SelectedIndex = 0;

            var tools = new StackPanel { Orientation = Orientation.Horizontal };
            tools.Children.Add(_exports);
            tools.Children.Add(Button("Export", "Export", Export));
            tools.Children.Add(Button("SendEMail", "Send e-mail", SendEMail));

            var sheet = new Border { Background = Brushes.White, Margin = new Thickness(16), Child = _page, HorizontalAlignment = HorizontalAlignment.Center };
            if (StiOptions.Wpf.Viewer.UsePageShadow)
                sheet.Effect = new DropShadowEffect { Opacity = 0.4, BlurRadius = 8, ShadowDepth = 3 };

            var panel = new DockPanel { Background = Brushes.LightGray };
            DockPanel.SetDock(tools, Dock.Top);
            panel.Children.Add(tools);
            panel.Children.Add(new ScrollViewer { Content = sheet, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        public StiReport Report
        {
            get => (StiReport)GetValue(ReportProperty);
            set => SetValue(ReportProperty, value);
        }

        /// <summary>
        /// Exports the report with the chosen service to a file the user picks.
        /// </summary>
        public void Export()
        {
            var service = _exports.SelectedItem as StiExportService;
            if (Report == null || service == null)
                return;

            var dialog = new SaveFileDialog
            {
                FileName = Report.ReportName,
                DefaultExt = "." + service.DefaultExtension,
                Filter = $"{service.ServiceName}|*.{service.DefaultExtension}"
            };
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
                Report.ExportDocument(service.ExportFormat, dialog.FileName);
        }

        /// <summary>
        /// Exports the report with the chosen service into the temp folder and hands the file to
        /// the SendEMailProcess handlers; there is no built-in mail client behind them.
        /// </summary>
        public void SendEMail()
        {
            var service = _exports.SelectedItem as StiExportService;
            if (Report == null || service == null)
                return;

            var path = Path.Combine(Path.GetTempPath(), $"{Report.ReportName}.{service.DefaultExtension}");
            Report.ExportDocument(service.ExportFormat, path);
            StiOptions.Engine.GlobalEvents.InvokeSendEMailProcess(Report, new StiSendEMailEventArgs(path));
        }

        private void Refresh()
        {
            _page.Text = Report?.ToText(false, true) ?? string.Empty;
        }

        private static Button Button(string key, string builtInText, System.Action action)
        {
            var button = new Button
            {
                Content = StiOptions.Localization.Get("Viewer", key, builtInText),
                Margin = new Thickness(2),
                Padding = new Thickness(6, 2, 6, 2)
            };
            button.Click += (s, e) => action();
            return button;
        }
    }
}
