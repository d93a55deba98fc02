/*
 * Runs the startup splash: Awake sets up services, keeps itself and UIRoot alive across scene
 * loads, and starts a coroutine. That coroutine requests the server status and fades in, then
 * waits until the status callback moves the status off Pending. On maintenance it shows a message
 * object; otherwise it loads the scene matching the screen ratio, activates it, waits for the
 * intro to preload, fades out, and destroys itself and UIRoot.
 */
using UnityEngine;
using System.Collections;
using System;
using SimpleJSON;

public class SplashScene : MonoBehaviour {

    public string Scene4_3;
    public string Scene16_9;
    public string Scene16_10;
    public GameObject UIRoot;
    public Camera SplashCamera;

    private AsyncOperation  m_loading;

    private bool m_pingOK;

    private ServerStatus m_serverStatus;

    string m_message;

    /// <summary>
    /// Pending is the enum's default value, so the status field starts there until
    /// ServerStatusChecked writes another state.
    /// </summary>
    private enum ServerStatus {
        Pending,
        NoConnection,
        Ok,
        Maintenance
    }



    public void Awake()
    {
        Time.timeScale = 1.0f;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        
        NetworkWrapper.Instance.Ping(PingReturn);

        GameTools.Player = null;
        LevelCreation.ShowFade = false;

        AdManager.Instance.InitializeAdProviders();

        // Both objects survive the scene switch, so the splash stays visible until the coroutine
        // destroys them after the intro has preloaded.
        DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(UIRoot);


        StartCoroutine(Animation());

        Debug.Log("CURRENT LOGIN : " + GameTools.GetPlayerPseudo());
        if (!string.IsNullOrEmpty(GameTools.GetPlayerPseudo())) {
            Debug.Log("Connect player");
            NetworkWrapper.Instance.ConnectPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash());
        }



        FacebookManager.Initialize();
		GPGAutoConnect ();



        // Random.value lies in [0,1], so the truncating cast gives 0 to 4, and 5 only when the
        // value is exactly 1.
        GlobalsVariables.DefeatCountConsecutif = (int)(UnityEngine.Random.value * 5);
    }

	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	public void GPGConnect()
	{
		
		GPGManager.Initialize(false);

		GPGManager.OnLoginComplete += () =>
		{
			TWGooglePlayGamesSuccess.Initialize();
		};
		
		GPGManager.Login();
		
	}
	
	/// <summary>
	/// Calls to this method are compiled in only when UNITY_ANDROID is defined; a saved
	/// GPGAutoLoginUnactivated of 1 stops it after initialization, before login.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_ANDROID")]  	
	static void GPGAutoConnect()
	{
		GPGManager.Initialize(false);

		bool autoLoginOff = PlayerPrefs.GetInt("GPGAutoLoginUnactivated") == 1;
		
		if (autoLoginOff)
			return;

		GPGManager.OnLoginComplete += () =>
		{
			TWGooglePlayGamesSuccess.Initialize();
		};
		
		GPGManager.Login();
	}

    void PingReturn(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node) {

        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error) {
        } else {
            m_pingOK = true;
        }
    }

    void ServerStatusChecked(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode status) {

        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error) {
            m_serverStatus = ServerStatus.NoConnection;
        } else if (status != null && status["status"].AsInt == 1) {
            m_serverStatus = ServerStatus.Maintenance;

            JSONNode desc = status["description"];
			string lang = !PlayerPrefs.HasKey("Lang")? GameTools.GetLangExtensionShop().ToLower() : PlayerPrefs.GetString("Lang").ToLower();
            string loca = desc.ChildrenDict.ContainsKey(lang) ? lang : "en";
            m_message = (string)desc[loca];
        } else {
            m_serverStatus = ServerStatus.Ok;
        }
    }


    IEnumerator Animation()
    {
        NetworkWrapper.Instance.CheckServerStatus(ServerStatusChecked);


        CameraFade.StartAlphaFade(Color.black, true, 2f, 0f, null);
        // The fade and the status request run at the same time; the status is checked only after
        // the two-second fade ends.
        yield return new WaitForSeconds(2);

        while (m_serverStatus == ServerStatus.Pending) {
            yield return new WaitForSeconds(0.1f);
        }

        if (m_serverStatus == ServerStatus.Maintenance) {
            CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0, null);
            yield return new WaitForSeconds(0.5f);
            CameraFade.StartAlphaFade(Color.black, true, 0.5f, 0f, null);
            GameObject g = GameObjectExtension.Instantiate("ServerMaintenance", new Vector3(-5000, 5000, 0), Quaternion.identity);
            g.GetComponent<ServerMaintenance>().Init(m_message);
        } else {
            LoadScene();

            // While allowSceneActivation is false, loading stops at a progress of 0.9, so this
            // loop waits for the load to finish before the scene is activated.
            while (m_loading.progress < 0.9f) {
                yield return new WaitForSeconds(0.1f);
            }

            m_loading.allowSceneActivation = true;

            while (m_loading.progress < 1f) {
                yield return new WaitForSeconds(0.1f);
            }


            GameObject introAnimRoot = GameObject.Find("IntroAnimRoot");
            SceneIntro sceneIntro = introAnimRoot.transform.Find("Code").GetComponent<SceneIntro>();

            // Fading out waits until the loaded scene's SceneIntro reports Preload.
            while (!sceneIntro.Preload) {
                yield return new WaitForSeconds(0.1f);
            }

            CameraFade.StartAlphaFade(Color.black, false, 1, 0f, null);
            yield return new WaitForSeconds(0.6f);

            SplashCamera.enabled = false;
            CameraFade.StartAlphaFade(Color.black, true, 0.1f, 0f, null);
            Destroy(UIRoot);
            Destroy(gameObject);
        }
    }

    private void LoadScene()
    {
        // Any ratio other than the three checked keeps the 16:9 scene.
        string toLoad = Scene16_9;
        SCREEN_RATIO ratio = GameTools.GetScreenRation();
        if (ratio == SCREEN_RATIO.RATIO_4_3) {
            toLoad = Scene4_3;
        }
        if (ratio == SCREEN_RATIO.RATIO_16_10) {
            toLoad = Scene16_10;
        }
        if (ratio == SCREEN_RATIO.RATIO_16_9) {
            toLoad = Scene16_9;
        }

        m_loading = Application.LoadLevelAsync(toLoad);
        m_loading.allowSceneActivation = false;
    }

}
