/*
 * Drives the new-profile button. Each frame it reads the typed name from a label, checks the name
 * and the player colour, and enables the button only when both pass and no request is pending. A
 * click sends either an account creation or an account finalization request, and
 * PlayerCreateSucces handles the reply. On success it stores the login, hash and colour, then
 * swaps the account panel for a video panel where the player can watch an ad or skip it. Both
 * choices end in ChangeLevel, while errors re-enable the button and pass a translation key to the
 * Listener through SendMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreateNewProfilButton : MonoBehaviour 
{
    public GameObject Listener;
    public GameObject VideoParent;
    public GameObject CreateAcountParent;

    public UITexture SpriteColor;

    private TexturesModifier m_modifier = null;

    private UIButton m_button;
    private string m_name;

    /// <summary>
    /// Set while a request is pending. Update keeps the button disabled while it is true, and it is
    /// cleared on a connection error or a refused name.
    /// </summary>
    private  bool m_noDoubleClick = false;
    /// <summary>
    /// Guards WatchVideo and DontWatchVideo so only the first of them to be called does anything;
    /// it is never reset here.
    /// </summary>
    private bool m_videoClicked = false;

    void Start()
    {
        m_button = GetComponent<UIButton>();
    }

    public void OnClickButton()
    {
        AudioController.Play("Gui_Click_Gen");

        // Set before the request because Update recomputes isEnabled every frame and would
        // otherwise turn the button back on before the reply arrives.
        m_noDoubleClick = true;
        m_button.enabled = false;

        Analytics.Instance.EntersName();
        // When GetPlayerID returns 0 a new account is created; otherwise the existing one is
        // finalized. Both replies go to PlayerCreateSucces.
        if(GameTools.GetPlayerID() == 0)
        {
            NetworkWrapper.Instance.OldCreateAccount(m_name, ColorSelector.SelectedColorIndex, PlayerCreateSucces);
        }
        else
        {
            NetworkWrapper.Instance.FinalizeAccount(m_name, ColorSelector.SelectedColorIndex, PlayerCreateSucces);
        }
    }

    private void PlayerCreateSucces(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            if (Listener != null)
                Listener.SendMessage("NewProfileError", "Connection lost", SendMessageOptions.DontRequireReceiver);
            // On a connection failure, retries are cancelled and the button is restored so the
            // user can try again.
            state.CancelRetry = true;
            m_button.enabled = true;
            m_noDoubleClick = false;
            return;
        }

        string status = node["status"];
        // Status "0" is treated as success; any other value goes to the reason mapping below.
        if(status == "0")
        {
            AudioController.Play("Gui_Button_Fight");

            string hash = (string)node["security_hash"];
            PlayerPrefs.SetString("Login", m_name);

            // The hash is stored only on the create path; on the finalize path any earlier Hash
            // entry is left as it was.
            if (GameTools.GetPlayerID() == 0)
            {
                PlayerPrefs.SetString("Hash", hash);
            }
                

            if (FB.IsLoggedIn == true)
            {
                FacebookManager.CheckLinkedAccount();
            }

            AudioController.Stop("Amb_Wind01_Lp");

            Color color = ColorTool.GetColorFromIndex(ColorSelector.SelectedColorIndex);

            PlayerPrefsX.SetColor("PlayerColor", color);

			SpriteColor.color = color;

            // On success the account form is replaced by the video choice panel, which then gets a
            // scale bump.
            VideoParent.SetActive(true);
            CreateAcountParent.SetActive(false);

            GenericTool.TweenScaleBump(VideoParent, Vector3.one, 0.3f, 1.5f, 0.9f);
        }
        else
        {
            AudioController.Play("Gui_Wrong_Gen");

            m_noDoubleClick = false;
            m_button.enabled = true;
            string reason = (string)node["reason"];

            // Maps server reasons to translation keys for the Listener: a used or duplicate login,
            // or a missing reason, gives Login_3, LOGINBAN gives Login_10, LOGINBADFORMAT gives
            // Login_8, and anything else gives Login_5.
            if(reason == "LOGINUSED" || reason == "LOGINDUPLICATE" || reason == null)
            {
                if (Listener != null)
                    Listener.SendMessage("NewProfileError", "Login_3", SendMessageOptions.DontRequireReceiver);
            }
            else if(reason == "LOGINBAN")
            {
                if (Listener != null)
                    Listener.SendMessage("NewProfileError", "Login_10", SendMessageOptions.DontRequireReceiver);
            }
            else if (reason == "LOGINBADFORMAT")
            {
                if (Listener != null)
                    Listener.SendMessage("NewProfileError", "Login_8", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                if (Listener != null)
                    Listener.SendMessage("NewProfileError", "Login_5", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Ignores the reply and starts the ad coroutine.
    /// </summary>
    private void PlayerBoostGoldGiven(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        NetworkWrapper.Instance.StartCoroutine(PlayAd());
    }

    public void WatchVideo()
    {
        if (m_videoClicked)
            return;

        m_videoClicked = true;
        // The coroutine is hosted by NetworkWrapper's instance rather than by this component.
        NetworkWrapper.Instance.StartCoroutine(PlayAd());
    }

    private void AdEnd()
    {
        NetworkWrapper.Instance.StartCoroutine(ChangeLevel());
    }

    /// <summary>
    /// Grants 100 money whenever an ad reports completion, whatever the partner.
    /// </summary>
    private void AdFinished(string partner)
    {
        NetworkWrapper.Instance.UpdatePlayerMoney(100);
    }

    private IEnumerator PlayAd()
    {
        // Registers AdEnd, which leaves the scene, and AdFinished, which grants the reward, before
        // showing the ad. If no ad is available, the level changes at once and no reward is given.
        AdManager.Instance.InitEvents(null, AdEnd, AdFinished);

        if (AdManager.Instance.IsAdAvailable() == false)
        {
            Debug.LogError("Ad not available");
            NetworkWrapper.Instance.StartCoroutine(ChangeLevel());
        }
        else
        {
            AdManager.Instance.ShowVideoAd();
            yield return new WaitForSeconds(0.3f);
        }
    }

    public void DontWatchVideo()
    {
        if (m_videoClicked)
            return;

        m_videoClicked = true;
        NetworkWrapper.Instance.StartCoroutine(ChangeLevel());
    }

    /// <summary>
    /// On OK, stores the hash and login. In every case it then changes the level, so a failed fetch
    /// only logs an error.
    /// </summary>
    private void HashRecevied(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.OK)
        {
            PlayerPrefs.SetString("Hash", (string)node["value"]);
            PlayerPrefs.SetString("Login", m_name);
            StartCoroutine(ChangeLevel());
        }
        else
        {
            Debug.LogError("Can't get Player");
            StartCoroutine(ChangeLevel());
        }
    }

    /// <summary>
    /// Fades to black over one second and waits that second so the fade can finish. It then logs
    /// the loading-screen analytics event and loads CreationMap.
    /// </summary>
    IEnumerator ChangeLevel()
    {
        CameraFade.StartAlphaFade(Color.black, false, 1f, 0f, null);
        yield return new WaitForSeconds(1f);

        Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.StartToCreation);

        LoadingScreen.LoadLevel("CreationMap");
    }

    void Update()
    {

        // The name is read again from the label every frame, so OnClickButton sends whatever was
        // last typed.
        m_name = GameObject.Find("newLabelPseudo").GetComponent<UILabel>().text;

        bool isValid = IsNameValid(m_name);

        bool isColorOK = false;

        // The TexturesModifier lookup is retried every frame until the object is found, and the
        // result is then cached.
        if (m_modifier == null)
        {
            GameObject modifierObj = GameObject.Find("TexturesModifier");

            if (modifierObj != null)
            {
                m_modifier = modifierObj.GetComponent<TexturesModifier>();
            }
        }

        // When a modifier exists, the player colour must map to a known index (not -1). Without a
        // modifier, the colour is not checked.
        if (m_modifier != null)
        {
            isColorOK = !(ColorTool.GetColorIndex(GameTools.PlayerColor) == -1);
        }
        else
        {
            isColorOK = true;
        }

        // Example: a valid name and a known colour with no pending request give an enabled button;
        // the same inputs with m_noDoubleClick true give a disabled one.
        m_button.isEnabled = isValid && isColorOK && !m_noDoubleClick;
    }
    /// <summary>
    /// Offline mode accepts any name. Otherwise a name must be 2 to 13 characters long, contain no
    /// dot or space, and differ from the current translation of Login_6. For example, "a" fails on
    /// length, "bob.x" fails on the dot, and "bob" passes.
    /// </summary>
    public bool IsNameValid(string text)
    {
        if (OfflineVersion.IsOffline)
        {
            return true;
        }

        bool isValid = true;

        isValid &= text.Length > 1 && text.Length <= 13;
        isValid &= !text.Contains(".");
        isValid &= !text.Contains(" ");
        
        // The Login_6 comparison is skipped when no translation table is loaded.
        if (TranslationBase.Instance != null && TranslationBase.Instance.current != null)
            isValid &= text != TranslationBase.Instance.current.GetTranslationFor("Login_6");

        return isValid;
    }
}
