/*
 * Drives a tutorial hand drawn in UI space so that it points at scene objects, at given screen
 * positions or, when it has no target, at a default spot. Each frame, Update first syncs the
 * world-target mode and then moves the hand. A new target starts a tween toward the target's
 * projected position, later frames snap to it, and AnimAfterMove plays once the move time runs
 * out. When prisoners exist under PrisonnersParent, Update also cycles the hand among their squad
 * leaders every 0.8 seconds through a shared placeholder object. Positions convert between UI and
 * world via the main camera's viewport and the UI root's manual height.
 */
using System;
using UnityEngine;
using System.Linq;
using SimpleJSON;


public class TutorialHandManager : MonoBehaviour
{

    public bool PointPrisonnerEnable = true;

    #region WorldTarget

    public Camera HandCamera;
    public UIRoot Root;
    public GameObject HandTarget;

    private bool m_useWorldTarget;

    public bool StartOnWorldPosition = false;

    /// <summary>
    /// Setting true moves HandTarget onto the ground under the hand and makes it the target;
    /// setting false clears the target. StartOnWorldPosition is set to match, so Update does not
    /// switch the mode back.
    /// </summary>
    public bool UseWorldTarget { get { return m_useWorldTarget; }
        set
        {
            if (value)
            {
                SetTargetUnderHand();
                m_objectToPoint = HandTarget;
            }
            else
            {
                m_objectToPoint = null;
            }

            m_useWorldTarget = value;
            StartOnWorldPosition = value;
        }
    }

    /// <summary>
    /// Converts the hand's UI position back to a viewport point, the inverse of the scaling in
    /// SetScreenPosition. It then casts a ray from the main camera onto the y = 0 plane and moves
    /// HandTarget to the hit point. If the ray misses the plane, HandTarget keeps its position.
    /// </summary>
    private void SetTargetUnderHand()
    {
        Ray hand = Camera.main.ViewportPointToRay(new Vector3(transform.localPosition.x / (HandCamera.aspect * Root.manualHeight), transform.localPosition.y / Root.manualHeight, -100));
        Plane plane = new Plane(Vector3.up, Vector3.zero);
        float distance = float.MaxValue;
        Vector3 pos = HandTarget.transform.position;
        if (plane.Raycast(hand, out distance))
        {
            pos = hand.origin + hand.direction * distance;
        }

        HandTarget.transform.position = pos;
    }
    #endregion

    public Vector3 DefaultPosition = new Vector3(185, 350, -100);
    public float ScreenRatioOffset = 100f;

    private GameObject m_objectToPoint;
    /// <summary>
    /// In world-target mode, the stored target stays HandTarget, and a non-null value only tweens
    /// HandTarget toward it. Otherwise the value replaces the target. In both cases TargetChanged
    /// makes the next update start a fresh move.
    /// </summary>
    public GameObject ObjectToPoint { get { return m_objectToPoint; } 
        set
        {
            if (m_useWorldTarget)
            {
                if (value != null)
                {
                    HandTarget.GetComponent<TweenPosition>().from = HandTarget.transform.position;
                    HandTarget.GetComponent<TweenPosition>().to = value.transform.position;
                    HandTarget.GetComponent<TweenPosition>().Reset();
                    HandTarget.GetComponent<TweenPosition>().Play(true);
                }
            }
            else
            {
                m_objectToPoint = value;
            }
            TargetChanged = true;
        } }

    private Vector3 LastCamPosition;
    private TweenPosition m_Tweener;


    /// <summary>
    /// Animation played once a move toward a target ends; UpdateScreenTarget resets it to "Point"
    /// after playing it.
    /// </summary>
    [NonSerialized, HideInInspector]
    public String AnimAfterMove = "Point";
    public float MoveToTargetDuration = 0.5f;
    public Vector3 prisonnerOffset;

    private string m_nextAnimeName;

    public void Awake()
    {

        HandTarget = GameObject.Find("HandTarget");
        // Makes sure a TweenPosition exists on this object, starting at its current position, so
        // m_Tweener is set below.
        TweenPosition.Begin(gameObject, 0.5f, transform.localPosition);
        m_Tweener = GetComponent<TweenPosition>();

    }


    /// <summary>
    /// -1 means no prisoner is pointed at, so the first round-robin step lands on index 0.
    /// </summary>
    private int curentPrisonnerPointed = -1;
    /// <summary>
    /// Countdown to the next prisoner switch; it is reset to CheckFrequency on each switch.
    /// </summary>
    private float m_checkFrequency = 0;
    private float CheckFrequency = 0.8f;
    /// <summary>
    /// Starts far below zero so the once-only animation test in UpdateScreenTarget cannot fire
    /// before the first move arms it.
    /// </summary>
    private float WaitForAnim = -15;

    private bool TargetChanged;
    public GameObject SpriteRoot;
    /// <summary>
    /// Prisoner count at the last switch, which lets a lone prisoner be targeted only once.
    /// </summary>
    int m_PreviousPrisonnerLength = 0;

    public void Start()
    {
        m_useWorldTarget = false;
        if (PoolManager.Instance != null)
        {
            // Prisoner cycling is set up only when a pool manager exists. Otherwise
            // m_prisonnersParent stays null and Update skips the cycling.
            m_prisonnersParent = GameObject.Find("PrisonnersParent").transform;
        }

        // In the micro tutorial scene, screens other than 4:3 and 16:10 use a slightly different
        // default position.
        if (Application.loadedLevelName == "scene_tuto_micro")
        {
            switch (GameTools.GetScreenRation())
            {
                case SCREEN_RATIO.RATIO_4_3:
                case SCREEN_RATIO.RATIO_16_10:
                    break;
                default:
                    DefaultPosition = new Vector3(160, 363, -100);
                    break;
            }

        }
    }

    private void UpdateScreenTarget()
    {
        if (ObjectToPoint != null)
        {
            UpdateTargetPoint();

            // WaitForAnim counts down from the move duration set in UpdateTargetPoint. The test is
            // true only on the frame it crosses zero: for example, 0.02 left with a 0.03 frame
            // gives -0.01, and -0.01 + 0.03 >= 0.
            WaitForAnim -= Time.deltaTime;
            if (WaitForAnim < 0 && WaitForAnim + Time.deltaTime >= 0) // Appel once
            {
                SpriteRoot.GetComponent<SpriteAnimable>().PlayAnimation(AnimAfterMove);
                AnimAfterMove = "Point";
            }

        }
        else if (TargetChanged)
        {
            // Shifts the default position right in proportion to the aspect ratio relative to 4:3.
            // At 16:9 (about 1.778), the shift is 100 * 1.778 / 1.333 ≈ 133.
            Vector3 newPosition = DefaultPosition + new Vector3(ScreenRatioOffset * HandCamera.aspect / (1280f / 960f), 0, 0);

            m_Tweener.from = transform.localPosition;
            m_Tweener.to = newPosition;
            m_Tweener.duration = MoveToTargetDuration;
            m_Tweener.Reset();
            m_Tweener.Play(true);
        }
    }

    public void Update()
    {
        // Lets StartOnWorldPosition, when changed from outside, switch modes through the
        // UseWorldTarget setter.
        if (StartOnWorldPosition != UseWorldTarget)
            UseWorldTarget = StartOnWorldPosition;

        UpdateScreenTarget();

        if (!PointPrisonnerEnable || m_prisonnersParent == null)
            return;

        m_checkFrequency -= Time.deltaTime;

        // Prisoners are fetched again every frame, so changes to the set are picked up at once.
        PrisonnerSoldier[] prisonners = m_prisonnersParent.GetComponentsInChildren<PrisonnerSoldier>();
        if (prisonners == null || prisonners.Length == 0)
        {
            NoMorePrisonners();
            return;
        }
        // A single prisoner that is already targeted is not targeted again.
        if (prisonners.Length == 1 && m_PreviousPrisonnerLength == prisonners.Length)
            return;

        if (m_checkFrequency > 0)
            return;

        if (m_prisonnerFakeWorldPosition == null)
        {
            m_prisonnerFakeWorldPosition = new GameObject("FakeLeader");
        }
        m_checkFrequency = CheckFrequency;
        m_PreviousPrisonnerLength = prisonners.Length;
        // Round-robin: with 3 prisoners the index goes 0, 1, 2, 0. The modulo keeps the index
        // valid if the count has shrunk.
        curentPrisonnerPointed = (curentPrisonnerPointed + 1) % prisonners.Length; // Go to next prisonner

        // The hand targets a placeholder object moved to the leader's position, not the prisoner
        // itself.
        m_prisonnerFakeWorldPosition.transform.position = prisonners[curentPrisonnerPointed].Squad.Leader.Position;

        ObjectToPoint = m_prisonnerFakeWorldPosition;

        // Uses a shorter move for prisoner hops; UpdateTargetPoint restores 0.5 after starting the
        // move.
        MoveToTargetDuration = 0.3f;
        SpriteRoot.GetComponent<SpriteAnimable>().PlayAnimation("Move");

        AnimAfterMove = "PointPrisonner";
    }

    /// <summary>
    /// Clears the target only if a prisoner was being pointed at, and forces Idle only if prisoners
    /// existed at the last switch. This way it acts once each time the prisoners run out.
    /// </summary>
    void NoMorePrisonners()
    {
        if (curentPrisonnerPointed != -1)
            m_objectToPoint = null;
        
        curentPrisonnerPointed = -1;
        if (m_PreviousPrisonnerLength > 0)
            SpriteRoot.GetComponent<SpriteAnimable>().ForceNextAnim("Idle");

        m_PreviousPrisonnerLength = 0;
    }

    /// <summary>
    /// Places the hand instantly at a viewport-style position. With a 4:3 camera and a manual
    /// height of 960, (0.5, 0.5) gives (640, 480).
    /// </summary>
    public void SetScreenPosition(Vector3 pos)
    {
        Vector3 screenCoord = new Vector3(pos.x * HandCamera.aspect * Root.manualHeight, pos.y * Root.manualHeight, -100);
        transform.localPosition = screenCoord;
    }
    public void PointScreenPosition(Vector3 pos)
    {
        // Clearing TargetChanged and the target stops UpdateScreenTarget from tweening the hand
        // back to the default position.
        TargetChanged = false;
        m_objectToPoint = null;

        Vector3 screenCoord = new Vector3(pos.x * HandCamera.aspect * Root.manualHeight, pos.y * Root.manualHeight, -100);

        m_Tweener.from = transform.localPosition;
        m_Tweener.to = screenCoord;
        m_Tweener.duration = MoveToTargetDuration;
        m_Tweener.Reset();
        m_Tweener.Play(true);
    }

    GameObject m_prisonnerFakeWorldPosition = null;
    private Transform m_prisonnersParent;

    private void UpdateTargetPoint()
    {
        // On the first update after a retarget, this starts a tween toward the target's projected
        // position and arms WaitForAnim with the move duration. The duration then returns to 0.5.
        if (TargetChanged)
        {
            Vector3 offset = Vector3.zero;
            if (ObjectToPoint.GetComponentInChildren<PrisonnerSoldier>() != null)
            {
                offset = prisonnerOffset;
            }
            if (m_useWorldTarget)
            {
            }
            else
            {
                Vector3 coord = Camera.main.WorldToViewportPoint(ObjectToPoint.transform.position + offset);
                Vector3 screenCoord = new Vector3(coord.x * HandCamera.aspect * Root.manualHeight, coord.y * Root.manualHeight, -100);

                m_Tweener.from = transform.localPosition;
                m_Tweener.to = screenCoord;
                m_Tweener.duration = MoveToTargetDuration;
                m_Tweener.Reset();
                m_Tweener.Play(true);

                WaitForAnim = MoveToTargetDuration;

                MoveToTargetDuration = 0.5f;
            }

            WaitForAnim = MoveToTargetDuration;

            MoveToTargetDuration = 0.5f;
            TargetChanged = false;
        }
        else
        {
            Vector3 offset = Vector3.zero;
            // On follow frames, the offset also applies to objects whose name contains
            // "Prisonner".
            if (ObjectToPoint.GetComponentInChildren<PrisonnerSoldier>() != null || ObjectToPoint.name.Contains("Prisonner"))
            {
                offset = prisonnerOffset;
            }
            else
            {
                offset = Vector3.zero;

            }

            // Follows the target each frame by setting the position directly, so the hand tracks
            // movement of the camera or the target.
            Vector3 coord = Camera.main.WorldToViewportPoint(ObjectToPoint.transform.position + offset);

            Vector3 screenCoord = new Vector3(coord.x * HandCamera.aspect * Root.manualHeight, coord.y * Root.manualHeight, -100);
            gameObject.transform.localPosition = screenCoord;
        }
    }

    public void PlayPointSound()
    {
        AudioController.Play("Gui_Tuto_Hand_Point");
    }

    public void PlayDirectionSound()
    {
        AudioController.Play("Gui_Tuto_Hand_Direction");
    }

    public void PlayTwirlSound()
    {
        AudioController.Play("Gui_Tuto_Hand_Twirl");
    }

    public void PlayDrawSound()
    {
        AudioController.Play("Gui_Tuto_Hand_Range");
    }

    public void SoundGood()
    {
        AudioController.Play("Mus_Jingle_Tuto_Hand_Done");
    }


    /// <summary>
    /// Stops the four hand sounds; the done jingle is left playing.
    /// </summary>
    public void StopSounds()
    {
        AudioController.Stop("Gui_Tuto_Hand_Point");
        AudioController.Stop("Gui_Tuto_Hand_Direction");
        AudioController.Stop("Gui_Tuto_Hand_Twirl");
        AudioController.Stop("Gui_Tuto_Hand_Range");

    }

    /// <summary>
    /// Spawns a tutorial target marker on the ground under the tip of the hand sprite.
    /// </summary>
    public void SimulateClic()
    {
        Transform spriteTransform = SpriteRoot.transform.FindChild("Sprite");

        // Uses the sprite's local position multiplied by (1 - x scale), keeping only x. With local
        // x = 50, a flipped sprite (scale -1) shifts by 100, and scale 1 shifts by 0.
        Vector3 pos = spriteTransform.localPosition - spriteTransform.localScale.x * spriteTransform.localPosition;
        pos.y = 0;
        pos.z = 0;
        pos = pos + transform.localPosition;

        Ray hand = Camera.main.ViewportPointToRay(new Vector3(pos.x / (HandCamera.aspect * Root.manualHeight), pos.y / Root.manualHeight, -100));
        Plane plane = new Plane(Vector3.up, Vector3.zero);
        float distance = float.MaxValue;
        Vector3 pointTouch = HandTarget.transform.position;
        if (plane.Raycast(hand, out distance))
        {
            pointTouch = hand.origin + hand.direction * distance;
        }
        // Lifts the marker just above the ground plane; the 90° rotation about x lays it flat.
        pointTouch.y = 0.1f;
        GameObjectExtension.Instantiate( "Micro/Tutorial/TutoTarget", pointTouch, Quaternion.Euler(90,0,0));
    }
}
