// Stand-in for Unity's assets: Resources, TextAsset, AssetBundle, WWW and Caching.
//
//   Resources.RootPath   folder that holds the game's Resources (default: the nearest "src/Resources" above the
//                        working folder or the program's folder).
//   Resources.Load<T>(path):
//     - a Component type T: a prefab asset (an object held out of the scene carrying T, its null serialized
//       fields given placeholders, nothing awakened); Instantiate makes the live copy. Cached per path and type.
//     - TextAsset: the file RootPath/path.* (any extension) read as text and bytes, or null if there is none.
//     - GameObject: a blank prefab asset; other assets (textures, clips ...): blank placeholders.
// WWW never goes to the network: it completes at once with no error and blank content; its asset bundle is empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes => (byte[])m_Bytes.Clone();
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static string root;

        public static string RootPath
        {
            get
            {
                if (root != null) return root;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        var p = Path.Combine(d.FullName, "src", "Resources");
                        if (Directory.Exists(p)) return root = p;
                    }
                return root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            }
            set { root = value; cache.Clear(); }
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var hit) && hit != null) return hit;
            var asset = Create(path, type);
            cache[(path, type)] = asset;
            return asset;
        }

        static Object Create(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var go = new GameObject(name, true);
                var c = go.AddComponent(type);
                Placeholders.Fill(go);
                return c;
            }
            if (type == typeof(TextAsset))
            {
                var file = FindFile(path);
                return file != null ? new TextAsset(File.ReadAllBytes(file)) { name = name } : null;
            }
            if (type == typeof(GameObject)) return new GameObject(name, true);
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var o = (Object)Activator.CreateInstance(type);
                o.name = name;
                return o;
            }
            return null;
        }

        static string FindFile(string path)
        {
            var full = Path.Combine(RootPath, path);
            var dir = Path.GetDirectoryName(full);
            if (dir == null || !Directory.Exists(dir)) return null;
            var file = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
        }

        // The assets of that type loaded so far under that path.
        public static T[] LoadAll<T>(string path) where T : Object
            => cache.Where(kv => kv.Key.Item1.StartsWith(path)).Select(kv => kv.Value).OfType<T>().Distinct().ToArray();

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public sealed class AssetBundle : Object
    {
        public bool Contains(string name) => false;
        public Object LoadAsset(string name) => null;
        public AssetBundleRequest LoadAssetAsync(string name) { var r = new AssetBundleRequest(); r.Complete(); return r; }
        public string[] GetAllAssetNames() => new string[0];
        public string[] GetAllScenePaths() => new string[0];
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public static class Caching
    {
        public static bool ready => true;
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { this.url = url; }
        public string url { get; }
        public bool isDone => true;
        public float progress => 1f;
        public string error => null;
        public AssetBundle assetBundle => new AssetBundle { name = url.Substring(url.LastIndexOf('/') + 1) };
        public AudioClip GetAudioClip(bool threeD, bool stream) => new AudioClip { name = url };
        public override bool keepWaiting => false;
        public void Dispose() { }
    }
}
