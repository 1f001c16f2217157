// Stand-in for Unity's player loop: the frame loop (Start, FixedUpdate + physics, Update,
// coroutines, Invoke, Tick, LateUpdate, end-of-frame destroys), messages called by name through
// reflection, activation (Awake/OnEnable/OnDisable) and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Frame call advances time by exactly this step, scaled by timeScale, so a given
        /// number of frames always covers the same time. Unity measures the real time between
        /// frames instead.
        /// </summary>
        const float FrameTime = 1f / 60f;
        static readonly List<GameObject> s_objects = new List<GameObject>();     // live, creation order
        static readonly List<GameObject> s_assets = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_pendingDestroy = new List<KeyValuePair<Object, double>>();

        public static int AssetLoading;
        public static event Action Tick;

        public static IEnumerable<GameObject> SceneRoots
        {
            get
            {
                foreach (var go in s_objects.ToArray())
                    if (!go.m_destroyed && go.m_transform.m_parent == null) yield return go;
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.s_unscaledDeltaTime = FrameTime;
            Time.s_deltaTime = FrameTime * Time.timeScale;
            Time.s_time += Time.s_deltaTime;
            Time.s_unscaledTime += FrameTime;

            Input.BeginFrame();
            RunStarts();

            float fdt = Time.fixedDeltaTime;
            while (fdt > 0f && Time.s_fixedTime + fdt <= Time.s_time + 1e-6)
            {
                Time.s_fixedTime += fdt;
                Time.s_inFixed = true;
                try
                {
                    Broadcast("FixedUpdate");
                    try { Physics.Simulate(); } catch (Exception e) { Debug.LogException(e); }
                }
                finally { Time.s_inFixed = false; }
            }

            Broadcast("Update");
            Coroutines.RunFrame();
            Invoker.RunFrame();
            if (Tick != null)
                foreach (Action a in Tick.GetInvocationList())
                    try { a(); } catch (Exception e) { Debug.LogException(e); }
            Broadcast("LateUpdate");
            ProcessDestroys();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Reset()
        {
            foreach (var go in s_objects.ToArray())
            {
                go.m_destroyed = true;
                foreach (var c in go.m_components) c.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            Coroutines.Reset();
            Invoker.Reset();
            Time.Reset();
            AssetLoading = 0;
        }

        public static void Quit()
        {
            foreach (var b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_gameObject.IsLive) Messages.Call(b, "OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        public static void DestroyScene()
        {
            foreach (var go in new List<GameObject>(SceneRoots))
                if (!go.m_dontDestroy) DestroyNow(go, true);
        }

        // Calls a method by name on every behaviour of go (with arg if the method takes one).
        public static void SendMessageTo(GameObject go, string method, object arg)
        {
            if (Object.IsNull(go) || !go.IsLive) return;
            // Nothing is reported when no behaviour has the method. Unity's SendMessage requires a
            // receiver by default and logs an error when none exists.
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour b && !b.m_destroyed) Messages.Call(b, method, arg, arg != null);
        }

        // ---- registry ----
        internal static void Register(GameObject go) { if (go.m_isAsset) s_assets.Add(go); else s_objects.Add(go); }
        internal static void RegisterBehaviour(MonoBehaviour b) { if (b.m_gameObject.IsLive) s_behaviours.Add(b); }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in s_objects.ToArray()) if (!go.m_destroyed) yield return go;
        }
        // Every GameObject, assets (prefabs) included: for Resources.FindObjectsOfTypeAll.
        internal static List<GameObject> AllGameObjects()
        {
            var l = new List<GameObject>();
            foreach (var go in s_objects) if (!go.m_destroyed) l.Add(go);
            foreach (var go in s_assets) if (!go.m_destroyed) l.Add(go);
            return l;
        }
        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (var r in SceneRoots) { if (r == (object)go) return i; i++; }
            return 0;
        }

        // ---- activation ----
        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.m_transform.m_children) Subtree(c.m_gameObject, into);
        }

        internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
        {
            var l = new List<GameObject>();
            Subtree(root, l);
            return l.ConvertAll(g => new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy));
        }

        internal static void ApplyActiveChange(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var kv in before)
            {
                var go = kv.Key;
                if (!go.IsLive) continue;
                bool now = go.activeInHierarchy;
                if (now == kv.Value) continue;
                foreach (var c in go.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.m_destroyed) continue;
                    if (now) { if (go.activeInHierarchy) Activate(b); }
                    else Deactivate(b, true);
                }
            }
        }

        // Awake (once) and OnEnable, for a behaviour whose object is live and active.
        internal static void Activate(MonoBehaviour b)
        {
            var go = b.m_gameObject;
            if (b.m_destroyed || go == null || !go.IsLive) return;
            if (!b.m_awoken) { b.m_awoken = true; Messages.Call(b, "Awake", null, false); }
            if (b.m_enabled && !b.m_onEnableSent && !b.m_destroyed && go.activeInHierarchy)
            {
                b.m_onEnableSent = true;
                Messages.Call(b, "OnEnable", null, false);
            }
        }

        internal static void Deactivate(MonoBehaviour b, bool objectInactive)
        {
            if (b.m_onEnableSent) { b.m_onEnableSent = false; Messages.Call(b, "OnDisable", null, false); }
            if (objectInactive) Coroutines.Stop(b, c => true);
        }

        // Awake/OnEnable for every active object of a tree just made live (Instantiate).
        internal static void ActivateTree(GameObject root)
        {
            var l = new List<GameObject>();
            Subtree(root, l);
            foreach (var go in l)
            {
                if (!go.IsLive || !go.activeInHierarchy) continue;
                foreach (var c in go.m_components.ToArray())
                    if (c is MonoBehaviour b && go.activeInHierarchy) Activate(b);
            }
        }

        // ---- loop ----
        static bool Running(MonoBehaviour b) =>
            !b.m_destroyed && b.m_enabled && b.m_gameObject.IsLive && b.m_gameObject.activeInHierarchy;

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (var b in s_behaviours.ToArray())
                {
                    if (b.m_started || !b.m_awoken || !Running(b)) continue;
                    b.m_started = true; any = true;
                    Messages.Call(b, "Start", null, false);
                }
                if (!any) break;
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in s_behaviours.ToArray())
                if (b.m_started && Running(b) && Messages.Has(b.GetType(), message)) Messages.Call(b, message, null, false);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t) =>
            s_pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_time + Math.Max(0f, t)));

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = s_pendingDestroy.FindAll(kv => kv.Value <= Time.s_time + 1e-7);
                if (due.Count == 0) break;
                s_pendingDestroy.RemoveAll(kv => kv.Value <= Time.s_time + 1e-7);
                foreach (var kv in due) DestroyNow(kv.Key, false);
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_objects.RemoveAll(g => g.m_destroyed);
        }

        internal static void DestroyNow(Object obj, bool immediate)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) Debug.LogError("Destroying the transform component is not allowed: " + t.name);
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_destroyed = true;
            if (immediate)
            {
                s_behaviours.RemoveAll(b => b.m_destroyed);
                s_objects.RemoveAll(g => g.m_destroyed);
                s_assets.RemoveAll(g => g.m_destroyed);
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var all = new List<GameObject>();
            Subtree(root, all);
            if (root.IsLive)
            {
                foreach (var go in all)
                    if (go.activeInHierarchy)
                        foreach (var c in go.m_components.ToArray())
                            if (c is MonoBehaviour b) Deactivate(b, true);
                foreach (var go in all)
                    foreach (var c in go.m_components.ToArray())
                        if (c is MonoBehaviour b && b.m_awoken && !b.m_destroyed) Messages.Call(b, "OnDestroy", null, false);
            }
            foreach (var go in all)
            {
                go.m_destroyed = true;
                foreach (var c in go.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour b) { Coroutines.Stop(b, x => true); Invoker.Cancel(b); }
                }
            }
            root.m_transform.m_parent?.m_children.Remove(root.m_transform);
        }

        static void DestroyComponent(Component c)
        {
            var go = c.m_gameObject;
            if (c is MonoBehaviour b && go != null && go.IsLive)
            {
                if (go.activeInHierarchy) Deactivate(b, true);
                if (b.m_awoken) Messages.Call(b, "OnDestroy", null, false);
                Invoker.Cancel(b);
            }
            c.m_destroyed = true;
            go?.m_components.Remove(c);
        }
    }

    // Unity messages found by name (any access level, declared in the class or a base class).
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // argc: 0 or 1 = that many parameters; -1 = none preferred, else one.
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_cache.TryGetValue(key, out var m)) return m;
            if (argc < 0) m = Find(type, name, 0) ?? Find(type, name, 1);
            else
                for (var t = type; t != null && m == null; t = t.BaseType)
                    foreach (var mi in t.GetMethods(Flags))
                        if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == argc) { m = mi; break; }
            s_cache[key] = m;
            return m;
        }

        internal static bool Has(Type type, string name) => Find(type, name, 0) != null;

        // Calls the message; an IEnumerator result runs as a coroutine; exceptions are logged.
        internal static void Call(MonoBehaviour b, string name, object arg, bool hasArg)
        {
            var m = hasArg ? (Find(b.GetType(), name, 1) ?? Find(b.GetType(), name, 0)) : Find(b.GetType(), name, -1);
            if (m == null) return;
            object result;
            try
            {
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    if (arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return;
                    args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                }
                result = m.Invoke(b, args);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            catch (Exception e) { Debug.LogException(e); return; }
            // Any message that returns an IEnumerator runs as a coroutine in this stub. Unity
            // accepts this only for some messages, such as Start, and reports a script error for
            // others, such as Awake or Update.
            if (result is IEnumerator routine) Coroutines.Start(b, routine, name);
        }
    }
}
