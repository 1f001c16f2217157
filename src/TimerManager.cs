/*
 * Named timers in game (scaled) time: a one-shot delay, a repeat every interval, and a count that
 * fires once a second a given number of times. Several timers may share one key (two components
 * add "waitCheckOffline" at start, every AI car adds "AiSuperStart"); Destroy(key) removes them all.
 * A hidden runner object (DontDestroyOnLoad) ticks them; it is created on first use and again if it
 * has been destroyed, and then the timers of the old world are dropped with it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TimerManager
{
    public delegate void TimerManagerHandler(params object[] args);
    public delegate void TimerCountHandler(int count, params object[] args);

    private class Timer
    {
        public string key;
        public float interval;
        public float elapsed;
        public int times;      // -1 = repeat until destroyed
        public int fired;
        public TimerManagerHandler handler;
        public TimerCountHandler countHandler;
        public bool removed;
    }

    private static readonly List<Timer> timers = new List<Timer>();
    private static TimerRunner runner;
    private static bool hadRunner;

    /// <summary> 延时调用一次 </summary>
    public static void AddDelayTimer(string key, float delay, TimerManagerHandler handler)
    {
        Add(new Timer { key = key, interval = delay, times = 1, handler = handler });
    }

    /// <summary> 每隔interval秒调用，直到Destroy </summary>
    public static void AddTimerRepeat(string key, float interval, TimerManagerHandler handler)
    {
        Add(new Timer { key = key, interval = interval, times = -1, handler = handler });
    }

    /// <summary> 每秒调用一次，共times次，传入已调用的次数（1..times） </summary>
    public static void AddTimerCount(string key, float times, TimerCountHandler handler)
    {
        Add(new Timer { key = key, interval = 1f, times = Mathf.Max(1, (int)times), countHandler = handler });
    }

    public static bool IsHaveTimer(string key)
    {
        EnsureRunner();
        foreach (Timer t in timers)
        {
            if (!t.removed && t.key == key)
            {
                return true;
            }
        }
        return false;
    }

    public static void Destroy(string key)
    {
        EnsureRunner();
        for (int i = timers.Count - 1; i >= 0; i--)
        {
            if (timers[i].key == key)
            {
                timers[i].removed = true;
                timers.RemoveAt(i);
            }
        }
    }

    private static void Add(Timer timer)
    {
        EnsureRunner();
        timers.Add(timer);
    }

    private static void EnsureRunner()
    {
        if (runner != null)
        {
            return;
        }
        if (hadRunner)
        {
            // the runner went with the world (Engine.Reset): so do its timers
            foreach (Timer t in timers)
            {
                t.removed = true;
            }
            timers.Clear();
        }
        GameObject go = new GameObject("TimerManager");
        Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<TimerRunner>();
        hadRunner = true;
    }

    internal static void Tick(float deltaTime)
    {
        if (timers.Count == 0)
        {
            return;
        }
        Timer[] current = timers.ToArray();
        foreach (Timer t in current)
        {
            if (t.removed)
            {
                continue;
            }
            t.elapsed += deltaTime;
            if (t.elapsed < t.interval)
            {
                continue;
            }
            t.elapsed -= t.interval;
            t.fired++;
            if (t.times > 0 && t.fired >= t.times)
            {
                t.removed = true;
                timers.Remove(t);
            }
            if (t.countHandler != null)
            {
                t.countHandler(t.fired);
            }
            else if (t.handler != null)
            {
                t.handler();
            }
        }
    }
}

/// <summary>
/// The hidden object that ticks TimerManager once a frame.
/// </summary>
public class TimerRunner : MonoBehaviour
{
    void Update()
    {
        TimerManager.Tick(Time.deltaTime);
    }
}
