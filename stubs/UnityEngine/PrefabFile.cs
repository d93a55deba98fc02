// Stand-in for UnityEngine (engine core): a prefab asset, built from a plain text file resources/<path>.prefab.
// Unity stored prefabs in its own asset format; here a prefab is a list of objects, one line each:
//     <object path>: [active=false] [tag=T] [layer=N] <Component> [field=value ...] <Component> [field=value ...] ...
// The first line is the root (named after the resource); the other paths are relative to it ('/' between names,
// missing parents are made). A field (or settable property) takes a number, bool, enum name, text ("quoted" when
// it holds spaces), x,y[,z[,w]] for vectors and colours, x,y,w,h for a Rect, or, for an object reference, the
// path of an object of this prefab ("." is the root; the component of the field's type on it) or else a resource
// path (Resources.Load). Array and List elements are separated by ';' ("[]" is empty). A [Serializable] class value
// is {field=value,field=value} (its serialized fields, public or not; it may hold lists of such values; its lists and
// serialized classes not written are made empty, as Unity makes them). '#' starts a comment line; a line that starts
// with a space or tab continues the line before it; blanks after '=', ';', ',' or '{' are left out, so a value may go
// on over the next lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    internal static class PrefabFile
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>How deep the serialized class being made lies in the one written.</summary>
        static int s_depth;

        /// <summary>The prefab tree of the file, as an asset (no life cycle until it is instantiated).</summary>
        internal static GameObject Build(string name, string file)
        {
            GameObject root = null;
            Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
            List<(Component, string, string, string)> fields = new List<(Component, string, string, string)>();
            // Each object's line, with the lines that continue it, and the number of its first line.
            List<(string, int)> lines = new List<(string, int)>();
            int lineNumber = 0;
            foreach (string rawLine in File.ReadAllLines(file))
            {
                lineNumber++;
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (lines.Count > 0 && char.IsWhiteSpace(rawLine[0]))
                {
                    lines[lines.Count - 1] = (lines[lines.Count - 1].Item1 + " " + line, lines[lines.Count - 1].Item2);
                    continue;
                }
                lines.Add((line, lineNumber));
            }
            foreach ((string line, int number) in lines)
            {
                string where = file + ":" + number;
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    throw new FormatException(where + ": expected '<object path>: <components>'");
                }
                GameObject go;
                if (root == null)
                {
                    go = root = new GameObject(name, true);
                }
                else
                {
                    go = Find(root, objects, line.Substring(0, colon).Trim(), true);
                }
                Component current = null;
                foreach (string token in Tokens(line.Substring(colon + 1), where))
                {
                    int eq = token.IndexOf('=');
                    if (eq < 0)
                    {
                        Type type = EngineLoop.FindType(token);
                        if (type == null || !typeof(Component).IsAssignableFrom(type))
                        {
                            throw new FormatException(where + ": no component type " + token);
                        }
                        current = go.AddComponent(type);
                        continue;
                    }
                    string field = token.Substring(0, eq);
                    string value = Unquote(token.Substring(eq + 1));
                    if (current == null)
                    {
                        SetObjectValue(go, field, value, where);
                    }
                    else
                    {
                        fields.Add((current, field, value, where));
                    }
                }
            }
            // Fields are set once every object of the file exists, so a reference may name a later line.
            foreach ((Component component, string field, string value, string where) in fields)
            {
                SetField(root, objects, component, field, value, where);
            }
            return root;
        }

        static void SetObjectValue(GameObject go, string field, string value, string where)
        {
            switch (field)
            {
                case "active":
                    go.m_activeSelf = bool.Parse(value);
                    break;
                case "tag":
                    go.tag = value;
                    break;
                case "layer":
                    go.layer = int.Parse(value, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new FormatException(where + ": a GameObject has no value " + field);
            }
        }

        static GameObject Find(GameObject root, Dictionary<string, GameObject> objects, string path, bool create)
        {
            path = path.Trim('/');
            if (path.Length == 0 || path == ".")
            {
                return root;
            }
            if (objects.TryGetValue(path, out GameObject found))
            {
                return found;
            }
            if (!create)
            {
                return null;
            }
            int slash = path.LastIndexOf('/');
            GameObject parent = slash < 0 ? root : Find(root, objects, path.Substring(0, slash), true);
            GameObject child = new GameObject(path.Substring(slash + 1), true);
            child.m_transform.m_parent = parent.m_transform;
            parent.m_transform.m_children.Add(child.m_transform);
            objects[path] = child;
            return child;
        }

        static void SetField(GameObject root, Dictionary<string, GameObject> objects, Component component, string name, string value, string where)
        {
            for (Type t = component.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(component, Convert(root, objects, f.FieldType, value, where));
                    return;
                }
                PropertyInfo p = t.GetProperty(name, Flags | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(component, Convert(root, objects, p.PropertyType, value, where));
                    return;
                }
            }
            throw new FormatException(where + ": " + component.GetType().Name + " has no field " + name);
        }

        static object Convert(GameObject root, Dictionary<string, GameObject> objects, Type type, string value, string where)
        {
            if (type == typeof(string))
            {
                return Unquote(value);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                string[] parts = value == "[]" ? new string[0] : Split(value, ';').ToArray();
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (string part in parts)
                {
                    list.Add(Convert(root, objects, element, part.Trim(), where));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.Replace('|', ','), true);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color) || type == typeof(Rect))
            {
                float[] n = Array.ConvertAll(value.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
                float At(int i, float otherwise) => i < n.Length ? n[i] : otherwise;
                if (type == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (type == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                if (type == typeof(Vector4)) return new Vector4(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                if (type == typeof(Color)) return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
                return new Rect(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value == "null")
                {
                    return null;
                }
                GameObject inPrefab = Find(root, objects, value, false);
                if (inPrefab != null)
                {
                    if (type == typeof(GameObject) || type == typeof(Object))
                    {
                        return inPrefab;
                    }
                    Component c = inPrefab.GetComponent(type);
                    if (c == null)
                    {
                        throw new FormatException(where + ": " + value + " holds no " + type.Name);
                    }
                    return c;
                }
                return Resources.Load(value, type);
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && value.StartsWith("{") && value.EndsWith("}"))
            {
                // A serialized class: {field=value,field=value}; its lists and arrays not written start empty, and its
                // serialized classes not written are made (nested at most 7 deep), as Unity's.
                // As Unity's serializer, a class without a parameterless constructor is made without running one.
                object instance = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (f.GetValue(instance) == null && (f.FieldType.IsArray || typeof(IList).IsAssignableFrom(f.FieldType)))
                    {
                        f.SetValue(instance, Convert(root, objects, f.FieldType, "[]", where));
                    }
                    else if (f.GetValue(instance) == null && s_depth < 7 && f.FieldType.IsClass && !f.FieldType.IsAbstract && f.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(f.FieldType)
                        && f.FieldType.IsDefined(typeof(SerializableAttribute), false))
                    {
                        s_depth++;
                        f.SetValue(instance, Convert(root, objects, f.FieldType, "{}", where));
                        s_depth--;
                    }
                }
                foreach (string part in Split(value.Substring(1, value.Length - 2), ','))
                {
                    int eq = part.IndexOf('=');
                    FieldInfo f = eq < 0 ? null : type.GetField(part.Substring(0, eq).Trim(), Flags);
                    if (f == null)
                    {
                        throw new FormatException(where + ": " + type.Name + " has no field " + part);
                    }
                    f.SetValue(instance, Convert(root, objects, f.FieldType, part.Substring(eq + 1).Trim(), where));
                }
                return instance;
            }
            throw new FormatException(where + ": no value of type " + type.Name + " can be written");
        }

        /// <summary>The line's words; a "quoted" part may hold spaces.</summary>
        static List<string> Tokens(string text, string where)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    i++;
                    continue;
                }
                System.Text.StringBuilder token = new System.Text.StringBuilder();
                bool quoted = false;
                while (i < text.Length && (quoted || !char.IsWhiteSpace(text[i]) || "=;,{".IndexOf(token[token.Length - 1]) >= 0))
                {
                    // Blanks after '=', ';', ',' or '{' (a value continued on the next line) are not part of it.
                    if (quoted || !char.IsWhiteSpace(text[i]))
                    {
                        token.Append(text[i]);
                    }
                    if (text[i] == '"')
                    {
                        quoted = !quoted;
                    }
                    i++;
                }
                if (quoted)
                {
                    throw new FormatException(where + ": unclosed quote");
                }
                tokens.Add(token.ToString());
            }
            return tokens;
        }

        /// <summary>The parts of text between separators that stand outside quotes and {} (blank parts left out).</summary>
        static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0;
            bool quoted = false;
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : separator;
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '{')
                {
                    depth++;
                }
                else if (!quoted && c == '}')
                {
                    depth--;
                }
                else if (!quoted && depth == 0 && c == separator)
                {
                    if (text.Substring(start, i - start).Trim().Length > 0)
                    {
                        parts.Add(text.Substring(start, i - start).Trim());
                    }
                    start = i + 1;
                }
            }
            return parts;
        }

        static string Unquote(string value)
        {
            return value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
        }
    }
}
