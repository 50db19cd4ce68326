// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Event with a payload: Publish calls every subscriber, on the publisher's thread, in the order
// they subscribed. Subscribers are held by strong references and never removed.
namespace Prism.Events;

public class PubSubEvent<TPayload> : EventBase
{
    private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

    public void Subscribe(Action<TPayload> action)
    {
        ArgumentNullException.ThrowIfNull(action);
        lock (subscribers)
            subscribers.Add(action);
    }

    public void Publish(TPayload payload)
    {
        Action<TPayload>[] current;
        lock (subscribers)
            current = subscribers.ToArray();

        foreach (Action<TPayload> subscriber in current)
            subscriber(payload);
    }
}
