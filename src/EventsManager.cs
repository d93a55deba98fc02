using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dispatches the game's named events (for example "TileMacro_Clicked") to the handlers
/// registered for that name; the sender comes with the event.
/// </summary>
public class EventsManager : MonoBehaviour
{
    private static EventsManager s_instance;

    private readonly Dictionary<string, List<Action<object>>> m_handlers = new Dictionary<string, List<Action<object>>>();

    public static EventsManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("EventsManager");
                s_instance = go.AddComponent<EventsManager>();
                DontDestroyOnLoad(go);
            }
            return s_instance;
        }
    }

    public void Register(string eventName, Action<object> handler)
    {
        List<Action<object>> handlers;
        if (!m_handlers.TryGetValue(eventName, out handlers))
        {
            handlers = new List<Action<object>>();
            m_handlers.Add(eventName, handlers);
        }
        handlers.Add(handler);
    }

    /// <summary>
    /// Calls every handler registered for the name, in order of registration.
    /// </summary>
    public void PlayEvent(string eventName, object sender)
    {
        List<Action<object>> handlers;
        if (!m_handlers.TryGetValue(eventName, out handlers))
        {
            return;
        }
        foreach (Action<object> handler in handlers.ToArray())
        {
            handler(sender);
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
