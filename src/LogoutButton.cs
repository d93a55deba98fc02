/*
 * On click, logs the logout, clears SuccesManager data and all PlayerPrefs, then returns to the
 * Splash scene.
 */
using UnityEngine;

public class LogoutButton : MonoBehaviour
{
    public void OnClick()
    {
        Logger.LogError("LogoutButton", LogLevel.Error, "NONE");
        SuccesManager.Instance.ClearDatas();
        PlayerPrefs.DeleteAll();
        Application.LoadLevel("Splash");
    }
}
