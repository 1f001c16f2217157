// Stand-in for Unity's GameObject: components, active state with OnEnable/OnDisable cascading,
// Find by name or path, layer/tag/scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_dontDestroy;

        /// <summary>
        /// Any number is stored as the layer here. Unity logs an error for a layer outside the
        /// range 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub. Unity throws a UnityException when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.AssetLoading > 0, typeof(Transform)) { }
        public GameObject(string name, params Type[] components) : this(name, Engine.AssetLoading > 0,
            Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t)) ? typeof(RectTransform) : typeof(Transform))
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, Type transformType)
        {
            m_name = name ?? "";
            m_isAsset = asset;
            var tr = (Transform)Activator.CreateInstance(transformType, true);
            Attach(tr);
            Engine.Register(this);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            if (c is Transform t && m_transform == null) { m_transform = t; m_components.Insert(0, t); return; }
            m_components.Add(c);
            if (c is MonoBehaviour mb) Engine.RegisterBehaviour(mb);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);
        internal bool IsLive => !m_isAsset && !m_destroyed;

        /// <summary>
        /// A live object not marked DontDestroyOnLoad always reports a scene named Main here. Unity
        /// gives the name of the scene that the object is actually in.
        /// </summary>
        public Scene scene => new Scene { m_name = m_isAsset ? null : (transform.root.gameObject.m_dontDestroy ? "DontDestroyOnLoad" : "Main") };

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            var before = Engine.ActiveStates(this);
            m_activeSelf = value;
            Engine.ApplyActiveChange(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_transform is RectTransform)) m_transform.UpgradeToRect();
                return m_transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && IsLive && activeInHierarchy) Engine.Activate(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() => Collect<T>(this, false, false).ToArray();
        public Component[] GetComponents(Type type) => Collect(this, type, false, false).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Collect<T>(this, false, false)); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var l = Collect<T>(this, true, includeInactive, true); return l.Count > 0 ? l[0] : default; }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) { var l = Collect(this, type, true, includeInactive, true); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInChildren<T>() => Collect<T>(this, true, false).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(this, true, includeInactive).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Collect(this, type, true, includeInactive).ToArray();

        static List<T> Collect<T>(GameObject go, bool children, bool includeInactive, bool firstOnly = false)
        {
            var r = new List<T>();
            foreach (var c in Collect(go, typeof(T), children, includeInactive, firstOnly)) r.Add((T)(object)c);
            return r;
        }

        static List<Component> Collect(GameObject go, Type type, bool children, bool includeInactive, bool firstOnly = false)
        {
            var r = new List<Component>();
            if (children && !includeInactive && !go.activeInHierarchy) return r;
            Walk(go, type, children, includeInactive, firstOnly, r);
            return r;
        }

        static void Walk(GameObject go, Type type, bool children, bool includeInactive, bool firstOnly, List<Component> r)
        {
            foreach (var c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) { r.Add(c); if (firstOnly) return; }
            if (!children) return;
            foreach (var ch in go.m_transform.m_children)
            {
                if (!includeInactive && !ch.m_gameObject.m_activeSelf) continue;
                Walk(ch.m_gameObject, type, true, includeInactive, firstOnly, r);
                if (firstOnly && r.Count > 0) return;
            }
        }

        // Active objects only; "A/B/C" is a path (a leading "/" means A is a root).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var go in Engine.LiveObjects()) if (go.m_name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            var parts = name.TrimStart('/');
            int slash = parts.IndexOf('/');
            string first = parts.Substring(0, slash), rest = parts.Substring(slash + 1);
            foreach (var go in Engine.LiveObjects())
            {
                if (go.m_name != first || (rootOnly && go.m_transform.m_parent != null) || !go.activeInHierarchy) continue;
                var t = go.m_transform.Find(rest);
                if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
            }
            return null;
        }
    }
}
