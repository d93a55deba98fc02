/*
 * Keeps a single persistent instance that registers a Google Play Games leaderboard provider with
 * the assigned SocialManager.
 */
using UnityEngine;
public class TWGPGManager : MonoBehaviour 
{
    public static TWGPGManager Instance;

    public SocialManager   SocialRoot;

    readonly TWGooglePlayGamesLeaderboard _twGooglePlayGamesLeaderboard = new TWGooglePlayGamesLeaderboard();

    void OnDestroy()
    {
        // Only the live instance clears the static reference, so a destroyed duplicate leaves it
        // in place.
        if(Instance == this)
            Instance = null;
    }

    void Awake() 
    {
        // A later copy destroys its own object before registering, so only the first instance
        // registers a provider.
        if(Instance != null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(Instance.gameObject);

        SocialRoot.RegisterProvider(_twGooglePlayGamesLeaderboard);

    }
}
