/*
 * Starts the move from the creation scene to ColorWarSelection. StartTransition acts only in the
 * Normal creation state, and it can show a no-more-keys prompt instead of playing. Play records
 * state, switches the music and disables this button. PrepareLoading then screenshots the frame
 * onto FakeTexture, keeps the ColorWar root and the screenshot alive across the load, and starts
 * an async load. WaitForLoading, running on that surviving root, shrinks and fades the screenshot
 * and the hex transition while the colour-war container scales into view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonLaunchColorWar : MonoBehaviour
{
    private readonly System.Action NoAction = () => {};

    /// <summary>
    /// PrepareLoading sets this before it starts WaitForLoading, which yields on it.
    /// </summary>
    private AsyncOperation m_asyncOperation;

    public void StartTransition()
    {
        if (LevelCreation.Instance.State != LevelCreation.LevelCreationState.Normal)
        {
            return;
        }

        // A key count of zero or less leads to the prompt only when an ad manager exists and
        // reports an ad. Otherwise play goes ahead whatever the key count.
        if (GameTools.Player.Keys <= 0 && AdManager.Instance != null && AdManager.Instance.IsAdAvailable())
        {
            GameObject o = Instantiate(Resources.Load("Shop/NoMoreKeys"), new Vector3(3000f, 0, 0f), Quaternion.identity) as GameObject;
        }
        else
        {
            Play();
        }
    }

    void YesAction()
    {
        Play();
    }

    public void Play()
    {
        SuccesManager.Instance.PushToDataBase(false);
        LevelCreation.Instance.SkipPlayerRewardCollection();
        ScoringLevel.IsRevenge = false;

        AudioController.Play("Gui_Click_Gen");

        TutoMacroManager.WaitPlayerInput = false;
        CreationCameraUpdater.DisableCamera = true;
        MusicsManager.Instance.PlaySecondaryMusic();

        StartCoroutine(PrepareLoading());

        collider.enabled = false;

        Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.CreationToColorMap);
    }

    private System.Collections.IEnumerator PrepareLoading()
    {
        ColorwarContainer.GetColorWarState();
        ColorWarScene.SearchPlayers();

        GenericTool.TweenBumpButton(this.gameObject);
        yield return new WaitForSeconds(0.2f);

        // ReadPixels must run after the frame has been rendered, so the capture waits for end of
        // frame.
        yield return new WaitForEndOfFrame();
        Texture2D backgroundTexture = CaptureScreen();

        UIRoot frontRoot = GameObject.Find("Root_ColorWar").GetComponent<UIRoot>();

        UITexture backgroundTextureUI = GameObject.Find("FakeTexture").GetComponent<UITexture>();
        backgroundTextureUI.enabled = true;
        backgroundTextureUI.alpha = 1f;
        backgroundTextureUI.mainTexture = backgroundTexture;
        backgroundTextureUI.height = frontRoot.manualHeight;
        // The width keeps the root camera's aspect: manualHeight 640 with aspect 1.5 gives 960.
        backgroundTextureUI.width = (int)(frontRoot.manualHeight * frontRoot.GetComponentInChildren<Camera>().aspect);

        GameObject.Find("Root_Front").SetActive(false);

        // Both survive the scene load, so the screenshot can cover the switch and frontRoot can
        // keep running WaitForLoading.
        DontDestroyOnLoad(frontRoot.gameObject);
        DontDestroyOnLoad(backgroundTexture);

        m_asyncOperation = Application.LoadLevelAsync("ColorWarSelection");
        // The coroutine is started on frontRoot because this object is not kept across the load.
        frontRoot.StartCoroutine(WaitForLoading());
    }

    private System.Collections.IEnumerator WaitForLoading()
    {
        yield return m_asyncOperation;

        yield return new WaitForSeconds(0.05f);

        ColorWarScene.Instance.TransitionHexaParent.SetActive(true);
        ColorWarScene.Instance.ContainerColorWar.transform.localScale = Vector3.one * 38f;
        TweenScale.Begin(ColorWarScene.Instance.TransitionHexaParent, 0.5f, Vector3.zero);

        GameObject texture = GameObject.Find("FakeTexture");
        TweenScale.Begin(texture, 0.5f, Vector3.zero);
        TweenColor.Begin(texture, 0.4f, Color.black);
        TweenAlpha.Begin(texture, 0.4f, 0f);
        UITexture[] textures = ColorWarScene.Instance.TransitionHexaParent.GetComponentsInChildren<UITexture>();
        for (int i = 0; i < textures.Length; i++)
        {
            UITexture t = textures[i];
            TweenColor.Begin(t.gameObject, 0.4f, Color.black);
            TweenAlpha.Begin(t.gameObject, 0.4f, 0f);
        }

        yield return new WaitForSeconds(0.25f);

        GameObject colorWarContainer = GameObject.Find("ColorWarContainer");
        TweenScale container = TweenScale.Begin(colorWarContainer, 0.6f, Vector3.one);
        // The added keys shape the tween curve into a slight overshoot to 1.001 and a dip to 0.998
        // before it settles.
        container.animationCurve.AddKey(0.6f, 1.001f);
        container.animationCurve.AddKey(0.61f, 1.001f);
        container.animationCurve.AddKey(0.7f, 0.998f);

        AudioController.Play("Gui_Macro_ColorSelect_Intro");

        Analytics.Instance.StopLoadingScreen();
    }

    private Texture2D CaptureScreen()
    {
        Texture2D backgroundTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false, true);
        backgroundTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        backgroundTexture.Apply();

        return backgroundTexture;
    }
}
