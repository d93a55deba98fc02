// Stand-in for UnityEngine (engine core): Cloner - Object.Instantiate: a deep copy of a GameObject tree with its
// components, fields copied as Unity's serialisation would, references inside the copied tree remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 7;

        static readonly object Skip = new object();

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.m_destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject rootOriginal = original as GameObject;
            Component component = original as Component;
            if (ReferenceEquals(rootOriginal, null) && !ReferenceEquals(component, null))
            {
                rootOriginal = component.m_gameObject;
            }
            if (ReferenceEquals(rootOriginal, null))
            {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> originals = new List<Component>();
            GameObject root = CopyTree(rootOriginal, null, map, originals);
            root.m_name = rootOriginal.m_name + "(Clone)";
            Transform rt = root.m_transform;
            Transform ot = rootOriginal.m_transform;
            rt.localPosition = place ? position : ot.position;
            rt.localRotation = place ? rotation : ot.rotation;
            rt.localScale = ot.localScale;

            foreach (Component c in originals)
            {
                CopyFields(c, (Component)map[c], map);
            }
            EngineLoop.OnActiveChanged(root, false);
            return ReferenceEquals(component, null) ? root : map[component];
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map, List<Component> originals)
        {
            GameObject copy = new GameObject(original.m_name);
            map[original] = copy;
            map[original.m_transform] = copy.m_transform;
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.m_activeSelf = original.m_activeSelf;
            Transform t = copy.m_transform;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            t.localPosition = original.m_transform.localPosition;
            t.localRotation = original.m_transform.localRotation;
            t.localScale = original.m_transform.localScale;
            foreach (Component c in original.m_components)
            {
                if (c is Transform || c.m_destroyed)
                {
                    continue;
                }
                Component cc = (Component)EngineLoop.CreateInstance(c.GetType());
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
                originals.Add(c);
            }
            foreach (Transform child in original.m_transform.m_children)
            {
                CopyTree(child.m_gameObject, t, map, originals);
            }
            return copy;
        }

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        static bool IsStandIn(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        /// <summary>Unity serialises public fields and [SerializeField] private ones, not static, readonly or [NonSerialized].</summary>
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (f.IsPublic)
            {
                return true;
            }
            foreach (object a in f.GetCustomAttributes(false))
            {
                if (a.GetType().Name == "SerializeField" || a.GetType().Name == "SerializeFieldAttribute")
                {
                    return true;
                }
            }
            return false;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Behaviour fb = from as Behaviour;
            if (!ReferenceEquals(fb, null))
            {
                ((Behaviour)to).m_enabled = fb.m_enabled;
            }
            to.m_name = from.m_name;
            CopyObjectFields(from, to, from.GetType(), map, 0);
        }

        static void CopyObjectFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsLiteral || (!standIn && !IsSerialized(f)))
                    {
                        continue;
                    }
                    object value = Convert(f.GetValue(from), map, standIn, depth);
                    if (!ReferenceEquals(value, Skip))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        /// <summary>The value the copy gets, or Skip to leave the new instance's own value.</summary>
        static object Convert(object value, Dictionary<Object, Object> map, bool standIn, int depth)
        {
            // A null field stays null in the copy here, whereas Unity's serialiser gives a null
            // field of a [Serializable] class type a fresh default instance after Instantiate.
            if (value == null)
            {
                return null;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type type = value.GetType();
            // Every struct value is copied as it stands here, even a struct type without
            // [Serializable] or one Unity cannot serialise. Unity leaves such a field at its
            // default in the clone.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return standIn ? value : Skip;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object v = Convert(array.GetValue(i), map, standIn, depth + 1);
                    if (ReferenceEquals(v, Skip))
                    {
                        return standIn ? value : Skip;
                    }
                    copy.SetValue(v, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object v = Convert(item, map, standIn, depth + 1);
                    if (ReferenceEquals(v, Skip))
                    {
                        return standIn ? value : Skip;
                    }
                    list.Add(v);
                }
                return list;
            }
#pragma warning disable SYSLIB0050
            bool userSerializable = (type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsSubclassOf(typeof(Delegate))
#pragma warning restore SYSLIB0050
                && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal));
            if (userSerializable && !standIn)
            {
                object copy;
                try
                {
                    copy = Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    copy = RuntimeHelpers.GetUninitializedObject(type);
                }
                CopyObjectFields(value, copy, type, map, depth + 1);
                return copy;
            }
            return standIn ? value : Skip;
        }
    }
}
