/*
 * Drives the login panel: after a timed intro it bumps the panel in, then each frame checks
 * whether a player colour has been chosen. Until GameTools.PlayerColor maps to a known colour
 * index, a pointer hops between the selector grid's children; once it does, or when no
 * TexturesModifier object exists, the arrow is hidden and the join controls are shown a single
 * time. Name edits are checked in OnTextChanged, which sets the error label and plays a cue when
 * the name becomes valid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoginSceneController : MonoBehaviour
{
    public GameObject NameTextField;
    public GameObject JoinButton;
    public GameObject LoginPanel;
    public UIGrid SelectorGrid;
    public GameObject Pointer;
    public UILabel LabelError;
    public UIInput LoginInput;
    public CreateNewProfilButton NewProfilButton;

    private bool m_isValid = false;

    private TexturesModifier m_modifier;

    private float m_changePointerTimer;
    private bool m_needActivateButton;

    private int m_currentIndex = 0;


    void Start()
    {
        m_currentIndex = 0;
        StartCoroutine(StartDelay());
        JoinButton.SetActive(false);
        LoginPanel.SetActive(false);
        NameTextField.SetActive(false);
        m_needActivateButton = true;
        LabelError.text = string.Empty;
        ColorSelector.SelectedColorIndex = -1;
    }

    private IEnumerator StartDelay()
    {
        yield return new WaitForSeconds(0.75f);
        LoginPanel.SetActive(true);
        LoginPanel.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.85f);
        if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
        {
            AudioController.Play("Gui_Menu_Opening_Gen");
        }
        yield return new WaitForSeconds(0.15f);
        TweenAlpha.Begin(LoginPanel, 0.3f, 1f);
        GenericTool.TweenScaleBumpIn(LoginPanel, Vector3.one);
    }

    void Update()
    {
        bool lIsValid = false;
        if (m_modifier == null)
        {
            GameObject modifier = GameObject.Find("TexturesModifier");
            if (modifier != null)
            {
                m_modifier = modifier.GetComponent<TexturesModifier>();
            }
        }
        if (m_modifier != null)
        {
            // The colour counts as chosen only when ColorTool finds an index for it; without a
            // TexturesModifier the check is skipped and treated as valid.
            lIsValid = ColorTool.GetColorIndex(GameTools.PlayerColor) != -1;
        }
        else
        {
            lIsValid = true;
        }
        if (!lIsValid)
        {
            m_changePointerTimer -= Time.deltaTime;
            if (m_changePointerTimer < 0f)
            {
                // The timer starts at 0, so the pointer moves on the first invalid frame and then
                // every 0.5 seconds, wrapping around; with three children the index runs 1, 2, 0,
                // 1.
                m_currentIndex = (m_currentIndex + 1) % SelectorGrid.transform.childCount;
                Pointer.transform.parent = SelectorGrid.transform.GetChild(m_currentIndex);
                m_changePointerTimer = 0.5f;
                Pointer.transform.localPosition = new Vector3(0f, -60f, 0f);
                Pointer.transform.localScale = Vector3.one;
            }
        }
        else if (m_needActivateButton)
        {
            // Cleared so the join controls are shown once rather than every frame.
            m_needActivateButton = false;
            UITexture lArrow = Pointer.GetComponentInChildren<UITexture>();
            if (lArrow != null)
            {
                lArrow.enabled = false;
            }
            JoinButton.SetActive(true);
            LoginPanel.SetActive(true);
            NameTextField.SetActive(true);
        }
    }

    void OnTextChanged(string oldText)
    {
        if (OfflineVersion.IsOffline)
        {
            m_isValid = true;
            return;
        }

        bool nameIsValid = NewProfilButton.IsNameValid(LoginInput.text);
        // The cue plays only on the change from invalid to valid, not on every edit of a name that
        // is already valid.
        if (nameIsValid && !m_isValid)
        {
            AudioController.Play("Gui_Tuto_JoinNow_Highlight"); 
        }
        m_isValid = nameIsValid;
        // Length checks decide the message before IsNameValid does: under 2 or over 13 characters
        // shows the length error whatever the validity result.
        if (LoginInput.text.Length < 2)
        {
            LabelError.text = "Login_2";
        }
        else if (LoginInput.text.Length > 13)
        {
            LabelError.text = "Login_7"; 
        }
        else
        {
            if (!nameIsValid)
            {
                LabelError.text = "Login_8"; 
            }
            else
            {
                LabelError.text = string.Empty;
            }
        }
    }

    void NewProfileError(string message)
    {
        LabelError.text = message;
    }
}
