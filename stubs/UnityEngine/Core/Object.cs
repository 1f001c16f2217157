// Stand-in for Unity's UnityEngine.Object: identity, name, fake null for destroyed objects,
// Instantiate (deep copy, see Cloner.cs), Destroy at the end of the frame, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int m_id = ++s_nextId;
        internal bool m_destroyed;
        internal string m_name = "";

        public string name
        {
            get { return this is Component c && c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
            set { if (this is Component c && c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        public int GetInstanceID() => m_id;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && m_destroyed);
        public override int GetHashCode() => m_id;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        // A copy of a plain object (Material, ScriptableObject...): fields copied, new identity.
        internal Object CloneShallow()
        {
            var o = (Object)MemberwiseClone();
            o.m_id = ++s_nextId;
            o.m_destroyed = false;
            return o;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        /// <summary>
        /// Both overloads destroy an asset as readily as a scene object, and the
        /// allowDestroyingAssets flag is ignored. Unity refuses to destroy an asset unless that
        /// flag is true, and logs an error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj, true);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj, true);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray();
        public static T FindObjectOfType<T>() where T : Object { var l = FindAll(typeof(T)); return l.Count > 0 ? (T)l[0] : null; }
        public static Object[] FindObjectsOfType(Type type) => FindAll(type).ToArray();
        public static Object FindObjectOfType(Type type) { var l = FindAll(type); return l.Count > 0 ? l[0] : null; }

        static List<Object> FindAll(Type type)
        {
            var result = new List<Object>();
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { result.Add(go); continue; }
                foreach (var c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) result.Add(c);
            }
            return result;
        }
    }

    public enum Space { World = 0, Self = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_name;
        public string name => m_name;
        public bool IsValid() => m_name != null;
    }
}
