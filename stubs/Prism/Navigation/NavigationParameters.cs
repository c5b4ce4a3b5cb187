// Stand-in for Prism.Navigation's parameters: the values a navigation carries, and whether it went forward or back.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal NavigationMode? Mode { get; private set; }

        public NavigationParameters()
        {
        }

        // The copy handed to the view models of one navigation.
        internal NavigationParameters(INavigationParameters source, NavigationMode mode)
        {
            if (source != null)
                foreach (var pair in source)
                    _values[pair.Key] = pair.Value;
            Mode = mode;
        }

        public object this[string key] => _values.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// A repeated key throws here, while Prism keeps its entries in a list, so its Add accepts
        /// duplicates.
        /// </summary>
        public void Add(string key, object value) => _values.Add(key, value);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public bool TryGetValue<T>(string key, out T value)
        {
            // Only a value already of type T succeeds here, while Prism also tries converting,
            // such as a string to a number.
            if (_values.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            return (parameters as NavigationParameters)?.Mode
                ?? throw new ArgumentException("These parameters did not come from a navigation.", nameof(parameters));
        }
    }
}
