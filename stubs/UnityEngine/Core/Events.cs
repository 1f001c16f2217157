// Stand-in for Unity's UnityEngine.Events: UnityAction, UnityEvent and UnityEvent<T>, with runtime
// listeners and persistent calls (target + method name + optional argument, as a prefab holds them;
// invoked by reflection, remapped by Instantiate).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall { public Object target; public string method; public object arg; }
        internal List<PersistentCall> m_persistent = new List<PersistentCall>();

        // A listener set in the prefab: target.method(arg), or target.method(eventArg) when arg is null.
        public void AddPersistentCall(Object target, string method, object arg)
        {
            m_persistent.Add(new PersistentCall { target = target, method = method, arg = arg });
        }

        internal void InvokePersistent(object eventArg, bool hasEventArg)
        {
            foreach (var p in m_persistent.ToArray())
            {
                if (Object.IsNull(p.target) || string.IsNullOrEmpty(p.method)) continue;
                object arg = p.arg ?? (hasEventArg ? eventArg : null);
                MethodInfo m = FindMethod(p.target.GetType(), p.method, arg);
                if (m == null) { Debug.LogWarning("UnityEvent: no method " + p.method + " on " + p.target.GetType().Name); continue; }
                var ps = m.GetParameters();
                if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, ps[0].ParameterType);
                try { m.Invoke(p.target, ps.Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static MethodInfo FindMethod(Type type, string name, object arg)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo noArg = null;
            foreach (var m in type.GetMethods(f))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                var ps = m.GetParameters();
                if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) return m;
                if (ps.Length == 0) noArg = m;
            }
            if (noArg == null && arg is IConvertible)
                foreach (var m in type.GetMethods(f))
                    if (m.Name == name && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsPrimitive) return m;
            return noArg;
        }

        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.m_persistent = m_persistent.ConvertAll(p => new PersistentCall
            {
                target = remap(p.target),
                method = p.method,
                arg = p.arg is Object o ? remap(o) : p.arg
            });
            copy.ResetRuntime();
            return copy;
        }

        internal abstract void ResetRuntime();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) m_calls.Add(call); }

        public void Invoke()
        {
            InvokePersistent(null, false);
            // Each runtime listener is called even when its delegate's target is a destroyed
            // UnityEngine.Object; Unity skips such listeners. An exception from a runtime listener
            // is not caught here.
            foreach (var c in m_calls.ToArray()) c();
        }

        internal override void ResetRuntime() { m_calls = new List<UnityAction>(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { if (call != null) m_calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            // As in the parameterless Invoke, listeners whose target object has been destroyed are
            // still called here, where Unity skips them.
            foreach (var c in m_calls.ToArray()) c(arg0);
        }

        internal override void ResetRuntime() { m_calls = new List<UnityAction<T0>>(); }
    }
}
