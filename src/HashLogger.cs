/*
 * Logs a player in at startup, except in the scene_tuto_micro scene. A non-empty Hash with
 * DontLookInLoginInfos set is used with Login as is. Otherwise the first LoginInfos entry whose
 * name matches Login, ignoring case, supplies the name and hash, and with no match nothing
 * happens. The pair goes to PlayerPrefs, then a one-second fade to black leads into loading
 * CreationMap.
 */
using System;
using UnityEngine;
using System.Collections;

public class HashLogger : MonoBehaviour
{
	[Serializable]
	public class LoginInformations
	{
	    public string Name;
	    public string Hash;
		public string BaseInfo;
	}

	public string Login;
	public bool DontLookInLoginInfos;
	public LoginInformations[] LoginInfos;
	public LoginInformations[] LoginInfosProd;
	public string Hash = String.Empty;

	void Start()
	{
	    if (Application.loadedLevelName == "scene_tuto_micro")
	               return;

	    if (!String.IsNullOrEmpty(Hash) && DontLookInLoginInfos) {
		    LoginPlayer(Login, Hash);
		    return;
	    }

		string log = Login.ToLower();
	    foreach (var info in LoginInfos)
	    {
	    	if (log == info.Name.ToLower())
	    	{
				LoginPlayer(info.Name, info.Hash);
				return;
	    	}
	    }
	}

	private void LoginPlayer(string login, string hash)
    {
        PlayerPrefs.SetString("Login", login);
        PlayerPrefs.SetString("Hash", hash);
        StartCoroutine(ChangeLevel());
	}

	private IEnumerator ChangeLevel()
	{
		CameraFade.StartAlphaFade( Color.black, false, 1f, 0, null );
		yield return new WaitForSeconds(1f);

		Analytics.Instance.StartLoadingScreen( Analytics.LoadingScreenType.StartToCreation);
		LoadingScreen.LoadLevel("CreationMap");
	}
}
