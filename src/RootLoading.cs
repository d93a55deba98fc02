using UnityEngine;

/// <summary>
/// Root of the loading screen shown while a level loads: it is kept through the load and removed
/// once the new level is there.
/// </summary>
public class RootLoading : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void OnLevelWasLoaded(int level)
    {
        Destroy(gameObject);
    }
}
