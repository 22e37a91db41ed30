/*
 * Adds a dictionary lookup that returns the stored value when the key exists, and otherwise a
 * caller-supplied fallback or the type's default.
 */
using System.Collections.Generic;

namespace UnityClient.Utility {
  public static class DictionaryUtils {
    public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue)) {
      TValue value;
      return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }
  }
}
