// Stand-in for the reporting engine's viewer configuration: which viewer commands are offered.
namespace Stimulsoft.Report.Viewer
{
    public class StiViewerConfig
    {
        public bool OpenEnabled { get; set; } = true;

        public bool CloseEnabled { get; set; } = true;
    }
}
