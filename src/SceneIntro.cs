/*
 * Drives the title screen. Awake treats the player as not logged when the pseudo or hash is
 * missing, and then sends them to the "Video" scene after a local fake attack is set up. Otherwise
 * the first Update preloads the next scene. Either path ends in InitiliseModifierCoroutine, which
 * waits for textures, shows the UI and marks the preload and the animation done. After Start is
 * clicked, Update plays the out jingle and either loads the tutorial scene or activates the
 * preloaded one. Facebook and GPG login events update the buttons, and OnDestroy unsubscribes
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneIntro : MonoBehaviour {
    public SceneManager sceneLoader;
	public GameObject UIRoot;
	public List<GameObject> LoadingWheels;

	/// <summary>
	/// Becomes true partway through InitiliseModifierCoroutine, once textures are done.
	/// </summary>
	public bool Preload {
		get { return m_preloadFinished; }
	}

	public GameObject LoadingRoot;
	public GameObject ToolTips;
	public GameObject ToolTipTimer;
	public GameObject TextureModifier;
	public GameObject ButtonFacebook;
	public GameObject ButtonFacebookLoggedIn;
	public UIButton ButtonGPGLoggedIn;

	private float m_lastLoadingChange;
	private int m_currentIndex;
	private float m_lastLoadingText;
	private int m_currentIndexText;
	private UILabel m_toolTipsText;
	/// <summary>
	/// These flags form Update's state: m_preloaded makes the preload start once, and
	/// m_changeSceneStarted makes the exit run once.
	/// </summary>
	private bool m_startClicked;
	private bool m_preloaded;
	private bool m_preloadFinished;
	private bool m_notLoggedVersion;
	private bool m_animationEnded;
	private bool m_changeSceneStarted;

	private List<string> Tips = new List<string>() {
		"Tip_14",
		"Tip_15",
        "Tip_16"
	};

	private string m_nextLevelToLoad = "CreationMap";

	private void Awake() {
		m_toolTipsText = ToolTips.GetComponentInChildren<UILabel>();
		ToolTips.SetActive(false);
		SkinMacroBuilder.Reversed = false;

        m_notLoggedVersion = false;
        VerifyLoggedPlayer();

        if (m_notLoggedVersion) {
            m_nextLevelToLoad = "Video";
            NetworkWrapper.Instance.PreCreatePlayer();
		}

        SceneManager.ForcedAwake = false;

		FacebookManager.OnLoginComplete += FacebookManager_OnLoginComplete;
		
		GPGManager.OnLoginComplete += OnGPGLoggedin;

		// Handles the already-authenticated case directly, in addition to the subscription above.
		if(GPGManager.Authenticated)
			OnGPGLoggedin();

	}

    private void VerifyLoggedPlayer() {
        m_notLoggedVersion = false;
        // Not logged when the pseudo is empty, the hash is empty, or the hash is the literal text
        // "null"; a hash "null" with a valid pseudo still counts as not logged.
        m_notLoggedVersion |= string.IsNullOrEmpty(GameTools.GetPlayerPseudo())
            || string.IsNullOrEmpty(GameTools.GetPlayerHash())
            || GameTools.GetPlayerHash() == "null";

        UnityEngine.Debug.Log("LOGGED version : " + m_notLoggedVersion);
    }

	void OnGPGLoggedin()
	{
		StartCoroutine(DisableGPGButton());
	}

	IEnumerator DisableGPGButton()
	{
		yield return new WaitForSeconds(1);
		ButtonGPGLoggedIn.enabled = false;
	}

	void SetGPGPhoto()
	{
		if(ButtonGPGLoggedIn == null)
			return;

		ButtonGPGLoggedIn.GetComponent<UITexture>().mainTexture  = GPGManager.GetPortrait();
	}


	private void FacebookManager_OnLoginComplete()
	{
		if(FB.IsLoggedIn)
		{
			StartCoroutine(SetFacebookPhoto());		
		}
	}

	private void Update() {
		// Once the exit has begun, Update skips everything, including the quit check at the end.
		if(m_changeSceneStarted)
			return;
		
		if(m_preloaded) {	
			if(!m_animationEnded)
				return;

			// A click that comes before the preload finishes is kept in m_startClicked and acted
			// on later, once both flags are set.
			if(m_startClicked && m_preloadFinished) {
				m_changeSceneStarted = true;
				AudioController.Play("Mus_Jingle_MenuOut_Title_Start");

                if(!FB.IsLoggedIn) {                    
                }
				
				if(m_notLoggedVersion) {
					StartCoroutine(LoadTuto());
				}
				else {
					StartCoroutine(ChangeScene());
				}
			}
		} else {
            // Logged players preload the next scene with StartAnimationCallback as its callback.
            // Others build the fake opponent from a Resources replay, and ExecuteAttack calls the
            // callback directly.
            if (!m_notLoggedVersion) sceneLoader.LoadScene(m_nextLevelToLoad, StartAnimationCallback);
            else {
                TextAsset textasset = Resources.Load("FakePlayer/FakePlayerReceivedDef") as TextAsset;
			    string replay = textasset.text;
                NetworkPlayer player = new NetworkPlayer("Captain-Pink", replay);
                GameTools.EnemyColor = player.Color;
                ExecuteAttack(player);
            }
			// Set after both branches, so this block runs only on the first Update.
			m_preloaded = true;
		}

		LevelCreation.CheckApplicationQuit();
	}

	private IEnumerator ChangeScene() {
		yield return StartCoroutine(DisableAnimation());
		yield return new WaitForSeconds(1f);		
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		SceneManager.ForcedAwake = true;

		Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.StartToCreation);
		sceneLoader.ActiveLoadedScene(m_nextLevelToLoad);
	}

	/// <summary>
	/// Stops the Animator and fades the Start button out after a 0.15 s delay with a bounce. It
	/// optionally slides the tooltips up 100 units, then hides Start. This takes about 0.7 s with
	/// text and 0.3 s without.
	/// </summary>
	private IEnumerator DisableAnimation(bool showText = true) {
		UIRoot.GetComponent<Animator>().enabled = false;
		GameObject start = UIRoot.transform.FindChild("Start").gameObject;
		
		Vector3 initialToolTipsPosition = ToolTips.transform.localPosition;
		Vector3 toolTipsFromPosition = new Vector3(initialToolTipsPosition.x, initialToolTipsPosition.y - 100, 0);
		
		TweenAlpha.Begin(start, 0.15f, 0).ignoreTimeScale = false;
		
		TweenAlpha alpha = start.GetComponent<TweenAlpha>();
		alpha.ignoreTimeScale = false;
		alpha.delay = 0.15f;

		Analytics.Instance.ClickStart();

		GenericTool.TweenBumpBounce(start, alpha.duration, 1.0f, 0.9f);

		if(showText) {
			yield return new WaitForSeconds(0.1f);
	
			ToolTips.SetActive(true);
			
			ToolTips.transform.localPosition = toolTipsFromPosition;
			TweenPosition posTween = TweenPosition.Begin(ToolTips, 0.3f, initialToolTipsPosition);			
			posTween.ignoreTimeScale = false;
			posTween.from = toolTipsFromPosition;
			
			// Makes the slide overshoot to 1.25 at 60% of its time and undershoot to 0.9 at 90%.
			posTween.animationCurve.AddKey(0.6f, 1.25f);
			posTween.animationCurve.AddKey(0.9f, 0.90f);
			
			StartCoroutine(ToolTipsCoroutine());
			
			yield return new WaitForSeconds(0.3f);
		}
		
		yield return new WaitForSeconds(0.3f);
		
		start.SetActive(false);
	}

	private IEnumerator ToolTipsCoroutine() {
		// Loops until the coroutine is stopped or the object is destroyed. The timer scale flips
		// between 1.5 (even index) and 1.0 (odd) every 0.1 s of real time.
		while(true) {
			if(Time.realtimeSinceStartup - m_lastLoadingChange > 0.1f) {
				m_lastLoadingChange = Time.realtimeSinceStartup;
				m_currentIndex ++;
				float scale = m_currentIndex % 2 != 1 ? 1.5f : 1.0f;
				ToolTipTimer.transform.localScale = Vector3.one * scale;
			}
			
			if(Time.realtimeSinceStartup - m_lastLoadingText > 1.5f) {
				m_lastLoadingText = Time.realtimeSinceStartup;
				m_currentIndexText ++;

				// Every 1.5 s a random tip key is picked by scaling Random.value by the list size,
				// e.g. 0.5 × 3 = 1.5, which truncates to index 1.
				m_toolTipsText.text = Tips[(int)(UnityEngine.Random.value * Tips.Count)];
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// The tutorial path skips the tooltips, fades to black over 0.5 s, waits 2 s, then hides the
	/// UI and loads the next level.
	/// </summary>
	private IEnumerator LoadTuto() {
		yield return StartCoroutine(DisableAnimation(false));
		
		SceneManager.ForcedAwake = true;

		CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0.0f);

		yield return new WaitForSeconds(2f);

		UIRoot.SetActive(false);
		Application.LoadLevel(m_nextLevelToLoad);
	}

	private void StartAnimationCallback() {
		StartCoroutine(InitiliseModifierCoroutine());
	}

	public IEnumerator InitiliseModifierCoroutine() {
		TextureModifier.SetActive(true);
		// Polls every 0.1 s until the texture work reports done.
		while(!TexturesModifier.IsDone)
		{
			yield return new WaitForSeconds(0.1F);
		}

		var root = GameObject.Find("RootVersus");
		if (root!=null)
			Destroy(root);
		
		// Lets a Start click be accepted. Update still waits for m_animationEnded, which is set
		// about 1.7 s later.
		m_preloadFinished = true;

        if (FB.IsLoggedIn)
		    yield return StartCoroutine(SetFacebookPhoto());
		
		yield return new WaitForSeconds(0.7f);
		
		UIRoot.SetActive(true);
		
		StartCoroutine(PlaySound());
		
		yield return new WaitForSeconds(1f);
		
		m_animationEnded = true;
	}

	private IEnumerator SetFacebookPhoto() {
		// Polls the picture download every 0.1 s, then waits one more frame. It stops if the
		// logged-in button is gone.
		WWW www = new WWW(FacebookManager.MyPictureURL);
		while (!www.isDone)
		{
			yield return new WaitForSeconds(0.1F);
		}

        yield return null;

		if(ButtonFacebookLoggedIn == null)
		{
			yield break;
		}

		UITexture texture = ButtonFacebookLoggedIn.GetComponent<UITexture>();
		// A small placeholder; LoadImageIntoTexture resizes it to the downloaded image.
		Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT5, false);
		www.LoadImageIntoTexture(tex);
		texture.mainTexture = tex;
	}

	private IEnumerator PlaySound() {
		yield return new WaitForSeconds(0f);

		AudioController.PlayMusic("Mus_Jingle_MenuOut_Title_Intro");
	}

	/// <summary>
	/// Stores the opponent in LevelAttack's statics and then shows the title UI directly, without a
	/// scene preload.
	/// </summary>
	private void ExecuteAttack(NetworkPlayer enemy) {
		LevelAttack.PlayerToAttack = enemy;
		LevelAttack.StartNewAttack();

        StartAnimationCallback();
	}

	private void PreloadNextLevel() {
		sceneLoader.LoadScene(m_nextLevelToLoad, StartAnimationCallback);
	}
	
	public void FacebookLogin() {
		// Acts as a toggle: if the logged-in button is showing, it logs out and swaps the buttons;
		// otherwise it starts a login, whose result arrives through
		// FacebookManager_OnLoginComplete.
		if(ButtonFacebookLoggedIn.activeSelf) {
			FB.Logout();
			ButtonFacebookLoggedIn.SetActive(false);
			ButtonFacebook.SetActive(true);
		} else {
			FacebookManager.Login();
		}
	}

	public void GPGLogin()
	{
		GPGManager.Login();
	}

	public void StartClicked() {
        
		// Only records the click; Update performs the transition once loading and the animation
		// are done.
		m_startClicked = true;
	}

	private void OnDestroy() {
		// The events are static, so unsubscribing keeps them from calling into a destroyed screen.
		FacebookManager.OnLoginComplete -= FacebookManager_OnLoginComplete;
		GPGManager.OnLoginComplete -= OnGPGLoggedin;
	}
}
