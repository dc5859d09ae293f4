// Stand-in for the reporting engine's WPF designer settings: where the designer keeps its own
// layout configuration and whether it writes it.
namespace Stimulsoft.Report.WpfDesign
{
    public static class StiWpfDesigner
    {
        public static bool DontSaveDesignerConfig { get; set; }

        public static string DefaultDesignerConfigPath { get; set; }
    }
}
