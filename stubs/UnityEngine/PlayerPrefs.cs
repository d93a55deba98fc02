// Stand-in for UnityEngine (engine core): PlayerPrefs - keyed ints, floats and strings saved to a file under
// Application.persistentDataPath (on Save and on Application.Quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        public const string FileName = "PlayerPrefs.txt";

        static Dictionary<string, object> s_values;
        static string s_loadedFrom;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                // The values are reloaded from the file whenever Application.persistentDataPath
                // changes, and any unsaved changes to the earlier set are dropped. Unity's prefs
                // do not depend on that path.
                if (s_values == null || s_loadedFrom != file)
                {
                    s_values = Read(file);
                    s_loadedFrom = file;
                }
                return s_values;
            }
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        internal static void Reset()
        {
            s_values = null;
            s_loadedFrom = null;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>Writes every key to the file: one line each, "type key value", key and value base64.</summary>
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type;
                string text;
                if (kv.Value is int i)
                {
                    type = "i";
                    text = i.ToString(CultureInfo.InvariantCulture);
                }
                else if (kv.Value is float f)
                {
                    type = "f";
                    text = f.ToString("R", CultureInfo.InvariantCulture);
                }
                else
                {
                    type = "s";
                    text = (string)kv.Value;
                }
                sb.Append(type).Append(' ').Append(Encode(kv.Key)).Append(' ').Append(Encode(text)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static Dictionary<string, object> Read(string file)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(file))
            {
                return values;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(' ');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Decode(parts[1]);
                string text = Decode(parts[2]);
                switch (parts[0])
                {
                    case "i":
                        values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case "f":
                        values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    default:
                        values[key] = text;
                        break;
                }
            }
            return values;
        }

        static string Encode(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        }

        static string Decode(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }
    }
}
