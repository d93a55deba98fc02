using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text panel of the map tutorials (the "TutoMacroText" scene's hand root). PauseTuto shows a
/// text, then the next one each time the player presses the validate button (which calls
/// UnpauseMethod); after the last one the panel goes away. IsPaused is true from PauseTuto until
/// then, and the tutorials wait on it.
/// </summary>
public class TutoMacroTextDrawer
{
    private const string ContainerPath = "Camera/Panel/bottom/container";

    private readonly SpriteAnimable m_handAnimator;
    private readonly SpriteAnimable m_panelAnimator;
    private readonly UIPlayTween m_panelTweenPlayer;
    private readonly UILabel m_label;
    private readonly PauseButtonValider m_validButton;
    private readonly List<string> m_nextTexts = new List<string>();
    private bool m_isPaused;

    /// <summary>
    /// The caller connects the validate button's PauseMethod to UnpauseMethod.
    /// </summary>
    public TutoMacroTextDrawer(SpriteAnimable handAnimator, SpriteAnimable panelAnimator, UIPlayTween panelTweenPlayer, UILabel label, PauseButtonValider validButton)
    {
        m_handAnimator = handAnimator;
        m_panelAnimator = panelAnimator;
        m_panelTweenPlayer = panelTweenPlayer;
        m_label = label;
        m_validButton = validButton;
    }

    /// <summary>
    /// Takes the hand, panel, text and validate button from the hand root, and connects the
    /// validate button to UnpauseMethod.
    /// </summary>
    public TutoMacroTextDrawer(GameObject handRoot)
        : this(handRoot.GetComponentInChildren<TutorialHandManager>().GetComponentInChildren<SpriteAnimable>(),
               handRoot.transform.Find(ContainerPath).GetComponent<SpriteAnimable>(),
               handRoot.transform.Find(ContainerPath).GetComponent<UIPlayTween>(),
               handRoot.transform.Find(ContainerPath + "/BG/TutoTxt").GetComponent<UILabel>(),
               handRoot.transform.Find(ContainerPath + "/TutoValidButton").GetComponent<PauseButtonValider>())
    {
        m_validButton.PauseMethod = UnpauseMethod;
    }

    public bool IsPaused
    {
        get
        {
            return m_isPaused;
        }
    }

    /// <summary>
    /// Shows text (a localization key), with texts to follow one by one, and hides the hand while
    /// the panel is up.
    /// </summary>
    public void PauseTuto(string text, params string[] texts)
    {
        m_nextTexts.Clear();
        if (texts != null)
        {
            m_nextTexts.AddRange(texts);
        }

        if (!m_isPaused)
        {
            m_isPaused = true;
            m_handAnimator.PlayAnimation("Hide");
            m_panelTweenPlayer.Play(true);
            m_panelAnimator.PlayAnimation("Show");
            AudioController.Play("Gui_Tuto_Popup_In");
        }
        ShowText(text);
    }

    /// <summary>
    /// The validate button was pressed: shows the next text, or closes the panel after the last.
    /// </summary>
    public void UnpauseMethod()
    {
        if (!m_isPaused)
        {
            return;
        }
        if (m_nextTexts.Count > 0)
        {
            string text = m_nextTexts[0];
            m_nextTexts.RemoveAt(0);
            AudioController.Play("Gui_Click_Gen");
            ShowText(text);
            return;
        }

        m_isPaused = false;
        m_validButton.collider.enabled = false;
        m_panelTweenPlayer.Play(false);
        m_panelAnimator.PlayAnimation("Hide");
        AudioController.Play("Gui_Tuto_Popup_Out");
    }

    /// <summary>
    /// The validate button waits FreezeTimeAfterPause from now before it takes a press.
    /// </summary>
    private void ShowText(string text)
    {
        m_label.OriginalText = text;
        m_validButton.PauseTimeStart = Time.realtimeSinceStartup;
        m_validButton.collider.enabled = true;
    }
}
