/*
 * On click, deletes the player for the stored login on the server, then clears all PlayerPrefs and
 * loads Splash whatever the reply.
 */
using UnityEngine;

public class DeleteProfilButton : MonoBehaviour 
{
    void OnClick()
    {
        NetworkWrapper.Instance.DeletePlayer(PlayerPrefs.GetString("Login"), PlayerDeleted);
    }

    void PlayerDeleted(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode result)
    {
        Debug.LogError("PlayerDeleted");
        PlayerPrefs.DeleteAll();
        Application.LoadLevel("Splash");
    }
}
