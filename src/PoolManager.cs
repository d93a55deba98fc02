using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton recycling instances of prefabs that carry a PoolObject: a despawned instance is
/// deactivated and handed out again by the next Spawn of the same prefab. Prefabs without a
/// PoolObject, or spawns while no PoolManager exists, are plain instantiations.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager Instance;

    private readonly Dictionary<GameObject, Stack<PoolObject>> m_free = new Dictionary<GameObject, Stack<PoolObject>>();
    private readonly Dictionary<string, GameObject> m_prefabsByPath = new Dictionary<string, GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (Instance == null || prefab.GetComponent<PoolObject>() == null)
        {
            return Object.Instantiate(prefab, position, rotation) as GameObject;
        }
        return Instance.SpawnPooled(prefab, position, rotation);
    }

    /// <summary>
    /// Spawns the prefab at the resource path resourcePath.
    /// </summary>
    public static GameObject Spawn(string resourcePath, Vector3 position, Quaternion rotation)
    {
        GameObject prefab;
        if (Instance == null || !Instance.m_prefabsByPath.TryGetValue(resourcePath, out prefab) || prefab == null)
        {
            prefab = Resources.Load(resourcePath, typeof(GameObject)) as GameObject;
            if (Instance != null)
            {
                Instance.m_prefabsByPath[resourcePath] = prefab;
            }
        }
        return Spawn(prefab, position, rotation);
    }

    public void Despawn(PoolObject pooled)
    {
        pooled.gameObject.SetActive(false);
        pooled.OnDespawned();
        Stack<PoolObject> free;
        if (!m_free.TryGetValue(pooled.Prefab, out free))
        {
            free = new Stack<PoolObject>();
            m_free[pooled.Prefab] = free;
        }
        if (!free.Contains(pooled))
        {
            free.Push(pooled);
        }
    }

    /// <summary>
    /// Destroys every waiting instance and forgets the prefabs (before a level restarts).
    /// </summary>
    public void Clear()
    {
        foreach (Stack<PoolObject> free in m_free.Values)
        {
            foreach (PoolObject pooled in free)
            {
                if (pooled != null)
                {
                    Destroy(pooled.gameObject);
                }
            }
        }
        m_free.Clear();
        m_prefabsByPath.Clear();
    }

    private GameObject SpawnPooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        Stack<PoolObject> free;
        if (m_free.TryGetValue(prefab, out free))
        {
            while (free.Count > 0)
            {
                PoolObject pooled = free.Pop();
                // An instance destroyed by someone else while it waited is skipped.
                if (pooled == null)
                {
                    continue;
                }
                pooled.transform.position = position;
                pooled.transform.rotation = rotation;
                pooled.gameObject.SetActive(true);
                pooled.OnSpawned();
                return pooled.gameObject;
            }
        }

        GameObject instance = Object.Instantiate(prefab, position, rotation) as GameObject;
        PoolObject created = instance.GetComponent<PoolObject>();
        created.Prefab = prefab;
        created.OnSpawned();
        return instance;
    }
}
