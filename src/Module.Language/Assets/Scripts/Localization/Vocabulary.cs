/*
 * Loads the key/text pairs from a LangReader into a dictionary when constructed, then answers
 * lookups either by full key or by prefix plus key. When a key appears twice in the file, its last
 * text wins.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;

namespace Common.Localization
{
    /// <summary>The texts of one language by key ("Section.Key").</summary>
    public class Vocabulary
    {
        private readonly ILogger _log;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public Vocabulary(LogMaker.Factory loggerFactory, LangReader reader, string langId)
        {
            _log = LogMaker.GetClassLogger(loggerFactory, typeof(Vocabulary));
            LangId = langId;
            foreach (var pair in reader.Read())
                _texts[pair.Key] = pair.Value;
        }

        public string LangId { get; private set; }

        public bool Contains(string key)
        {
            // A null key answers false here instead of reaching the dictionary, which would throw.
            return key != null && _texts.ContainsKey(key);
        }

        public bool Contains(string prefix, string key)
        {
            return Contains(Join(prefix, key));
        }

        /// <summary>
        /// A null or missing key sets result to null and returns false. A warning naming the key
        /// and the language is logged only when silent is false.
        /// </summary>
        public bool GetKey(string key, out string result, bool silent)
        {
            if (key != null && _texts.TryGetValue(key, out result))
                return true;
            result = null;
            if (!silent)
                _log.Warn("no text for \"{0}\" in language {1}", key, LangId);
            return false;
        }

        public bool GetKey(string prefix, string key, out string result, bool silent)
        {
            return GetKey(Join(prefix, key), out result, silent);
        }

        /// <summary>The keys that start with the prefix, in file order.</summary>
        public string[] AllWithPrefix(string prefix)
        {
            return _texts.Keys.Where(key => key.StartsWith(prefix)).ToArray();
        }

        /// <summary>
        /// An empty or null prefix leaves the key as it is. Otherwise the two are joined with a
        /// dot, so "Menu" and "Play" give "Menu.Play", the form LangReader builds from a section
        /// and a key.
        /// </summary>
        private static string Join(string prefix, string key)
        {
            return string.IsNullOrEmpty(prefix) ? key : prefix + "." + key;
        }
    }
}
