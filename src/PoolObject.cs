using System;
using UnityEngine;

/// <summary>
/// Marks a prefab whose instances PoolManager recycles. Spawned is raised each time the object is
/// taken from the pool, Despawned each time it goes back.
/// </summary>
public class PoolObject : MonoBehaviour
{
    public event EventHandler Spawned;
    public event EventHandler Despawned;

    /// <summary>
    /// The prefab this object was made from; set by PoolManager.
    /// </summary>
    [HideInInspector]
    public GameObject Prefab;

    /// <summary>
    /// Gives the object back to its pool, or destroys it when no pool took it.
    /// </summary>
    public void Despawn()
    {
        if (PoolManager.Instance != null && Prefab != null)
        {
            PoolManager.Instance.Despawn(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    internal void OnSpawned()
    {
        if (Spawned != null)
        {
            Spawned(this, EventArgs.Empty);
        }
    }

    internal void OnDespawned()
    {
        if (Despawned != null)
        {
            Despawned(this, EventArgs.Empty);
        }
    }
}
