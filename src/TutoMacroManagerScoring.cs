/*
 * Runs the tutorial on the scoring screen. Start waits briefly, removes itself if the player's
 * tutorial step is 17 or more, then loads the tutorial panel scene additively and wires up its
 * hand, panel, label and validate button after a one-second wait. Update watches the player's
 * tutorial step and starts the step-13 coroutine once when that step appears. The coroutine
 * alternates between text pauses, which wait for the player to validate, and the hand pointing at
 * score widgets. At the end it opens the chest, sets the step to 14 and disables the component.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutoMacroManagerScoring : MonoBehaviour
{
    private string m_tutoMacroPanelName = "TutoMacroText";

    public bool NextStep;

    private TutoMacroTextDrawer m_textDrawer;
    private List<string> m_tutoTextList;

    private SpriteAnimable m_handAnimator = null;
    private SpriteAnimable m_tutoPanelAnimator = null;
    private UIPlayTween m_tutoPanelTweenPlayer = null;
    private TutorialHandManager m_handManager = null;
    private UILabel m_label = null;

    private bool m_needUpdate = false;
    private bool m_isPaused = false;
    private float m_needUpdateTimer = 0.0f;

    private int m_previousTutoStep = -1;

    private bool m_initialized = false;

    private PauseButtonValider m_pauseValider = null;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);

        if (GameTools.Player == null)
            yield break; // Cas invalide (mettre env default player if needed)
        if (GameTools.Player.TutorialStep >= 17) // Tuto dans la boutique
        {
            Destroy(this);
            yield break;
        }

        // The existing "HandRoot" object is removed before the tutorial's own "HandRootMacro"
        // hierarchy is loaded.
        Destroy(GameObject.Find("HandRoot"));

        m_tutoTextList = new List<string>();

        MenusManager.Instance.IsUsed = true;
        Application.LoadLevelAdditive(m_tutoMacroPanelName);

        // Au cas où on se mette à attendre plusieurs frames pour que la nouvelle scene se load
        yield return new WaitForSeconds(1.0f);
        GameObject rootObj = GameObject.Find("HandRootMacro");
        m_pauseValider = rootObj.transform.Find("Camera/Panel/bottom/container/TutoValidButton").GetComponent<PauseButtonValider>();
        // The validate button's collider starts disabled.
        m_pauseValider.collider.enabled = false;
        m_pauseValider.FreezeTimeAfterPause = 0.25f;

        m_handManager = rootObj.GetComponentInChildren<TutorialHandManager>();
        if (m_handManager == null)
        {
            // This destroys the whole GameObject, not just the component, and leaves m_initialized
            // false.
            Destroy(gameObject);
            yield break;
        }
        m_handAnimator = m_handManager.GetComponentInChildren<SpriteAnimable>();
        m_tutoPanelAnimator = rootObj.transform.Find("Camera/Panel/bottom/container").GetComponent<SpriteAnimable>();
        m_tutoPanelTweenPlayer = rootObj.transform.Find("Camera/Panel/bottom/container").GetComponent<UIPlayTween>();
        m_label = rootObj.transform.Find("Camera/Panel/bottom/container/BG/TutoTxt").GetComponent<UILabel>();
        m_initialized = true;

        m_textDrawer = new TutoMacroTextDrawer(m_handAnimator, m_tutoPanelAnimator,
                                               m_tutoPanelTweenPlayer, m_label, m_pauseValider);
        // Validating through the button calls the text drawer's UnpauseMethod, which is what
        // releases the waits in PauseTuto.
        m_pauseValider.PauseMethod += m_textDrawer.UnpauseMethod;
    }

    void Update()
    {
        // Update does nothing until Start has found every UI piece.
        if (GameTools.Player == null || !m_initialized)
            return;

        // m_previousTutoStep starts at -1, so the first step read counts as a change.
        m_needUpdate = (m_previousTutoStep != GameTools.Player.TutorialStep);

        if (!m_needUpdate || m_isPaused)
            return;

        m_needUpdateTimer -= Time.deltaTime; // Pour qu'on soit sur de voir la tête du joueur pendant 0.1 secondes
        if (m_needUpdateTimer > 0.0f)
        {
            return;
        }

        // The step is recorded before the switch, so each step's coroutine starts only once per
        // change.
        m_previousTutoStep = GameTools.Player.TutorialStep;

        switch (GameTools.Player.TutorialStep)
        {
            case 13:
                StartCoroutine(UpdateStep13());
                break;
        }
    }

    private IEnumerator UpdateStep13()
    {
        // After a fixed 10-second wait, it polls every 0.1 seconds until the scoring root exists.
        yield return new WaitForSeconds(10.0f);
        GameObject go = GameObject.Find("ScoringRoot");

        while (go == null)
        {
            yield return new WaitForSeconds(0.1f);
            go = GameObject.Find("ScoringRoot");
        }

        Camera cam = go.GetComponentInChildren<Camera>();
        ScoringLevel level = go.GetComponentInChildren<ScoringLevel>();

        // The tutorial text waits until no achievement popups remain queued, so the two do not
        // overlap.
        while (SuccesManager.Instance.SuccesToShowCount() > 0)
            yield return new WaitForSeconds(0.1f);

        // Each PauseTuto call blocks until the player validates the text, then the hand points at
        // the medal, XP and Elo widgets in turn for 3 seconds each.
        yield return StartCoroutine(PauseTuto("Tuto_34", "Tuto_35"));
        m_handManager.MoveToTargetDuration = 0.2f;
        HandPointTarget(level.MedalsContainer.transform.Find("Medals/Medal").gameObject, cam);
        yield return new WaitForSeconds(3.0f);
        m_handAnimator.PlayAnimation("Hide");
        yield return StartCoroutine(PauseTuto("Tuto_36"));
        m_handManager.MoveToTargetDuration = 0.2f;
        HandPointTarget(level.MedalsContainer.transform.Find("XP/XP").gameObject, cam);
        yield return new WaitForSeconds(3.0f);
        m_handAnimator.PlayAnimation("Hide");

        yield return StartCoroutine(PauseTuto("Tuto_37"));
        HandPointTarget(level.MedalsContainer.transform.Find("Elo/Elo").gameObject, cam);
        yield return new WaitForSeconds(3.0f);
        m_handAnimator.PlayAnimation("Hide");
        yield return new WaitForSeconds(0.4f);

        level.ActiveOpenChest(true);
        // Setting the step to 14 and disabling the component ends the sequence, so Update is not
        // run for the new step.
        GameTools.Player.TutorialStep = 14;
        enabled = false;
    }

    void HandMoveToTarget(GameObject targetObj, Camera cam, Vector3 offset, string animName = "PointTR")
    {
        // The screen pixel position is divided by the camera's pixel size to give 0-to-1
        // coordinates. Example: x 480 on a 960-pixel-wide camera gives 0.5. The offset is added in
        // those units.
        Vector3 vpPoint = cam.WorldToScreenPoint(targetObj.transform.position);
        vpPoint.x /= cam.pixelWidth;
        vpPoint.y /= cam.pixelHeight;

        m_handManager.PointScreenPosition(vpPoint + offset);
        m_handAnimator.PlayAnimation("Idle");
    }

    /// <summary>
    /// Waits for any text already shown to be dismissed, shows the new texts, then polls every 0.1
    /// seconds until the player dismisses them.
    /// </summary>
    IEnumerator PauseTuto(string text, params string[] texts)
    {
        while (m_textDrawer.IsPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }

        m_textDrawer.PauseTuto(text, texts);

        while (m_textDrawer.IsPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    void HandPointTarget(GameObject targetObj, Camera cam, string animName = "PointTR")
    {
        HandPointTarget(targetObj, cam, Vector3.zero, animName);
    }

    void HandPointTarget(GameObject targetObj, Camera cam, Vector3 offset, string animName = "PointTR")
    {
        // Same 0-to-1 conversion as HandMoveToTarget, but the hand is placed with
        // SetScreenPosition instead of PointScreenPosition, and the requested animation plays.
        Vector3 vpPoint = cam.WorldToScreenPoint(targetObj.transform.position);
        vpPoint.x /= cam.pixelWidth;
        vpPoint.y /= cam.pixelHeight;

        m_handManager.SetScreenPosition(vpPoint + offset);
        m_handAnimator.PlayAnimation(animName);
    }

    void HandPointTarget(Vector3 position, string animName = "PointTR")
    {
        // The position is passed through unchanged, so it must already be in the hand manager's
        // screen units.
        m_handManager.SetScreenPosition(position);
        m_handAnimator.PlayAnimation(animName);
    }
}
