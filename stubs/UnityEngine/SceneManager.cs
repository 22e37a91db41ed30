// Stand-in for UnityEngine.SceneManagement: scenes are not written, the player registers them.
//
//   SceneManager.RegisterScene(string name, Action<GameObject> build)
// Loading a scene (LoadScene at the start of the next frame, LoadSceneAsync over a few frames) destroys the root
// objects not kept by DontDestroyOnLoad, makes the new active scene and a root GameObject named after the scene,
// held inactive; `build` adds the scene's components to it and may set their serialized fields (as Unity's
// inspector values would be, before Awake). Then every still-null serialized field of a Component/GameObject type
// in the root's hierarchy gets a blank placeholder child (arrays and lists start empty), the root is activated
// (Awake, OnEnable); Start runs before the first Update.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;
        public string name => m_Name ?? "";
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action<GameObject>> builders = new Dictionary<string, Action<GameObject>>();
        static Scene active;
        static string pending;

        public static void RegisterScene(string name, Action<GameObject> build) => builders[name] = build;
        internal static bool IsRegistered(string name) => builders.ContainsKey(name);

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            if (Check(sceneName)) pending = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Check(sceneName)) return null;
            var op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                if (op.m_Progress < 0.9f) { op.m_Progress = Mathf.Min(0.9f, op.m_Progress + 0.45f); return; }
                if (!op.allowSceneActivation) return;
                World.operationSteps.Remove(step);
                Load(sceneName);
                op.Complete();
            };
            World.operationSteps.Add(step);
            return op;
        }

        static bool Check(string name)
        {
            if (IsRegistered(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            var n = pending; pending = null;
            Load(n);
        }

        static void Load(string sceneName)
        {
            foreach (var go in World.objects.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToArray()) World.DestroyNow(go);
            active = new Scene { m_Name = sceneName };
            var root = new GameObject(sceneName);
            root.m_Active = false;
            try { builders[sceneName](root); }
            catch (Exception e) { Debug.LogException(e); }
            Placeholders.Fill(root);
            root.SetActive(true);
        }

        internal static void ResetState() { active = default; pending = null; }
    }
}
