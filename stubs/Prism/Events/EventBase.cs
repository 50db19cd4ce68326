// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Base of every event handed out by IEventAggregator.
namespace Prism.Events;

public abstract class EventBase
{
}
