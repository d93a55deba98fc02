// Stand-in for UnityEngine (engine core): Messages - finds and calls script methods by name (life-cycle messages,
// SendMessage, Invoke, StartCoroutine(string)); an exception in a script is logged and the caller goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<(Type, string), MethodInfo> s_noArg = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_all = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>The parameterless method of that name on the script's type or its bases (any access), or null.</summary>
        internal static MethodInfo FindNoArg(Type type, string name)
        {
            lock (s_noArg)
            {
                if (s_noArg.TryGetValue((type, name), out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                s_noArg[(type, name)] = found;
                return found;
            }
        }

        static MethodInfo[] FindAll(Type type, string name)
        {
            lock (s_all)
            {
                if (s_all.TryGetValue((type, name), out MethodInfo[] cached))
                {
                    return cached;
                }
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            list.Add(m);
                        }
                    }
                }
                MethodInfo[] result = list.ToArray();
                s_all[(type, name)] = result;
                return result;
            }
        }

        /// <summary>Chooses the overload a message with this value goes to: one parameter taking the value, else none.</summary>
        static MethodInfo Choose(Type type, string name, object value, out bool withArg)
        {
            MethodInfo noArg = null;
            MethodInfo oneArg = null;
            foreach (MethodInfo m in FindAll(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    noArg = noArg ?? m;
                }
                else if (oneArg == null)
                {
                    Type pt = ps[0].ParameterType;
                    if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))
                    {
                        oneArg = m;
                    }
                }
            }
            if (value != null && oneArg != null)
            {
                withArg = true;
                return oneArg;
            }
            if (noArg != null)
            {
                withArg = false;
                return noArg;
            }
            withArg = oneArg != null;
            return oneArg;
        }

        internal static object Invoke(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
            return null;
        }

        /// <summary>Calls a parameterless life-cycle method if the script has one; returns what it returned.</summary>
        internal static object CallLifecycle(MonoBehaviour target, string name)
        {
            MethodInfo m = FindNoArg(target.GetType(), name);
            return m == null ? null : Invoke(target, m, null);
        }

        /// <summary>Calls the named method on every MonoBehaviour of the object; true if one had it.</summary>
        internal static bool Send(GameObject go, string name, object value, bool requireActive)
        {
            if (ReferenceEquals(go, null) || go.m_destroyed || (requireActive && !go.activeInHierarchy))
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.m_destroyed)
                {
                    continue;
                }
                MethodInfo m = Choose(mb.GetType(), name, value, out bool withArg);
                if (m == null)
                {
                    continue;
                }
                received = true;
                Invoke(mb, m, withArg ? new object[] { value } : null);
            }
            return received;
        }

        /// <summary>Calls the named coroutine method (StartCoroutine(string)) and returns its enumerator.</summary>
        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Choose(target.GetType(), name, value, out bool withArg);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                return null;
            }
            return Invoke(target, m, withArg ? new object[] { value } : null) as IEnumerator;
        }
    }
}
