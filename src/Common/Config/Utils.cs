/*
 * Extension helpers read configuration items as raw bytes, UTF-8 text or MiniJSON dictionaries.
 * Single-file lookups list the name recursively and use only the first item yielded. Directory
 * parsing lists without recursion. It hands each file's name, without extension, and its parsed
 * dictionary to a caller's callback, and logs and skips files that fail.
 */
namespace Common.Config
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Nexus;
    using Nexus.MiniJSON;

    public static class Utils
    {
        public static byte[] ReadAllBytes(this ConfigSourceItem item)
        {
            using (var mem = new MemoryStream())
            {
                using (var stream = item.Open())
                {
                    // Copies in 1 MiB chunks until Read returns 0, so streams that return short
                    // reads are still read completely.
                    var buffer = new byte[1 * 1024 * 1024];
                    int amount;
                    while ((amount = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        mem.Write(buffer, 0, amount);
                    }
                    return mem.ToArray();
                }
            }
        }

        public static byte[] ReadConfigAllBytes(this IConfigSource source, string name)
        {
            var enumerator = source.List(name, true).GetEnumerator();
            // Only the first listed item is read; an empty listing throws, unlike ParseConfigJson,
            // which returns null.
            if (enumerator.MoveNext())
            {
                var result = enumerator.Current.ReadAllBytes();
                return result;
            }
            throw new Exception(string.Format("No such config file: {0}", name));
        }

        public static string ReadAsString(this ConfigSourceItem item)
        {
            using (var stream = item.Open())
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static Dictionary<string, object> ParseJson(this ConfigSourceItem item)
        {
            // The cast throws if the deserialized root is not a dictionary, that is, if the JSON
            // root is not an object.
            return (Dictionary<string, object>)Json.Deserialize(item.ReadAsString());
        }

        public static Dictionary<string, object> ParseConfigJson(this IConfigSource source, string name)
        {
            var enumerator = source.List(name, true).GetEnumerator();
            if (enumerator.MoveNext())
            {
                var result = enumerator.Current.ParseConfigJson();
                return result;
            }
            // Nothing listed gives null, so callers must check the result rather than catch an
            // exception.
            return null;
        }

        public static Dictionary<string, object> ParseConfigJson(this ConfigSourceItem item)
        {
            return item.ParseJson();
        }

        public static void ParseConfigDir(this IConfigSource source, ILogger log, string subpath, Action<string, Dictionary<string, object>> parser)
        {
            var items = source.List(subpath, false);
            foreach (ConfigSourceItem item in items)
            {
                ParseFile(item, log, parser);
            }
        }

        private static void ParseFile(this ConfigSourceItem item, ILogger log, 
            Action<string, Dictionary<string, object>> parser)
        {
            try
            {
                // A file such as units.json reaches the parser as "units"; errors from reading,
                // parsing or the parser itself are logged, so one bad file does not stop the rest.
                parser(Path.GetFileNameWithoutExtension(item.Name), item.ParseJson());
            }
            catch (Exception exc)
            {
                log.Error("Failed to parse {0}: {1}", item.Name, exc);
            }
        }
    }
}
