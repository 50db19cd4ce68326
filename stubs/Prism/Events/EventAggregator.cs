// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// IEventAggregator keeping one instance per event type, created on first request.
namespace Prism.Events;

public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

    public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
    {
        lock (events)
        {
            if (!events.TryGetValue(typeof(TEvent), out EventBase existing))
            {
                existing = new TEvent();
                events.Add(typeof(TEvent), existing);
            }
            return (TEvent)existing;
        }
    }
}
