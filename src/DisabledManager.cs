using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns scene objects off and on again by name. An object turned off can no longer be found by
/// name in the scene, so every object handled is remembered here. Static helpers also run their
/// coroutines on it. The instance is the scene's one, or made on first use.
/// </summary>
public class DisabledManager : MonoBehaviour
{
    private static DisabledManager s_instance;

    private readonly Dictionary<string, GameObject> m_objects = new Dictionary<string, GameObject>();

    public static DisabledManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("DisabledManager").AddComponent<DisabledManager>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Turns the object off; nothing happens when there is no object of that name.
    /// </summary>
    public void DisableObject(string objectName)
    {
        GameObject go = GetObject(objectName);
        if (go != null)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Turns the object on and returns it, or returns null when there is no object of that name.
    /// </summary>
    public GameObject EnabledObject(string objectName)
    {
        GameObject go = GetObject(objectName);
        if (go != null)
        {
            go.SetActive(true);
        }
        return go;
    }

    private GameObject GetObject(string objectName)
    {
        GameObject go;
        if (m_objects.TryGetValue(objectName, out go) && go != null)
        {
            return go;
        }
        go = GameObject.Find(objectName);
        if (go != null)
        {
            m_objects[objectName] = go;
        }
        else
        {
            m_objects.Remove(objectName);
        }
        return go;
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
