using UnityEngine;

/// <summary>
/// Switch of the offline version, in which NetworkWrapper.Instance is a NetworkWrapperOffline
/// and no server is reached. The account made offline is kept in PlayerPrefs.
/// </summary>
public static class OfflineVersion
{
    private const string UserNameKey = "OfflineUserName";
    private const string HashKey = "OfflineHash";

    /// <summary>
    /// Chosen at start, before the first use of NetworkWrapper.Instance.
    /// </summary>
    public static bool IsOffline = false;

    public static string UserName
    {
        get { return PlayerPrefs.GetString(UserNameKey); }
        set
        {
            PlayerPrefs.SetString(UserNameKey, value);
            PlayerPrefs.Save();
        }
    }

    public static string Hash
    {
        get { return PlayerPrefs.GetString(HashKey); }
        set
        {
            PlayerPrefs.SetString(HashKey, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The name of the offline account, empty when none was made.
    /// </summary>
    public static string GetLogin()
    {
        return UserName.Trim();
    }

    /// <summary>
    /// Forgets the offline account, so the next start asks for a new name.
    /// </summary>
    public static void Reset()
    {
        PlayerPrefs.DeleteKey(UserNameKey);
        PlayerPrefs.DeleteKey(HashKey);
        PlayerPrefs.DeleteKey("Login");
        PlayerPrefs.DeleteKey("Hash");
        PlayerPrefs.Save();
    }
}
