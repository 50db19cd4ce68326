// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Key/value pairs passed along a navigation; supports the collection initializer
// new NavigationParameters { { "Key", value } }.
using System.Collections;

namespace Prism.Regions;

public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
{
    private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

    public int Count => entries.Count;

    /// <summary>The value of the first entry with this key, or null when there is none.</summary>
    public object this[string key]
    {
        get
        {
            foreach (KeyValuePair<string, object> entry in entries)
            {
                if (entry.Key == key)
                    return entry.Value;
            }
            return null;
        }
    }

    public void Add(string key, object value)
    {
        entries.Add(new KeyValuePair<string, object>(key, value));
    }

    public bool ContainsKey(string key)
    {
        return entries.Exists(entry => entry.Key == key);
    }

    /// <summary>The value of the first entry with this key as T, or default(T) when there is none.</summary>
    public T GetValue<T>(string key)
    {
        object value = this[key];
        return value == null ? default : (T)value;
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
