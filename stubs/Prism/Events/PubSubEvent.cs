// Stand-in for Prism.Core's event aggregator: events published to the handlers subscribed to them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        protected readonly List<(SubscriptionToken Token, Delegate Action)> Subscriptions = new List<(SubscriptionToken, Delegate)>();

        protected SubscriptionToken Add(Delegate action)
        {
            var token = new SubscriptionToken();
            // Subscribers are held by strong reference here, while Prism's default subscription
            // holds them weakly, so an unreferenced subscriber there can be collected.
            lock (Subscriptions) Subscriptions.Add((token, action));
            return token;
        }

        protected void Remove(Delegate action)
        {
            // Every equal delegate is removed here, while Prism removes only the first match.
            lock (Subscriptions) Subscriptions.RemoveAll(s => Equals(s.Action, action));
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions) Subscriptions.RemoveAll(s => s.Token == token);
        }

        protected Delegate[] Current()
        {
            lock (Subscriptions) return Subscriptions.Select(s => s.Action).ToArray();
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Add(action);

        public void Unsubscribe(Action action) => Remove(action);

        public void Publish()
        {
            foreach (Action action in Current()) action();
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Add(action);

        public void Unsubscribe(Action<TPayload> action) => Remove(action);

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> action in Current()) action(payload);
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
