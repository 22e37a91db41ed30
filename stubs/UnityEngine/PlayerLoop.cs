// Stand-in for Unity's player loop and Time: the live objects, the frame order, Unity messages found by reflection,
// Instantiate's deep copy and the placeholders that stand in for a scene's serialized references.
//
// The start program drives it:
//   PlayerLoop.RunFrame()            one frame: pending scene load, Time advance, Input edges, Start, FixedUpdate(s),
//                                    Update, coroutines, LateUpdate, WaitForEndOfFrame, end-of-frame Destroy.
//   PlayerLoop.FrameTime             seconds a frame advances (default 1/30); Time.fixedDeltaTime the physics step.
//   PlayerLoop.Reset()               destroys every object, clears coroutines, input and Time (for tests; scene
//                                    registrations stay).
// Messages (Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationQuit, ...)
// are private or public instance methods found by name and cached per type. An exception in a message is logged
// (Debug.LogException, as Unity does) and counted in PlayerLoop.ExceptionCount.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static float FrameTime = 1f / 30f;
        public static int ExceptionCount;
        public static Exception LastException;
        public static bool QuitRequested => Application.quitRequested;

        public static void RunFrame() => World.Frame();

        public static void Reset()
        {
            foreach (var go in World.objects.Where(o => o.transform.parent == null).ToArray()) World.DestroyNow(go);
            World.Clear();
            Time.Reset();
            Input.Clear();
            PlayerLoop.ExceptionCount = 0;
            Application.quitRequested = false;
        }
    }

    public static class Time
    {
        internal static double m_Time, m_Unscaled, m_FixedTime;
        internal static float m_Delta;
        internal static bool inFixedStep;
        public static float time => inFixedStep ? (float)m_FixedTime : (float)m_Time;
        public static float unscaledTime => (float)m_Unscaled;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : m_Delta;
        public static float unscaledDeltaTime => PlayerLoop.FrameTime;
        public static float fixedTime => (float)m_FixedTime;
        static float m_FixedDelta = 0.02f;
        // Unity keeps the physics step above a small minimum: a step of 0 would never end the frame's fixed updates
        public static float fixedDeltaTime { get => m_FixedDelta; set => m_FixedDelta = Math.Max(value, 0.0001f); }
        /// <summary>
        /// Unity exposes this as the settable Time.maximumDeltaTime; here it is fixed at that
        /// value.
        /// </summary>
        internal const float maximumDeltaTime = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// This advances by PlayerLoop.FrameTime each frame, unlike Unity, where it reads the real
        /// clock whatever the frame rate.
        /// </summary>
        public static float realtimeSinceStartup => (float)m_Unscaled;

        internal static void Advance()
        {
            frameCount++;
            // This is not clamped to maximumDeltaTime, unlike Unity, which caps deltaTime at that
            // value; here the cap applies only to the fixed-step catch-up.
            m_Delta = PlayerLoop.FrameTime * timeScale;
            m_Time += m_Delta;
            m_Unscaled += PlayerLoop.FrameTime;
        }
        internal static void Reset()
        {
            m_Time = m_Unscaled = m_FixedTime = 0; m_Delta = 0; frameCount = 0; timeScale = 1f;
        }
    }

    internal static class World
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Action> operationSteps = new List<Action>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();

        internal static void Clear()
        {
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); operationSteps.Clear(); pendingDestroy.Clear();
            SceneManager.ResetState();
        }

        internal static void Add(GameObject go) => objects.Add(go);


        internal static void Refresh(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            var go = mb.gameObject;
            if (go == null || go.isAsset) return;
            bool active = go.activeInHierarchy;
            if (active && !mb.awakened)
            {
                mb.awakened = true;
                Messages.Call(mb, "Awake");
                if (mb.destroyed) return;
                active = go.activeInHierarchy;
            }
            bool on = active && mb.enabled;
            if (on != mb.enabledState)
            {
                mb.enabledState = on;
                Messages.Call(mb, on ? "OnEnable" : "OnDisable");
            }
            if (!active) foreach (var co in coroutines.ToArray()) if (co.owner == mb) co.Stop();
        }

        internal static void RefreshTree(Transform t)
        {
            foreach (var go in t.Walk().ToArray())
                foreach (var c in go.components.ToArray()) Refresh(c);
        }

        internal static void QueueDestroy(Object o, double time) => pendingDestroy.Add(new KeyValuePair<Object, double>(o, time));

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                var tree = go.transform.Walk().ToArray();
                foreach (var g in tree) g.m_Destroying = true;
                foreach (var g in tree)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.enabledState) { mb.enabledState = false; Messages.Call(mb, "OnDisable"); }
                foreach (var g in tree)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.awakened && !mb.destroyed) Messages.Call(mb, "OnDestroy");
                foreach (var g in tree)
                {
                    foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    g.destroyed = true;
                    objects.Remove(g);
                }
                var p = go.transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabledState) { mb.enabledState = false; Messages.Call(mb, "OnDisable"); }
                    if (mb.awakened) Messages.Call(mb, "OnDestroy");
                    Forget(mb);
                }
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            foreach (var co in coroutines.ToArray()) if (co.owner == mb) co.Stop();
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready(phase)) c.Advance();
        }

        static void Each(string message, Func<MonoBehaviour, bool> filter)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && filter(mb)) Messages.Call(mb, message);
        }

        internal static void Frame()
        {
            SceneManager.LoadPending();
            Time.Advance();
            Input.BeginFrame();
            // Start before the first Update of each enabled behaviour (also those started by another Start).
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in behaviours.ToArray())
                    if (!mb.destroyed && !mb.started && mb.enabledState) { mb.started = true; any = true; Messages.Call(mb, "Start"); }
            }
            double target = Time.m_Time;
            if (target - Time.m_FixedTime > Time.maximumDeltaTime) Time.m_FixedTime = target - Time.maximumDeltaTime;
            while (Time.m_FixedTime + Time.fixedDeltaTime <= target + 1e-6)
            {
                Time.m_FixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Each("FixedUpdate", mb => mb.started && mb.enabledState);
                    Physics.Simulate(Time.fixedDeltaTime);
                    RunCoroutines(Phase.Fixed);
                }
                finally { Time.inFixedStep = false; }
            }
            Each("Update", mb => mb.started && mb.enabledState);
            foreach (var step in operationSteps.ToArray()) step();
            RunCoroutines(Phase.Update);
            Each("LateUpdate", mb => mb.started && mb.enabledState);
            UI.LayoutGroup.RunAll();
            RunCoroutines(Phase.EndOfFrame);
            foreach (var d in pendingDestroy.ToArray())
                if (d.Value <= Time.m_Time + 1e-6) { pendingDestroy.Remove(d); DestroyNow(d.Key); }
            Input.EndFrame();
        }

        internal static void Quit()
        {
            Each("OnApplicationQuit", mb => true);
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return cache[key] = m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m != null) Invoke(mb, m, null);
        }

        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name, 1);
            if (m != null) { Invoke(mb, m, new[] { arg }); return true; }
            m = Find(mb.GetType(), name, 0);
            if (m != null) { Invoke(mb, m, null); return true; }
            return false;
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(mb, args);
                // Any message that returns an IEnumerator is started as a coroutine here; Unity
                // allows this for Start and some event messages, and reports an error for Update
                // and similar messages.
                if (r is IEnumerator e && mb.gameObject != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    internal static class Cloner
    {
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(src.transform, map);
            root.m_Active = false;
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            var t = root.transform;
            if (parent != null) t.SetParent(parent, false);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (worldSpace || (parent == null && src.transform.parent != null))
            {
                t.position = src.transform.position; t.rotation = src.transform.rotation;
            }
            root.m_Active = src.m_Active;
            World.RefreshTree(t);
            return map[original];
        }

        static GameObject CloneTree(Transform src, Dictionary<Object, Object> map)
        {
            var sgo = src.gameObject;
            var go = new GameObject(sgo.name, false, src is RectTransform) { layer = sgo.layer, tag = sgo.tag, isStatic = sgo.isStatic };
            go.m_Active = sgo.m_Active;
            var t = go.transform;
            t.m_LocalPosition = src.m_LocalPosition; t.m_LocalRotation = src.m_LocalRotation; t.m_LocalScale = src.m_LocalScale;
            map[sgo] = go; map[src] = t;
            foreach (var c in sgo.components.Skip(1))
            {
                var copy = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (var child in src.m_Children)
            {
                var ct = CloneTree(child, map).transform;
                ct.m_Parent = t; t.m_Children.Add(ct);
            }
            if (src is RectTransform) CopyFields(src, t, map);
            return go;
        }

        internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Assembly-CSharp-firstpass";

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static bool IsSerialized(FieldInfo f)
            => !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);

        // A stand-in keeps its state in private fields too: those are copied when they hold values or Unity objects.
        static bool ShouldCopy(FieldInfo f) => IsStandIn(f.DeclaringType)
            ? !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.FieldType.IsValueType || SerializableType(f.FieldType))
            : IsSerialized(f);

        internal static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return IsUserSerializable(t) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        internal static bool IsUserSerializable(Type t)
            => !t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
               && !(t.Namespace ?? "").StartsWith("System");

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
                if (ShouldCopy(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                {
                    var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return r;
                }
            }
            var t = v.GetType();
            // A struct is returned whole, so a Unity object reference held inside it still points
            // into the original tree, unlike Unity, which remaps such references to the clone.
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) r.Add(CopyValue(x, map, depth));
                return r;
            }
            // This stub stops at depth 8, where Unity's serialization limit is 10; past that depth
            // the clone shares the original instance instead of getting a copy.
            if (depth < 8 && IsUserSerializable(t))
            {
                var r = Create(t);
                CopyFields(v, r, map, depth + 1);
                return r;
            }
            return v;
        }

        internal static object Create(Type t)
            => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
    }

    // What Unity's deserialization of a scene or prefab would give: a null serialized reference of a Component or
    // GameObject type gets a blank placeholder child carrying that component; arrays and lists start empty, strings "",
    // [Serializable] class fields a new instance. Placeholders and serializable values are filled in turn, until a
    // type repeats on the path from the root or the path is MaxDepth long.
    internal static class Placeholders
    {
        const int MaxDepth = 8;
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        internal static void Fill(GameObject root)
        {
            var path = new List<Type>();
            foreach (var go in root.transform.Walk().ToArray())
                foreach (var c in go.components.ToArray())
                    if (!(c is Transform)) Fill(c, c, c.GetType(), path);
        }

        // obj is a component or a serializable value held (at some depth) by the component owner.
        static void Fill(Component owner, object obj, Type type, List<Type> path)
        {
            if (path.Count >= MaxDepth || path.Contains(type)) return;
            path.Add(type);
            foreach (var f in Serialized(type))
            {
                var v = f.GetValue(obj);
                if (v is null)
                {
                    v = Blank(owner, f.FieldType, f.Name);
                    if (v is null) continue;
                    f.SetValue(obj, v);
                    if (v is Component c && !(c is Transform)) Fill(c, c, c.GetType(), path);
                }
                if (Filled(owner, v, path)) f.SetValue(obj, v);
            }
            path.RemoveAt(path.Count - 1);
        }

        // Fills a serializable value and the elements of a list or array of them; true when v is a struct to write back.
        static bool Filled(Component owner, object v, List<Type> path)
        {
            var t = v.GetType();
            if (IsValue(t)) { Fill(owner, v, t, path); return t.IsValueType; }
            if (!(v is IList list) || !(t.IsArray || t.IsGenericType)) return false;
            var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            if (!IsValue(et)) return false;
            for (int i = 0; i < list.Count; i++)
            {
                var e = list[i] ?? Cloner.Create(et);
                Fill(owner, e, et, path);
                list[i] = e;
            }
            return false;
        }

        static bool IsValue(Type t) => Cloner.IsUserSerializable(t) && !typeof(Object).IsAssignableFrom(t);

        static object Blank(Component owner, Type t, string name)
        {
            // Unity leaves an unassigned reference null when it deserializes; this stub instead
            // adds a new child object to hold whatever the scene would have assigned.
            if (t == typeof(GameObject)) return Child(owner, name, false).gameObject;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t.ContainsGenericParameters) return null;
                var child = Child(owner, name, t == typeof(RectTransform));
                return t == typeof(Transform) || t == typeof(RectTransform) ? child : child.gameObject.AddComponent(t);
            }
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t == typeof(string)) return "";
            return IsValue(t) ? Cloner.Create(t) : null;
        }

        // The fields Unity would deserialize; a stand-in's own fields only when marked [SerializeField].
        static FieldInfo[] Serialized(Type type)
        {
            if (!fields.TryGetValue(type, out var list))
                fields[type] = list = Cloner.Fields(type)
                    .Where(f => !(Cloner.IsStandIn(f.DeclaringType) && !f.IsDefined(typeof(SerializeField), true)) && Cloner.IsSerialized(f))
                    .ToArray();
            return list;
        }

        static Transform Child(Component owner, string name, bool rect)
        {
            var go = new GameObject(name, owner.gameObject.isAsset, rect);
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }
    }
}
