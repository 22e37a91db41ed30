using System.Collections.Generic;

namespace Common.Nexus
{
    /// <summary>Dictionary helpers (imported as `Dictionary = Common.Nexus.Dictionary`).</summary>
    public static class Dictionary
    {
        /// <summary>The value under the key, or default when the key is absent.</summary>
        public static TValue FindOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
