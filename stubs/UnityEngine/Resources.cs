// Stand-in for UnityEngine (engine core): Resources - TextAssets from the repository's resources/ folder by path
// (without extension), prefabs from resources/<path>.prefab (PrefabFile); any other asset is a blank placeholder
// of the asked type, named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Load normalises the path, returns an asset cached for that path and type, and otherwise
    /// builds one in Create from a prefab file, a file read as a TextAsset, or a blank object.
    /// FindFile locates files under FolderPath, matching exact case before any case.
    /// </summary>
    public static class Resources
    {
        /// <summary>Environment variable that points at the resources folder.</summary>
        public const string ResourcesPathVariable = "GAME_RESOURCES_PATH";

        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
        static readonly List<ResourceRequest> s_requests = new List<ResourceRequest>();
        static string s_folder;

        internal static void Reset()
        {
            s_cache.Clear();
            s_requests.Clear();
            s_folder = null;
        }

        /// <summary>The resources folder: GAME_RESOURCES_PATH, else resources/ beside Game.sln above the program.</summary>
        public static string FolderPath
        {
            get
            {
                string fromEnv = Environment.GetEnvironmentVariable(ResourcesPathVariable);
                if (!string.IsNullOrEmpty(fromEnv))
                {
                    return fromEnv;
                }
                if (s_folder == null)
                {
                    for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    {
                        if (File.Exists(Path.Combine(d.FullName, "Game.sln")))
                        {
                            s_folder = Path.Combine(d.FullName, "resources");
                            break;
                        }
                    }
                }
                return s_folder;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // An empty path names no asset: nothing is loaded, as in Unity.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            string key = path.Replace('\\', '/').Trim('/');
            if (s_cache.TryGetValue((key, type), out Object cached) && cached)
            {
                return cached;
            }
            Object asset = Create(key, type);
            if (!ReferenceEquals(asset, null))
            {
                s_cache[(key, type)] = asset;
            }
            return asset;
        }

        static Object Create(string path, Type type)
        {
            string assetName = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string prefab = FindFile(path + ".prefab");
                if (prefab != null)
                {
                    GameObject root = PrefabFile.Build(assetName, prefab);
                    return typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : root;
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null)
                {
                    return new TextAsset(assetName, File.ReadAllBytes(file));
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            // Where Unity gives null for a missing asset, a GameObject or Component request here
            // still yields a fresh object.
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return new GameObject(assetName, true);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type == typeof(Transform))
                {
                    return type == typeof(Transform) ? new GameObject(assetName, true).transform : null;
                }
                GameObject holder = new GameObject(assetName, true);
                return holder.AddComponent(type);
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;
            }
            try
            {
                Object o = EngineLoop.CreateInstance(type);
                o.m_name = assetName;
                return o;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The file at resources/path with any extension (or none); exact case first, then any case.</summary>
        static string FindFile(string path)
        {
            string root = FolderPath;
            if (root == null || !Directory.Exists(root))
            {
                return null;
            }
            string full = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                dir = FindDirectoryIgnoringCase(root, Path.GetDirectoryName(path.Replace('/', Path.DirectorySeparatorChar)));
                if (dir == null)
                {
                    return null;
                }
            }
            string caseless = null;
            foreach (string f in Directory.GetFiles(dir))
            {
                string fileName = Path.GetFileName(f);
                if (fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) || (fileName.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) && !name.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                string stem = Path.GetFileNameWithoutExtension(f);
                if (stem == name || fileName == name)
                {
                    return f;
                }
                if (caseless == null && (string.Equals(stem, name, StringComparison.OrdinalIgnoreCase) || string.Equals(fileName, name, StringComparison.OrdinalIgnoreCase)))
                {
                    caseless = f;
                }
            }
            return caseless;
        }

        static string FindDirectoryIgnoringCase(string root, string relative)
        {
            string current = root;
            if (string.IsNullOrEmpty(relative))
            {
                return current;
            }
            foreach (string part in relative.Split(Path.DirectorySeparatorChar))
            {
                string next = null;
                foreach (string d in Directory.GetDirectories(current))
                {
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
                    {
                        next = d;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        /// <summary>The asset is ready at the start of the next frame.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            // The asset is loaded at once, and CompleteRequests only marks the request done,
            // whereas Unity loads in the background.
            request.m_asset = Load(path, type);
            s_requests.Add(request);
            return request;
        }

        internal static void CompleteRequests()
        {
            foreach (ResourceRequest r in s_requests)
            {
                r.m_progress = 1f;
                r.m_isDone = true;
            }
            s_requests.Clear();
        }

        /// <summary>
        /// Frees nothing and returns an operation already done, unlike Unity, which releases
        /// unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_progress = 1f;
            op.m_isDone = true;
            return op;
        }

        /// <summary>
        /// Empty body: the asset stays loaded and in the cache, unlike Unity, which unloads it from
        /// memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
