// Stand-in for the reporting engine's service base: a pluggable service known by its name.
namespace Stimulsoft.Base.Services
{
    public abstract class StiService
    {
        protected StiService(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }
    }
}
