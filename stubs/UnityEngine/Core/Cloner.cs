// Stand-in for Unity's Instantiate: a deep copy of a GameObject tree with its components, copying
// serialized fields (public or [SerializeField], not [NonSerialized], base classes included) and
// remapping references to objects inside the copied tree onto their copies (also inside arrays,
// List<T>, [Serializable] classes and UnityEvent persistent calls). Stand-in engine types copy all
// their fields. Then Awake/OnEnable for the active copies (not while Engine.AssetLoading > 0).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_engine = typeof(Object).Assembly;
        static readonly HashSet<Type> s_stop = new HashSet<Type> {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(object) };

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_gameObject;
            if (srcGo == null)
            {
                var o = original.CloneShallow();
                CopyFields(original, o, map, 0);
                o.m_name = original.m_name + "(Clone)";
                return o;
            }

            bool asset = Engine.AssetLoading > 0;
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(srcGo, null, asset, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            root.m_name = srcGo.m_name + "(Clone)";

            Transform src = srcGo.m_transform, rt = root.m_transform;
            Vector3 wpos = src.position; Quaternion wrot = src.rotation;
            if (parent != null)
            {
                rt.m_parent = parent;
                parent.m_children.Add(rt);
            }
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot ?? Quaternion.identity; }
            else if (parent == null || worldPositionStays) { rt.position = wpos; rt.rotation = wrot; }

            if (!asset) Engine.ActivateTree(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parent, bool asset, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform st = src.m_transform;
            var go = new GameObject(src.m_name, asset, st.GetType());
            go.m_activeSelf = src.m_activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            Transform t = go.m_transform;
            t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.m_sizeDelta = sr.m_sizeDelta; r.m_pivot = sr.m_pivot;
            }
            map[src] = go; map[st] = t;
            if (parent != null) { t.m_parent = parent.m_transform; parent.m_transform.m_children.Add(t); }
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component d;
                try { d = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch (MissingMethodException) { d = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType()); }
                if (c is Behaviour b) ((Behaviour)d).m_enabled = b.m_enabled;
                go.Attach(d);
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (var ch in st.m_children)
                if (!ch.m_destroyed) CloneTree(ch.m_gameObject, go, asset, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !s_stop.Contains(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == s_engine;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engineType && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, depth));
                }
            }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) { var e = t.GetElementType(); return t.GetArrayRank() == 1 && !e.IsArray && !IsList(e) && Serializable(e); }
            if (IsList(t)) { var e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && Serializable(e); }
            if (t.Assembly == typeof(object).Assembly || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType && t.Assembly == s_engine) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return Remap(o, map);
                case UnityEventBase e: return e.CloneWith(x => Remap(x, map));
                case string _: return v;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (v is Array arr)
            {
                var a = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) a.SetValue(Copy(arr.GetValue(i), map, depth), i);
                return a;
            }
            if (IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(Copy(x, map, depth));
                return l;
            }
            if (t.IsValueType && t.Assembly == s_engine) return v;
            if (depth >= 10) return null;
            // A plain class value is rebuilt as its runtime type, and a null field stays null.
            // Unity's serializer, without [SerializeReference], rebuilds such a field as its
            // declared type and fills a null one with a new instance.
            object d;
            try { d = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { d = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, d, map, depth + 1);
            return d;
        }

        static Object Remap(Object o, Dictionary<Object, Object> map) => map.TryGetValue(o, out var c) ? c : o;
    }
}
