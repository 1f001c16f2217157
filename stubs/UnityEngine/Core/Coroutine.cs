// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds (scaled time),
// CustomYieldInstruction (keepWaiting polled each frame), and the runner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_done;
        internal object m_wait;
        internal double m_resumeAt;
        internal int m_lastFrame;
        internal Coroutine m_child;   // a nested IEnumerator this one waits for
        internal Coroutine() { }
    }

    // Runs every coroutine once a frame (after Update) while what it yielded is finished.
    internal static class Coroutines
    {
        static readonly List<Coroutine> s_all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            // A null routine returns null here with no message, while Unity's StartCoroutine
            // throws a NullReferenceException for it.
            if (routine == null) return null;
            if (Object.IsNull(owner) || owner.m_gameObject == null || !owner.m_gameObject.IsLive || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (owner != null ? owner.name : "null") + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = name };
            s_all.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.m_lastFrame = Time.frameCount;
            try
            {
                if (!c.m_routine.MoveNext()) { c.m_done = true; return; }
            }
            catch (Exception e)
            {
                c.m_done = true;
                Debug.LogException(e);
                return;
            }
            object y = c.m_routine.Current;
            c.m_wait = y;
            if (y is WaitForSeconds w) c.m_resumeAt = Time.s_time + w.m_Seconds;
            else if (y is IEnumerator e && !(y is CustomYieldInstruction))
            {
                c.m_child = Start(c.m_owner, e, null);
                c.m_wait = c.m_child;
            }
        }

        static bool Ready(Coroutine c)
        {
            object y = c.m_wait;
            switch (y)
            {
                case null: return true;
                case WaitForSeconds _: return Time.s_time >= c.m_resumeAt - 1e-7;
                case Coroutine co: return co.m_done;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); return true; }
            }
            // AsyncOperation-like objects: wait while isDone is false.
            var p = y.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.PropertyType == typeof(bool) && !(y is IEnumerator)) return (bool)p.GetValue(y);
            return true;
        }

        internal static void RunFrame()
        {
            var snapshot = s_all.ToArray();
            foreach (var c in snapshot)
            {
                if (c.m_done || c.m_lastFrame >= Time.frameCount) continue;
                var go = c.m_owner.m_gameObject;
                if (c.m_owner.m_destroyed || go == null || !go.IsLive || !go.activeInHierarchy) { Kill(c); continue; }
                if (Ready(c)) Step(c);
            }
            s_all.RemoveAll(c => c.m_done);
        }

        static void Kill(Coroutine c)
        {
            c.m_done = true;
            if (c.m_child != null && !c.m_child.m_done) Kill(c.m_child);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in s_all.ToArray())
                if (c.m_owner == (object)owner && !c.m_done && match(c)) Kill(c);
        }

        internal static void Reset() => s_all.Clear();
    }

    // Invoke / InvokeRepeating timers (scaled time).
    internal static class Invoker
    {
        sealed class Entry { public MonoBehaviour b; public string name; public double at; public float rate; public bool dead; }
        static readonly List<Entry> s_list = new List<Entry>();

        internal static void Add(MonoBehaviour b, string name, float time, float rate) =>
            s_list.Add(new Entry { b = b, name = name, at = Time.s_time + time, rate = rate });

        internal static void Cancel(MonoBehaviour b)
        {
            foreach (var e in s_list) if (e.b == (object)b) e.dead = true;
        }

        internal static void RunFrame()
        {
            foreach (var e in s_list.ToArray())
            {
                if (e.dead) continue;
                if (e.b.m_destroyed) { e.dead = true; continue; }
                if (Time.s_time < e.at - 1e-7) continue;
                if (e.rate > 0f) e.at += e.rate; else e.dead = true;
                if (e.b.m_gameObject.activeInHierarchy) Messages.Call(e.b, e.name, null, false);
            }
            s_list.RemoveAll(e => e.dead);
        }

        internal static void Reset() => s_list.Clear();
    }
}
