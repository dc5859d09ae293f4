// Stand-in for Prism's EventBase (Prism.Events): the common base the aggregator stores; it keeps
// the subscriptions and hands a payload to every live one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        protected void InternalSubscribe(Delegate action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            var subscription = new Subscription(action);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
        }

        /// <summary>
        /// The live subscribers' handlers, in subscription order; the caller invokes them outside
        /// the lock, so a handler may subscribe or unsubscribe.
        /// </summary>
        protected List<Delegate> GetLiveActions()
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                return _subscriptions.Select(s => s.GetAction()).Where(a => a != null).ToList();
            }
        }

        protected void InternalUnsubscribe(Func<Delegate, bool> match)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => !s.IsAlive || match(s.GetAction()));
        }

        /// <summary>
        /// Holds a subscriber's instance weakly, so subscribing does not keep a view model alive;
        /// a static handler is held as it is.
        /// </summary>
        private class Subscription
        {
            private readonly WeakReference _target;
            private readonly Delegate _staticAction;
            private readonly System.Reflection.MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action)
            {
                _delegateType = action.GetType();
                _method = action.Method;
                if (action.Target == null)
                    _staticAction = action;
                else
                    _target = new WeakReference(action.Target);
            }

            public bool IsAlive => _staticAction != null || _target.IsAlive;

            public Delegate GetAction()
            {
                if (_staticAction != null)
                    return _staticAction;

                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
