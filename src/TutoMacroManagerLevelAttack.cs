/*
 * Runs the attack-scene part of the tutorial. Start waits for the player, then loads the tutorial
 * overlay scene additively and finds its hand, text panel and validate button. After that, Update
 * watches the player's TutorialStep and starts one coroutine each time the step changes. Each
 * coroutine waits for scene objects, shows text through TutoMacroTextDrawer, points the hand at
 * targets, waits for the public NextStep flag or a selection, and then usually writes a new step
 * and disables the component. The step-16 path plays a looping drag-and-drop demo and then sends
 * the tooltip flags to the server as a bitmask.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;


public class TutoMacroManagerLevelAttack : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code sees null once this object is gone.
    /// </summary>
    public static TutoMacroManagerLevelAttack Instance;

    /// <summary>
    /// Scene loaded additively in Start; its objects, such as HandRootMacro, are then looked up by
    /// name.
    /// </summary>
    private string m_tutoMacroPanelName = "TutoMacroText";

    /// <summary>
    /// True only while UpdateStep16 runs, from its first line until the drag-and-drop demo ends.
    /// </summary>
    public static bool IsInTutorial = false;

    /// <summary>
    /// Tutorial steps of the attack scene; the mercenary (soldier) selection is the step of UpdateStep16.
    /// </summary>
    public enum LevelAttackTutorialStep
    {
        /// <summary>
        /// Matches the step handled by UpdateStep16. That step is triggered by the sixth tooltip
        /// flag, not by TutorialStep.
        /// </summary>
        SOLDIER_SELECTION = 16
    }
    public GameObject AttackButton;
    public GameObject MercGrid;
    public WindowMercenary mercWindow;
    public Camera UICamera;
    public Camera MapCamera;

    /// <summary>
    /// The waiting loops poll this flag every 0.1 s and reset it to false. Nothing in this class
    /// sets it to true.
    /// </summary>
    public bool NextStep;

    private TutoMacroTextDrawer m_TextDrawer;
    private List<string>        m_tutoTextList;
    private SpriteAnimable      m_handAnimator;
    private SpriteAnimable      m_tutoPanelAnimator;
    private UIPlayTween         m_tutoPanelTweenPlayer;
    private TutorialHandManager m_handManager;
    private UILabel             m_label;

    /// <summary>
    /// Starts at -1 so that the first Update sees any real step as a change.
    /// </summary>
    private int m_previousTutoStep = -1;
    private bool m_needUpdate;
    private bool m_isPaused = false;

    /// <summary>
    /// Starts at 0 and is only ever decremented, so this delay never holds back a step change.
    /// </summary>
    private float m_needUpdateTimer;
    /// <summary>
    /// Gates Update. It stays false until Start has found the overlay objects, or when Start
    /// destroys the component.
    /// </summary>
    private bool m_initialized = false;

    private PauseButtonValider m_pauseValider;

    void OnDestroy()
    {
        Instance = null;
    }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // Polls every 0.1 s, because every check below reads the player's tutorial state.
        while (GameTools.Player == null)
        {
            //We need to wait until "GameTools.Player" gets initialized.
            yield return new WaitForSeconds(0.1f);
        }

        // True when there is no tooltip list at all, or when its sixth entry (index 5) is set.
        bool needTip6 = (GameTools.Player.ToolTipsNeeded == null || (GameTools.Player.ToolTipsNeeded.Count >= 6 && GameTools.Player.ToolTipsNeeded[5]));

        // Steps below 17 or a pending sixth tooltip need the overlay. Otherwise the component
        // removes itself below.
        if ((GameTools.Player.TutorialStep < 17) || needTip6)
        {
            // The attack button can only be clicked after step 8. Step coroutines turn it back on
            // when they point at it.
            AttackButton.GetComponent<UIButton>().enabled = (GameTools.Player.TutorialStep > 8 ? true : false);
            m_tutoTextList = new List<string>();
            MenusManager.Instance.IsUsed = true;
            Application.LoadLevelAdditive(m_tutoMacroPanelName);

            // Gives the additive load one second. The Find calls below depend on the loaded
            // objects being present.
            yield return new WaitForSeconds(1f);
            GameObject handRoot = GameObject.Find("HandRootMacro");
            m_pauseValider = handRoot.transform.Find("Camera/Panel/bottom/container/TutoValidButton").GetComponent<PauseButtonValider>();
            // Keeps the validate button from taking clicks until the text drawer uses it.
            m_pauseValider.collider.enabled = false;
			m_pauseValider.FreezeTimeAfterPause = 0.25f;
            m_handManager = handRoot.GetComponentInChildren<TutorialHandManager>();
            // Without a hand manager, no step can point at anything, so the whole GameObject is
            // destroyed.
            if (m_handManager == null)
            {
                Destroy(gameObject);
                yield break;
            }
            m_handAnimator = m_handManager.GetComponentInChildren<SpriteAnimable>();
            m_tutoPanelAnimator = handRoot.transform.Find("Camera/Panel/bottom/container").GetComponent<SpriteAnimable>();
            m_tutoPanelTweenPlayer = handRoot.transform.Find("Camera/Panel/bottom/container").GetComponent<UIPlayTween>();
            m_label = handRoot.transform.Find("Camera/Panel/bottom/container/BG/TutoTxt").GetComponent<UILabel>();
            m_initialized = true;

            m_TextDrawer = new TutoMacroTextDrawer(m_handAnimator, m_tutoPanelAnimator, m_tutoPanelTweenPlayer, m_label, m_pauseValider);
            // Clicking the validate button calls the drawer's UnpauseMethod. That is what lets
            // PauseTuto below finish.
            m_pauseValider.PauseMethod = m_TextDrawer.UnpauseMethod;
        }
        else if (GameTools.Player.ToolTipsNeeded.Count >= 6 && GameTools.Player.ToolTipsNeeded[5])
        {
            m_initialized = true;
        }
        else
        {
            // Removes only this component, not the GameObject.
            Destroy(this);
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (GameTools.Player == null || !m_initialized)
            return;

        // A step change is seen by comparing with the step recorded when the last coroutine was
        // started.
        m_needUpdate = (m_previousTutoStep != GameTools.Player.TutorialStep);

        // Waits while paused or until LevelAttack reports that the level has started.
        if (!m_needUpdate || m_isPaused || !LevelAttack.Instance.Started)
            return;

        m_needUpdateTimer -= Time.deltaTime;

        if (m_needUpdateTimer > 0)
            return;

        // Recorded before starting the coroutine, so each step value starts its coroutine only
        // once.
        m_previousTutoStep = GameTools.Player.TutorialStep;

        // These are separate ifs, not else-ifs. The step-16 check below is based on the tooltip
        // flag, so it can start alongside a step coroutine.
        if (GameTools.Player.TutorialStep == 0 || GameTools.Player.TutorialStep == 1)
        {
            StartCoroutine(UpdateStep0());
        }
        if (GameTools.Player.TutorialStep == 9)
        {
            StartCoroutine(UpdateStep9());
        }
        if (GameTools.Player.TutorialStep == 12)
        {
            StartCoroutine(UpdateStep12());
        }
        if (GameTools.Player.TutorialStep == 13)
        {
            StartCoroutine(UpdateStep13());
        }
        // Needs the sixth tooltip flag and at least one unlocked mercenary, whatever TutorialStep
        // is.
        if (GameTools.Player.ToolTipsNeeded != null &&
           GameTools.Player.ToolTipsNeeded.Count >= 6 && GameTools.Player.ToolTipsNeeded[5] &&
           CollectionManager.MercenaryUnlockedCount() >= 1)
        {
            StartCoroutine(UpdateStep16());
        }

    }

    IEnumerator UpdateStep0()
    {
        yield return new WaitForSeconds(0.1f);

        // Blocks the way back to creation while the player is guided to attack.
        GameObject backButt = GameObject.Find("BackToCreation");
        if (backButt != null)
            backButt.GetComponent<UIButton>().enabled = false;

        yield return new WaitForSeconds(2f);

        HandPointTarget(AttackButton, UICamera);
        AttackButton.GetComponent<UIButton>().enabled = true;

        // Waits for NextStep before hiding the hand and moving the player to step 1.
        while (!NextStep)
        {
            yield return new WaitForSeconds(0.1f);
        }

        m_handAnimator.PlayAnimation("Hide");
        NextStep = false;
        GameTools.Player.TutorialStep = 1;
        // Disabling the component stops Update, so the step written above does not start another
        // coroutine. Coroutines that are already running keep going.
        enabled = false;
    }

    IEnumerator UpdateStep9()
    {
        // Like UpdateStep0, but it leaves TutorialStep unchanged and only waits for NextStep.
        GameObject.Find("BackToCreation").GetComponent<UIButton>().enabled = false;

        yield return new WaitForSeconds(2f);

        HandPointTarget(AttackButton, UICamera);
        AttackButton.GetComponent<UIButton>().enabled = true;

        while (!NextStep)
        {
            yield return new WaitForSeconds(0.1f);
        }
        NextStep = false;
        m_handAnimator.PlayAnimation("Hide");
        enabled = false;
    }

    IEnumerator UpdateStep12()
    {
        // The button stays disabled through the text, so the player cannot attack before the hand
        // points at it.
        AttackButton.GetComponent<UIButton>().enabled = false;

        yield return new WaitForSeconds(3f);

        // The button can be inactive for a while. Pointing the hand before it shows would aim at a
        // hidden object.
        while (!AttackButton.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1.5f);

        // Holds the coroutine until the player has dismissed both text pages.
        yield return StartCoroutine(PauseTuto("Tuto_45", "Tuto_46"));

        yield return new WaitForSeconds(1f);
        HandPointTarget(AttackButton, UICamera);
        AttackButton.GetComponent<UIButton>().enabled = true;
        // Cleared here so that a flag set earlier cannot skip the wait that follows.
        NextStep = false;
        while (!NextStep)
        {
            yield return new WaitForSeconds(0.1f);
        }
        NextStep = false;
        m_handAnimator.PlayAnimation("Hide");
        GameTools.Player.TutorialStep = 13;
        enabled = false;
    }

    IEnumerator UpdateStep13()
    {
        GameObject scoringRoot = GameObject.Find("ScoringRoot");
        // The scoring screen shows up later, so its root is searched for again every 0.1 s until
        // it exists.
        while (scoringRoot == null)
        {
            yield return new WaitForSeconds(0.1f);
            scoringRoot = GameObject.Find("ScoringRoot");
        }

        // The hand is placed with the scoring screen's own camera, because the medals are drawn by
        // it rather than by UICamera.
        Camera cam = scoringRoot.GetComponentInChildren<Camera>();
        ScoringLevel scoring = scoringRoot.GetComponentInChildren<ScoringLevel>();

        yield return new WaitForSeconds(8f);

        // Waits until there are no success popups left to show, so the tutorial text does not
        // overlap them.
        while (SuccesManager.Instance.SuccesToShowCount() > 0)
            yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(PauseTuto("Tuto_34", "Tuto_35"));
        // Medals, XP and Elo are each explained, pointed at for 3 s, and then the hand is hidden
        // before the next text.
        m_handManager.MoveToTargetDuration = 0.2f;
        HandPointTarget(scoring.MedalsContainer.transform.Find("Medals/Medal").gameObject, cam);
        yield return new WaitForSeconds(3f);
        m_handAnimator.PlayAnimation("Hide");
        yield return StartCoroutine(PauseTuto("Tuto_36"));
        m_handManager.MoveToTargetDuration = 0.2f;
        HandPointTarget(scoring.MedalsContainer.transform.Find("XP/XP").gameObject, cam);
        yield return new WaitForSeconds(3f);
        m_handAnimator.PlayAnimation("Hide");
        yield return StartCoroutine(PauseTuto("Tuto_37"));
        HandPointTarget(scoring.MedalsContainer.transform.Find("Elo/Elo").gameObject, cam);
        yield return new WaitForSeconds(3f);
        m_handAnimator.PlayAnimation("Hide");
        yield return new WaitForSeconds(0.4f);
        GameTools.Player.TutorialStep = 14;

        enabled = false;
    }

    IEnumerator UpdateStep16()
    {
        TutoMacroManagerLevelAttack.IsInTutorial = true;
        // Freezes both the creation camera and the level camera while the demo runs. The level
        // camera is released at the end of this method, and the creation camera at the end of
        // AnimationDragAndDrop.
        CreationCameraUpdater.DisableCamera = true;
        LevelAttack.Instance.BlocCamera = true;

        AttackButton.GetComponent<UIButton>().enabled = false;
        yield return new WaitForSeconds(3f);

        while (!AttackButton.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameObject panel = null;
        // Polls until the drag panel exists, then turns off its dragging so the grid cannot scroll
        // during the demo.
        while (panel == null)
        {
            panel = GameObject.Find("DragItemPanel");
            yield return new WaitForSeconds(0.1f);
        }
        panel.GetComponent<UIDraggablePanel>().enabled = false;
        AttackButton.GetComponent<UIButton>().enabled = true;
        AttackButton.GetComponent<UIButton>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        // Stops the attack button's scale tween. It is turned back on after the demo.
        AttackButton.GetComponent<TweenScale>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(PauseTuto("Tuto_47", "Tuto_48", "Tuto_49", "Tuto_50"));
        yield return new WaitForSeconds(0.2f);
        GameObject toMove = MercGrid.transform.GetChild(0).gameObject;
        for (int i = 0; i < MercGrid.transform.childCount; ++i)
        {
            toMove = MercGrid.transform.GetChild(i).gameObject;

            if (toMove.GetComponent<MercenarySelector>().MercenaryInfos.Index == 0)
                break;
        }

        yield return new WaitForSeconds(0.4f);
        // Hides the mercenary window so the grid and the map are visible during the demo.
        if (mercWindow != null)
            mercWindow.gameObject.SetActive(false);

        // Set before the demo starts. AnimationDragAndDrop checks it between its phases and stops
        // when it is cleared.
        TutoMacroManager.WaitPlayerInput = true;
        yield return StartCoroutine(AnimationDragAndDrop());

        AttackButton.GetComponent<TweenScale>().enabled = true;
        LevelAttack.Instance.BlocCamera = false;

        panel.GetComponent<UIDraggablePanel>().enabled = true;
        TutoMacroManagerLevelAttack.IsInTutorial = false;
    }

    /// <summary>
    /// Returns the grid child at index 1 whenever the grid has children.
    /// </summary>
    Transform GetFirstMercenary()
    {
        if (MercGrid.transform.childCount > 0)
            return MercGrid.transform.GetChild(1); // on renvoie le deuxieme puisque l'on veut le premier mercenaire, pas l'empty"

        List<string> mercNameList = new List<string>();
        for (int i = 0; i < MercGrid.transform.childCount; ++i)
            mercNameList.Add(MercGrid.transform.GetChild(i).name);

        mercNameList.Sort();
        return MercGrid.transform.FindChild(mercNameList[1]);
    }

    /// <summary>
    /// Repeats a drag demo until a mercenary is selected or WaitPlayerInput is cleared. In each
    /// pass the hand moves to the mercenary and grabs it, carries a ghost copy to the soldier on
    /// the map, drops it, and returns to its wait spot.
    /// </summary>
    IEnumerator AnimationDragAndDrop()
    {
        GameObject TutoMerc = null;
        Transform mercifree = GetFirstMercenary();
        GameObject tutoMerc = null;

        // A value of -1 means no mercenary has been selected yet.
        while (MercenariesManager.MercenarySelected == -1)
        {
            GameObject handWaitTarget = GameObject.Find("TutoHandWaitPosition");
            yield return new WaitForSeconds(1f);
            if (!TutoMacroManager.WaitPlayerInput)
                break;

            HandPointTarget(handWaitTarget, UICamera, "PointTR_Idle");
            m_handManager.MoveToTargetDuration = 0.5f;
            HandMoveToTarget(mercifree.gameObject, UICamera, new Vector3(-0.015f, -0.06f, 0), "Fix");
            TweenRotation.Begin(m_handManager.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, 280)));
            yield return new WaitForSeconds(0.5f);
            // Shrinks the hand to 85% of its current scale to show a grab. It is scaled back to
            // one after the drop.
            TweenScale.Begin(m_handManager.gameObject, 0.15f, m_handManager.gameObject.transform.localScale * 0.85f);
            yield return new WaitForSeconds(0.25f);
            if (!TutoMacroManager.WaitPlayerInput)
                break;

            // The ghost item is built from the mercenary's texture and from a mask with the same
            // name under "Mask/".
            TutoMerc = GameObjectExtension.Instantiate("Macro3/ItemSelectorTutoMercs", new Vector3(0, 0, 0), Quaternion.identity);
            UITexture TutoTex = TutoMerc.GetComponent<UITexture>();
            Texture2D texCl = Resources.Load<Texture2D>(mercifree.GetComponentInChildren<UITexture>().mainTexture.name);
            Texture2D texMA = Resources.Load<Texture2D>("Mask/" + mercifree.GetComponentInChildren<UITexture>().mainTexture.name);
            TutoTex.material.SetColor("_MyColor", GameTools.EnemyColor);
            TutoTex.material.SetColor("_TheirColor", GameTools.PlayerColor);
            TutoTex.material.SetTexture("_MaskTex", texMA);
            TutoTex.mainTexture = texCl;
            TutoTex.enabled = false;
            TutoTex.enabled = true;
            TutoTex.width = 100;
            TutoTex.height = 100;
            // 149/255 is about 0.58, so the ghost is drawn partly see-through.
            TutoTex.alpha = 149f / 255;
            // Parented to the hand, so it moves with the hand to the soldier.
            GenericTool.SetParentNGUI(TutoMerc, m_handManager.gameObject);
            TutoMerc.transform.localPosition = Vector3.zero;
            tutoMerc = LevelAttack.Instance.Soldier;
            m_handManager.MoveToTargetDuration = 1;
            // The soldier is a map object, so MapCamera is used to convert its position.
            HandMoveToTarget(tutoMerc, MapCamera, new Vector3(0, 0.05f, 0), "Fix");
            TweenRotation.Begin(m_handManager.gameObject, 1f, Quaternion.Euler(new Vector3(0, 0, -40)));
            TweenRotation.Begin(TutoMerc, 1f, Quaternion.Euler(new Vector3(0, 0, 40)));
            yield return new WaitForSeconds(1.25f);
            if (!TutoMacroManager.WaitPlayerInput)
                break;

            // Reparented to the hand's parent, so the ghost stays where it was dropped while the
            // hand goes back.
            GenericTool.SetParentNGUI(TutoMerc, m_handManager.transform.parent.gameObject);
            TweenScale.Begin(m_handManager.gameObject, 0.15f, Vector3.one);
            yield return new WaitForSeconds(0.25f);

            if (!TutoMacroManager.WaitPlayerInput)
                break;
            m_handManager.MoveToTargetDuration = 0.25f;
            HandMoveToTarget(handWaitTarget, UICamera, Vector3.zero, "Fix");
            TweenRotation.Begin(m_handManager.gameObject, 0.25f, Quaternion.identity);
            if (TutoMerc != null)
            {
                TweenAlpha.Begin(TutoMerc, 0.5f, 0f);
                // Fades over 0.5 s and is destroyed at the same moment, so each pass leaves no
                // ghost behind.
                Destroy(TutoMerc, 0.5f);
            }

        }


        // Runs after the loop, whether a mercenary was chosen or the wait was cancelled.
        m_handAnimator.PlayAnimation("Hide");
        if (TutoMerc != null)
            TweenAlpha.Begin(TutoMerc, 0.5f, 0f);
        CreationCameraUpdater.DisableCamera = false;
        // Marks the sixth tooltip as shown, so Start and Update will not start this demo again.
        GameTools.Player.ToolTipsNeeded[5] = false;
        int toolTipsId = 0;

        // Packs the flags into an int, with flag i as bit i. For example, flags true,false,true
        // give 1 + 4 = 5.
        for (int i = 0; i < GameTools.Player.ToolTipsNeeded.Count; ++i)
        {
            if (GameTools.Player.ToolTipsNeeded[i])
            {
                toolTipsId += (int)Mathf.Pow(2, i);
            }
        }

        // Saves the packed flags on the server under the key "ToolTipsId".
        NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "ToolTipsId", toolTipsId);

        AttackButton.GetComponent<UIButton>().enabled = true;
    }

    /// <summary>
    /// Divides the camera's screen point by its pixel size. For example, pixel (480,270) on a
    /// 960x540 camera becomes (0.5,0.5); depth stays in z. The offset is added in those same units,
    /// and the result goes to PointScreenPosition, unlike HandPointTarget, which uses
    /// SetScreenPosition.
    /// </summary>
    void HandMoveToTarget(GameObject targetObj, Camera cam, Vector3 offset, string animName = "PointTR")
    {
        Vector3 screenPos = cam.WorldToScreenPoint(targetObj.transform.position);
        screenPos.x /= cam.pixelWidth;
        screenPos.y /= cam.pixelHeight;
        m_handManager.PointScreenPosition(screenPos + offset);
        m_handAnimator.PlayAnimation("Idle");
    }

    /// <summary>
    /// Shows the text pages, then polls IsPaused every 0.1 s. Callers that yield on this coroutine
    /// continue only after the text is dismissed.
    /// </summary>
    IEnumerator PauseTuto(string text, params string[] texts)
    {
        m_TextDrawer.PauseTuto(text, texts);

        while (m_TextDrawer.IsPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Uses a zero offset.
    /// </summary>
    void HandPointTarget(GameObject targetObj, Camera cam, string animName = "PointTR")
    {
        HandPointTarget(targetObj, cam, Vector3.zero, animName);
    }

    /// <summary>
    /// Converts the target to screen coordinates the same way HandMoveToTarget does, but calls
    /// SetScreenPosition and plays the requested animation.
    /// </summary>
    void HandPointTarget(GameObject targetObj, Camera cam, Vector3 offset, string animName = "PointTR")
    {
        Vector3 screenPos = cam.WorldToScreenPoint(targetObj.transform.position);
        screenPos.x /= cam.pixelWidth;
        screenPos.y /= cam.pixelHeight;
        m_handManager.SetScreenPosition(screenPos + offset);
        m_handAnimator.PlayAnimation(animName);
    }

    /// <summary>
    /// Takes a position already in the hand manager's screen units, so no camera conversion is
    /// done.
    /// </summary>
    void HandPointTarget(Vector3 position, string animName = "PointTR")
    {
        m_handManager.SetScreenPosition(position);
        m_handAnimator.PlayAnimation(animName);
    }
}
