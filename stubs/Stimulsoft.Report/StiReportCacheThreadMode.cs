// Stand-in for the reporting engine's report cache threading choice.
namespace Stimulsoft.Report
{
    public enum StiReportCacheThreadMode
    {
        Off,
        On,
        Auto
    }
}
