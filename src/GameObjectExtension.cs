using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instantiates prefabs by resource path. Loaded prefabs are kept, so PreloadPrefab can load one
/// ahead of the frame that needs it.
/// </summary>
public static class GameObjectExtension
{
    private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Loads the prefab at path now so a later Instantiate does not stall.
    /// </summary>
    public static void PreloadPrefab(string path)
    {
        GetPrefab(path);
    }

    /// <summary>
    /// An instance of the prefab at path, where the prefab itself stands.
    /// </summary>
    public static GameObject Instantiate(string path)
    {
        GameObject prefab = GetPrefab(path);
        return Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation) as GameObject;
    }

    /// <summary>
    /// An instance of the prefab at path (also callable as "path".Instantiate(position, rotation)).
    /// </summary>
    public static GameObject Instantiate(this string path, Vector3 position, Quaternion rotation)
    {
        return Object.Instantiate(GetPrefab(path), position, rotation) as GameObject;
    }

    /// <summary>
    /// The object's component of type T, added if it has none yet (a pooled object keeps what an
    /// earlier use added).
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    private static GameObject GetPrefab(string path)
    {
        GameObject prefab;
        // A prefab destroyed with its scene compares equal to null and is loaded again.
        if (!s_prefabs.TryGetValue(path, out prefab) || prefab == null)
        {
            prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
            s_prefabs[path] = prefab;
        }
        return prefab;
    }
}
