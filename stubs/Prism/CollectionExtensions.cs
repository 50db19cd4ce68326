// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// AddRange for Collection<T> (e.g. ObservableCollection<T>): adds the items one by one.
namespace System.Collections.ObjectModel;

public static class CollectionExtensions
{
    public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
    {
        ArgumentNullException.ThrowIfNull(items);
        foreach (T item in items)
            collection.Add(item);
    }
}
