// Stand-in for Audio Toolkit (audio device): SingletonMonoBehaviour<T>, the one instance of a component type.
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    /// <summary>The one instance: the one in the scene, or a new one on a new game object named after T.</summary>
    public static T Instance
    {
        get
        {
            if (!DoesInstanceExist())
            {
                s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return s_instance;
        }
    }

    /// <summary>True when an instance is in the scene; none is created.</summary>
    public static bool DoesInstanceExist()
    {
        if (s_instance == null)
        {
            s_instance = (T)Object.FindObjectOfType(typeof(T));
        }
        return s_instance != null;
    }
}
