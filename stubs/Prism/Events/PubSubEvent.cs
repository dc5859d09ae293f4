// Stand-in for Prism's PubSubEvent<TPayload> (Prism.Events): Publish hands the payload to every
// subscriber on the publishing thread, in the order they subscribed.
using System;

namespace Prism.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action)
        {
            InternalSubscribe(action);
        }

        public void Publish(TPayload payload)
        {
            foreach (var action in GetLiveActions())
                ((Action<TPayload>)action)(payload);
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            InternalUnsubscribe(a => a != null && a.Equals(action));
        }
    }
}
