// Stand-in for NGUI (UI toolkit): EventDelegate, a callback that is either a delegate or a method named on a MonoBehaviour.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    MonoBehaviour m_target;
    string m_methodName;
    Callback m_callback;

    /// <summary>
    /// A one-shot delegate is removed from its list after it has run once.
    /// </summary>
    public bool oneShot;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        m_target = target;
        m_methodName = methodName;
    }

    public MonoBehaviour target
    {
        get { return m_target; }
    }

    public string methodName
    {
        get { return m_methodName; }
    }

    /// <summary>
    /// Calls the delegate, or the parameterless method of that name on the target (any access
    /// modifier, declared on the target's class or one of its bases). A destroyed target is skipped.
    /// </summary>
    public bool Execute()
    {
        if (m_callback != null)
        {
            MonoBehaviour owner = m_callback.Target as MonoBehaviour;
            if (!ReferenceEquals(owner, null) && owner == null)
                return false;
            m_callback();
            return true;
        }
        if (m_target == null || string.IsNullOrEmpty(m_methodName))
            return false;

        for (Type type = m_target.GetType(); type != null; type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(m_methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(m_target, null);
                return true;
            }
        }
        Debug.LogWarning("EventDelegate: " + m_target.GetType().Name + " has no method " + m_methodName + "()");
        return false;
    }

    /// <summary>
    /// Runs every delegate of the list in order; one-shot ones are removed after running.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            if (i < list.Count && list[i] == del && del.oneShot)
                list.RemoveAt(i);
            else
                ++i;
        }
    }

    /// <summary>
    /// Appends the callback to the list unless it is already there.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
            return null;
        foreach (EventDelegate del in list)
        {
            if (del != null && del.m_callback != null && del.m_callback.Equals(callback))
                return del;
        }
        EventDelegate added = new EventDelegate(callback);
        added.oneShot = oneShot;
        list.Add(added);
        return added;
    }
}
