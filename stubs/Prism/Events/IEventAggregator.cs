// Stand-in for Prism's IEventAggregator (Prism.Events), written from this project's callers:
// view models and services get one typed event per event class and publish or subscribe on it.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
