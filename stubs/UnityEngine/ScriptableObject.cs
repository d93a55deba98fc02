// Stand-in for UnityEngine (engine core): ScriptableObject - a data object outside the scene; CreateInstance calls
// its Awake and OnEnable as Unity does (no Start or Update).
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Builds the object via EngineLoop.CreateInstance, then reflects for the most derived
    /// parameterless Awake and OnEnable. An exception inside either is logged and the object is
    /// still returned.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(string className)
        {
            return CreateInstance(EngineLoop.FindType(className));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;
            }
            ScriptableObject so = (ScriptableObject)EngineLoop.CreateInstance(type);
            Call(so, "Awake");
            Call(so, "OnEnable");
            return so;
        }

        static void Call(ScriptableObject target, string name)
        {
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                    return;
                }
            }
        }
    }
}
