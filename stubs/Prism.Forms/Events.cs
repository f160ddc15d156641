// Stand-in for Prism.Forms' Prism.Events: one event object per type, with subscribers kept until they unsubscribe.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly ConcurrentDictionary<Type, object> _events = new ConcurrentDictionary<Type, object>();

        public TEvent GetEvent<TEvent>() where TEvent : new() => (TEvent)_events.GetOrAdd(typeof(TEvent), _ => new TEvent());
    }

    public class PubSubEvent<TPayload>
    {
        readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        /// <summary>
        /// Held strongly, unlike Prism, whose default subscription keeps only a weak reference to
        /// the handler.
        /// </summary>
        public void Subscribe(Action<TPayload> action) { lock (_subscribers) _subscribers.Add(action); }

        public void Unsubscribe(Action<TPayload> action) { lock (_subscribers) _subscribers.Remove(action); }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] subscribers;
            lock (_subscribers) subscribers = _subscribers.ToArray();
            foreach (var action in subscribers) action(payload);
        }
    }
}
