/*
 * Creates a modal popup from the "GenericPopup" resource prefab. CreatePopup is a coroutine the
 * caller must start. It loads the prefab asynchronously, waits 0.2 s, instantiates it so it
 * survives scene loads, appends any label parameters, configures the buttons and then blocks the
 * back button. Each button destroys the popup and then runs its own callback, if one was given.
 * The back key runs the close action, which falls back to the No callback. OnDestroy clears the
 * back-button block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenericPopup : MonoBehaviour
{
    public enum PopupType
    {
        OK,
        YesNo,
        YesNoLater,
    }

    public UILabel          Title;
    public UILabel          ClassicContent;
    public UILabel          VerticalContent;
    public UILabelParameters LabelParameters;
    public GameObject       ParentYesNoLater;
    public GameObject       ParentYesNo;
    public GameObject       ParentOK;
    public UISprite         ModalGrey;

    System.Action           m_buttonYesClicked;
    System.Action           m_buttonNoClicked;
    System.Action           m_buttonLaterClicked;
    System.Action           m_closeDefaultAction;

    public static IEnumerator CreatePopup(string title, string content, PopupType popupType, System.Action buttonYesClicked = null, System.Action buttonNoClicked = null, System.Action buttonLaterAction = null, float modalAlpha = 0.5f, string[] parameters = null, System.Action closeDefaultAction = null)
    {
        var             resourceRequest = Resources.LoadAsync("GenericPopup");

        yield return resourceRequest;
        // A fixed 0.2 s pause follows the load before the popup appears.
        yield return new WaitForSeconds(0.2f);
        var             go = Instantiate(resourceRequest.asset) as GameObject;
        var             popup = go.GetComponent<GenericPopup>();

        DontDestroyOnLoad(go);
        if (parameters != null)
            popup.LabelParameters.Parameters.AddRange(parameters);
        popup.Initialize(title, content, popupType, buttonYesClicked, buttonNoClicked, buttonLaterAction, modalAlpha, closeDefaultAction);
        // The block is set only after Initialize, and OnDestroy clears it whenever this popup goes
        // away.
        BackButtonHelper.Blocked = true;
    }

    void OnDestroy()
    {
        BackButtonHelper.Blocked = false;
    }

    public void             Initialize(string title, string content, PopupType popupType, System.Action buttonYesClicked, System.Action buttonNoClicked, System.Action buttonLaterClicked, float modalAlpha, System.Action closeDefaultAction = null)
    {
        Title.text = title;
        ClassicContent.text = content;
        VerticalContent.text = content;
        ModalGrey.alpha = modalAlpha;
        ParentOK.SetActive(popupType == PopupType.OK);
        ParentYesNo.SetActive(popupType == PopupType.YesNo);
        ParentYesNoLater.SetActive(popupType == PopupType.YesNoLater);
        // OK and YesNo show ClassicContent, YesNoLater shows VerticalContent; both receive the
        // same text, so switching type needs no new content.
        ClassicContent.gameObject.SetActive(popupType == PopupType.OK || popupType == PopupType.YesNo);
        VerticalContent.gameObject.SetActive(popupType == PopupType.YesNoLater);
        m_buttonYesClicked = buttonYesClicked;
        m_buttonNoClicked = buttonNoClicked;
        m_buttonLaterClicked = buttonLaterClicked;
        // Without an explicit close action, pressing back behaves exactly like pressing No.
        m_closeDefaultAction = closeDefaultAction ?? buttonNoClicked;
    }

    public void             ClickYesOK()
    {
        // Unity's Destroy takes effect at the end of the frame, so the callback still runs while
        // the popup exists.
        Destroy(gameObject);
        if (m_buttonYesClicked != null)
            m_buttonYesClicked();
    }

    public void             ClickNo()
    {
        Destroy(gameObject);
        if (m_buttonNoClicked != null)
            m_buttonNoClicked();
    }

    public void             ClickLater()
    {
        Destroy(gameObject);
        if (m_buttonLaterClicked != null)
            m_buttonLaterClicked();
    }

    void                    Update()
    {
        if (BackButtonHelper.IsBackDown(true))
        {
            // Back closes the popup the same way the buttons do, and the return ends this frame's
            // work.
            Destroy(gameObject);
            if (m_closeDefaultAction != null)
                m_closeDefaultAction();
            return;
        }
    }
}
