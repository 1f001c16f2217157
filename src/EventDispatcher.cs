/*
 * The game's event bus (GameController.EventDispatcher): listeners by event name, called in the
 * order they were added. An event with no listener is ignored. A listener for T receives the
 * dispatched argument converted to T (so a double listener also takes an int).
 */
using System;
using System.Collections.Generic;

public class EventDispatcher
{
    private readonly Dictionary<string, List<Action<object>>> listeners = new Dictionary<string, List<Action<object>>>();

    public void AddEventListener(string eventName, Action handler)
    {
        Add(eventName, arg => handler());
    }

    public void AddEventListener<T>(string eventName, Action<T> handler)
    {
        Add(eventName, arg => handler(Convert<T>(arg)));
    }

    public void DispatchEvent(string eventName)
    {
        Dispatch(eventName, null);
    }

    public void DispatchEvent<T>(string eventName, T arg)
    {
        Dispatch(eventName, arg);
    }

    private void Add(string eventName, Action<object> handler)
    {
        List<Action<object>> list;
        if (!listeners.TryGetValue(eventName, out list))
        {
            list = new List<Action<object>>();
            listeners.Add(eventName, list);
        }
        list.Add(handler);
    }

    private void Dispatch(string eventName, object arg)
    {
        List<Action<object>> list;
        if (!listeners.TryGetValue(eventName, out list))
        {
            return;
        }
        foreach (Action<object> handler in list.ToArray())
        {
            handler(arg);
        }
    }

    private static T Convert<T>(object arg)
    {
        if (arg == null)
        {
            return default(T);
        }
        if (arg is T)
        {
            return (T)arg;
        }
        return (T)System.Convert.ChangeType(arg, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }
}
