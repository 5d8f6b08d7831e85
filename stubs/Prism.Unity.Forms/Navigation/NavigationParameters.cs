// Stand-in for Prism's navigation parameters: named values handed along one navigation.
using System.Collections;
using System.Collections.Generic;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool TryGetValue<T>(string key, out T value);
        T GetValue<T>(string key);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        /// <summary>
        /// False when the key is missing or its value is not a T; a null value counts as any reference type.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key && (entry.Value is T || (entry.Value == null && default(T) == null)))
                {
                    value = (T)entry.Value;
                    return true;
                }
            }

            value = default(T);
            return false;
        }

        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default(T);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
