/*
 * Runs a boss cannon attack as a small state machine. Setting ShootTarget puts m_state into
 * Loading. UpdateInternal then starts the Loading coroutine once; it aims the boss body at the
 * target, extends the arm objects and switches to Shooting. UpdateShooting then spins the body
 * through a full turn while the brush paints marks, hits soldiers it touches and, for UpgradeC,
 * spawns geysers. EndShooting retracts the arms and sets None, which UpdateInternal reports as
 * finished. Separately, Update checks the painted splashes on a timer and hits soldiers standing
 * on them, and Initialize must run before any of this.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonPaintBrush : BossCannonMonoBehavior
{
    #region Variables

    /// <summary>
    /// Seconds between trail collision checks in Update; PoisonTimer is reset to this after each
    /// check and in Initialize.
    /// </summary>
    private const float PoisonCollisionCooldown = 0.5f;
    private const float UpgradeCLateralDistance = 45.0f;

    /// <summary>
    /// Seconds Loading waits after InitShootVariables before switching to Shooting.
    /// </summary>
    public float DurationBeforeTurn = 0.5f;
    public GameObject Brush;
    public GameObject BrushArm0;
    public GameObject BrushArm1;
    public GameObject BrushArm2;
    public GameObject BrushArm3;
    public GameObject BrushArm3Bis;
    public GameObject BrushArm4;
    public GameObject BrushChild;
    public GameObject BrushChildEvolved;
    /// <summary>
    /// Seconds each painted splash stays harmful, also passed to AddDeadMark as the mark lifetime;
    /// trail records are dropped this long after their turn ends.
    /// </summary>
    public float TrailDuration = 15.0f;
    /// <summary>
    /// Number of geysers UpdateUpgradeCShootMove spreads over one full turn.
    /// </summary>
    public int UpgradeCGeyzerCount = 12;
    public float UpgradeCSpeed = 100.0f;

    /// <summary>
    /// Brush part in use: BrushChild after Initialize or UpgradeCannonReversed, BrushChildEvolved
    /// after UpgradeCannon; the spin, paint position, hit collider and geyser position all come
    /// from it.
    /// </summary>
    private GameObject CurrentBrushChild;
    /// <summary>
    /// Degrees per second the body turns while shooting; the brush part spins five times this rate
    /// on its own z axis.
    /// </summary>
    public float RotationSpeed;
    /// <summary>
    /// Spawned geysers, oldest first, so CreateGeyser can destroy the oldest when the cap is
    /// reached.
    /// </summary>
    private readonly Queue<GameObject> m_geysers = new Queue<GameObject>();

    private float logTimer = 0.0f;
    private Vector3 m_baseForward;
    private Vector3 m_baseUp;
    /// <summary>
    /// Body yaw in degrees, accumulated without wrapping so its distance from m_startBodyRot can
    /// reach 360.
    /// </summary>
    private float m_bodyRot;
    private BossGenericMonoBehavior m_bossMonoBehavior;
    private int m_currentGeyzerCount;
    private readonly List<Vector3> m_curveWaypoints = new List<Vector3>();
    /// <summary>
    /// Trail record of the turn in progress; splashes attach to it only while it is non-null, and
    /// EndShooting clears it.
    /// </summary>
    private TrailData m_currentTrailData;
    private Vector3[] m_curvePositionsArray;
    /// <summary>
    /// Seconds between paint marks; UpdateShooting counts m_deadMarkTimer down against it.
    /// </summary>
    private readonly float m_deadMarkDuration = 0.025f;
    private float m_deadMarkTimer = 0.0f;
    /// <summary>
    /// Set when the full turn is reached so UpdateShooting does nothing while EndShooting plays.
    /// </summary>
    private bool m_endShooting;
    private bool m_initialized;
    /// <summary>
    /// Keeps UpdateInternal from starting a second Loading coroutine while one is running.
    /// </summary>
    private bool m_loading;
    private Vector3 m_shootDirection;
    private float m_startBodyRot;
    private AnimationState m_state;
    private Unit m_unit;
    private Unit m_unitTarget;
    private Vector3 m_upgradeCBaseLocalPosition;
    private Quaternion m_upgradeCBaseLocalRotation;
    private Vector3 m_upgradeCBasePosition;
    private Vector3 m_upgradeCBaseRotation;
    private Vector3 m_upgradeCBrushBaseRotation;
    private float m_upgradeCCurrentDistance = 0.0f;
    private float m_upgradeCShootDistance;
    private float m_upgradeCTotalDistance;

    /// <summary>
    /// Trail records of finished and current turns, read by UpdateTrailCollision and pruned in
    /// Update.
    /// </summary>
    private readonly List<TrailData> m_trailCenters = new List<TrailData>();

    private float PoisonTimer = 0.2f;

    #endregion Variables

    #region Classes

    public enum AnimationState
    {
        None,
        Loading,
        Shooting,
    }

    private class SplashData
    {
        public Vector3 Position;
        public float StartTimer;
    }

    private class TrailData
    {
        public Vector3 BaseDirection;
        public bool CircleFinished;
        /// <summary>
        /// Stays 0 during the turn; EndShooting sets it to the turn's length so pruning waits for
        /// the whole trail to expire.
        /// </summary>
        public float Duration;
        public Vector3 Position;
        public float StartTimer;
        public readonly List<SplashData> SplashPositions = new List<SplashData>();
    }

    #endregion Classes

    #region MonoBehavior

    private void Update()
    {
        if (m_trailCenters.Count == 0)
        {
            return;
        }
        // Example: a turn starting at 10 s and lasting 4 s, with TrailDuration 15, is removed once
        // Time.time passes 29 s.
        m_trailCenters.RemoveAll(center => Time.time > center.StartTimer + TrailDuration + center.Duration);

        // The timer only ticks while records exist, so the first check after a quiet period waits
        // out whatever time is left on it.
        if (PoisonTimer <= 0.0f)
        {
            UpdateTrailCollision();
            PoisonTimer = PoisonCollisionCooldown;
        }
        else
        {
            PoisonTimer -= Time.deltaTime;
        }
    }

    #endregion MonoBehavior

    #region Public Methods

    public override Unit ShootTarget
    {
        // Assigning a target is what starts an attack; the state change is picked up by the next
        // UpdateInternal.
        set
        {
            m_unitTarget = value;
            m_state = AnimationState.Loading;
        }
    }

    public override string Name
    {
        get { return "Boss_initiale_8"; }
    }

    public override void PlayUpgradeSound()
    {
        AudioController.Play("Fol_Boss_PaintBrush_Upgrade");
    }

    /// <summary>
    /// Shows the evolved brush and shrinks the basic one to zero over 0.5 s. CurrentBrushChild
    /// switches at once, and the basic brush is hidden only after the tween. The menu sound plays
    /// only outside a game.
    /// </summary>
    public override IEnumerator UpgradeCannon(bool isInGame)
    {
        float Duration = 0.5f;
        if (!isInGame) AudioController.Play("Gui_Boss_Menu_Upgrade_PaintBrush_OUT");
        BrushChildEvolved.SetActive(true);
        TweenScale.Begin(BrushChild.gameObject, Duration, Vector3.zero);

        CurrentBrushChild = BrushChildEvolved;
        yield return new WaitForSeconds(Duration);
        BrushChild.SetActive(false);
    }

    /// <summary>
    /// Mirror of UpgradeCannon: the basic brush is shown and scaled back to one, then the evolved
    /// brush is hidden after 0.5 s.
    /// </summary>
    public override IEnumerator UpgradeCannonReversed()
    {
        float Duration = 0.5f;
        AudioController.Play("Gui_Boss_Menu_Upgrade_PaintBrush_IN");
        BrushChild.SetActive(true);
        TweenScale.Begin(BrushChild.gameObject, Duration, Vector3.one);

        CurrentBrushChild = BrushChild;
        yield return new WaitForSeconds(Duration);
        BrushChildEvolved.SetActive(false);
    }

    /// <summary>
    /// Returns true when idle, and also when Initialize has not run, so the caller treats the
    /// cannon as done in both cases.
    /// </summary>
    public override bool UpdateInternal()
    {
        if (!m_initialized)
        {
            Logger.LogError("PaintBrush not initialized");
            return true;
        }

        if (m_state == AnimationState.Loading && !m_loading)
        {
            StartCoroutine(Loading());
        }

        if (m_state == AnimationState.Shooting)
        {
            UpdateShooting();
        }

        return m_state == AnimationState.None;
    }

    private void UpdateShooting()
    {
        if (m_endShooting)
        {
            return;
        }

        // Order matters: the body turns first, so the geyser spacing, paint position and collision
        // all use this frame's rotation.
        var upgradePaintBrush = CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC;

        UpdateShootMove();
        if (upgradePaintBrush)
        {
            UpdateUpgradeCShootMove();
        }

        // The timer is decremented after the check, so a mark is painted on the first Shooting
        // call after it reaches zero; at 60 frames per second that is every second frame.
        if (m_deadMarkTimer <= 0)
        {
            UpdatePaintTrail();
            m_deadMarkTimer = m_deadMarkDuration;
        }

        m_deadMarkTimer -= Time.deltaTime;

        // Collisions
        UpdateCollision();

        // The turn ends once the accumulated yaw is 360 degrees from the start, in either
        // direction.
        if (Mathf.Abs(m_bodyRot - m_startBodyRot) < 360)
        {
            return;
        }
        m_endShooting = true;
        StartCoroutine(EndShooting());
    }

    private void UpdateUpgradeCShootMove()
    {
        // progressIteration is the fraction of the turn done. A geyser spawns when it passes
        // (count + 1) * delta. With 12 geysers, delta is about 0.083, so the first needs more than
        // 30 degrees of turn and the second more than 60. At most one spawns per call.
        float progressIteration = Mathf.Abs(m_bodyRot - m_startBodyRot) / 360.0f;
        float delta = 1f / UpgradeCGeyzerCount;
        if (progressIteration - delta * m_currentGeyzerCount > delta)
        {
            Vector3 position = CurrentBrushChild.transform.position;
            position.y = 0;
            CreateGeyser(position);
            m_currentGeyzerCount++;
        }
    }

    private void CreateGeyser(Vector3 position)
    {
        GameObject obj;
        // Keeps at most 25 geysers alive by destroying the oldest before adding a new one.
        if (m_geysers.Count >= 25)
        {
            obj = m_geysers.Dequeue();
            Destroy(obj);
        }

        GameObject prefab = Resources.Load("Field/geyser") as GameObject;
        GameObject geyser = Instantiate(prefab, position, Quaternion.identity) as GameObject;
        // Staggers each geyser's start by a random 0 to 5 seconds.
        geyser.GetComponentInChildren<StartScriptBehavior>().StartDelay = Random.Range(0.0f, 5.0f);

        m_geysers.Enqueue(geyser);
    }

    private void UpdateShootMove()
    {
        // Rotation
        m_bossMonoBehavior.Body.transform.rotation = Quaternion.Euler(0, m_bodyRot, 0);
        m_bodyRot += Time.deltaTime * RotationSpeed * AngleSign;

        // Spin the brush
        Transform child = CurrentBrushChild.transform;
        Vector3 eulerAngles = child.localRotation.eulerAngles;
        child.localRotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z + AngleSign * RotationSpeed * 5f * Time.deltaTime);
    }

    private void UpdateTrailCollision()
    {
        // No trail damage while the Invincibility power-up is active.
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            return;
        }

        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                // Each live splash within a squared horizontal distance of 50 (about 7.07 units)
                // hits the unit, so a unit near several splashes is hit once per splash in one
                // check.
                m_trailCenters.ForEach(center => center.SplashPositions.ForEach(splash =>
                {
                    if (splash.StartTimer + TrailDuration < Time.time)
                    {
                        return;
                    }

                    float dist = GenericTool.GetDistanceWithoutYSq(splash.Position, unit.Position);
                    if (dist < 50)
                    {
                        unit.Hit(1000);
                    }
                }));
            }
        }
    }

    private static float GetAngle(Vector3 direction, TrailData center)
    {
        Vector3 d2 = direction;

        Vector3 perpendicularUnit = Vector3.Cross(Vector3.up, d2);

        Vector3 d1 = center.BaseDirection;
        float a = Vector3.Angle(d1, d2);
        float s = Mathf.Sign(Vector3.Dot(d1, perpendicularUnit));
        float r = s * a;
        if (r < 0)
        {
            r += 360;
        }
        return r;
    }

    private void AddTrailData()
    {
        // The record is centred on the body, with the horizontal, normalized direction from body
        // to brush as its base direction, and becomes the current trail.
        Transform child = CurrentBrushChild.transform;
        Vector3 basePosition = child.position - m_bossMonoBehavior.Body.transform.position;
        basePosition.y = 0;

        var trailData = new TrailData
        {
            Position = m_bossMonoBehavior.Body.transform.position,
            BaseDirection = basePosition.normalized,
            StartTimer = Time.time
        };

        m_trailCenters.Add(trailData);
        m_currentTrailData = trailData;
    }

    private void UpdateCollision()
    {
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            return;
        }

        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        // Tests unit positions against the collider's world bounds box, which encloses the capsule
        // and is larger than it.
        var capsuleCollider = CurrentBrushChild.GetComponent<CapsuleCollider>();
        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                if (capsuleCollider.bounds.Contains(unit.Position))
                {
                    unit.Hit(1000);
                }
            }
        }
    }

    private void UpdatePaintTrail()
    { 
        Vector3 position = CurrentBrushChild.transform.position;
        // Marks sit just above ground; the integer Random.Range excludes its maximum, so the size
        // is 15 or 16.
        position.y = 0.1f;

        SoldiersManager.Instance.AddDeadMark(position, Random.Range(15, 17), false, GameTools.EnemyColor, TrailDuration);

        if (m_currentTrailData != null)
        {
            var splashData = new SplashData
            {
                Position = position,
                StartTimer = Time.time
            };
            m_currentTrailData.SplashPositions.Add(splashData);
        }
    }

    private IEnumerator EndShooting()
    {
        AudioController.Stop("Fight_Boss_PaintBrush_Roll_Basic_Lp");
        AudioController.Play("Fol_Boss_PaintBrush_Anim_Stopping");

        // Fixes the trail's length before the retract animation so Update can time its expiry.
        m_currentTrailData.Duration = Time.time - m_currentTrailData.StartTimer;

        yield return new WaitForSeconds(0.1f);

        // Arms retract roughly in reverse order of Loading; BrushArm3 and BrushArm3Bis move to
        // fixed x values rather than to their pre-Loading positions.
        Vector3 originalPosition = BrushArm3.transform.localPosition;
        TweenPosition.Begin(BrushArm3, 0.25f, new Vector3(-2.45f, originalPosition.y, originalPosition.z));

        originalPosition = BrushArm3Bis.transform.localPosition;
        TweenPosition.Begin(BrushArm3Bis, 0.25f, new Vector3(-1.7f, originalPosition.y, originalPosition.z));

        yield return new WaitForSeconds(0.25f);

        TweenRotation.Begin(BrushArm0, 0.25f, Quaternion.identity);

        yield return new WaitForSeconds(0.1f);

        TweenRotation.Begin(BrushArm4, 0.25f, Quaternion.identity);

        yield return new WaitForSeconds(0.1f);

        Vector3 localPosition = BrushArm2.transform.localPosition;
        TweenPosition.Begin(BrushArm2, 0.25f, new Vector3(localPosition.x, localPosition.y, 1.0f));

        yield return new WaitForSeconds(0.1f);

        localPosition = BrushArm1.transform.localPosition;
        TweenPosition.Begin(BrushArm1, 0.25f, new Vector3(localPosition.x, localPosition.y, 1.0f));

        yield return new WaitForSeconds(0.25f);

        // Resetting these last makes the next UpdateInternal return true and allows a new attack.
        m_currentTrailData = null;
        m_endShooting = false;
        m_state = AnimationState.None;
    }

    private IEnumerator Loading()
    {
        m_loading = true;
        AudioController.Play("Fol_Boss_PaintBrush_Anim_Starting");
        m_shootDirection = m_unitTarget.Position - m_unit.Position;
        m_shootDirection.y = 0;
        m_shootDirection.Normalize();

        // Subtracts the cannon's own local yaw, the boss yaw and OffsetAngle from the look
        // rotation, so the body turn lines the brush up with the flattened direction to the
        // target.
        float AngleDelta = transform.localRotation.eulerAngles.y + m_bossMonoBehavior.transform.rotation.eulerAngles.y + OffsetAngle;
        Vector3 targetRotation = Quaternion.LookRotation(m_shootDirection).eulerAngles;
        targetRotation.y -= AngleDelta;
        TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.4f, Quaternion.Euler(targetRotation));

        yield return new WaitForSeconds(0.5f);

        TweenRotation.Begin(BrushArm0, 0.25f, Quaternion.Euler(0, -90, 0));

        bool upgradePaintBrush = CannonType == BossMonoBehavior.BossPartCannonType.UpgradeC;

        // BrushArm1 and BrushArm2 extend only for non-UpgradeC cannons.
        if (!upgradePaintBrush)
        {
            var localPosition = BrushArm1.transform.localPosition;
            TweenPosition.Begin(BrushArm1, 0.25f, new Vector3(localPosition.x, localPosition.y, 6.0f));

            yield return new WaitForSeconds(0.1f);

            localPosition = BrushArm2.transform.localPosition;
            TweenPosition.Begin(BrushArm2, 0.25f, new Vector3(localPosition.x, localPosition.y, 6.0f));

            yield return new WaitForSeconds(0.1f);
        }

        TweenRotation.Begin(BrushArm4, 0.25f, Quaternion.Euler(0, 180, 0));

        yield return new WaitForSeconds(0.1f);

        // The height offset from Legs (0 without legs) is split between two arms. BrushArm3 takes
        // up to 1.55 and BrushArm3Bis up to 1.2 of what is left. Example: 2.0 gives 1.55 and 0.45,
        // and 3.0 gives 1.55 and 1.2.
        float heightDelta = (m_bossMonoBehavior.Legs == null ? 0.0f : m_bossMonoBehavior.Legs.PaintBrushHeightDelta);

        Vector3 originalLocalPosition = BrushArm3.transform.localPosition;

        float delta = Mathf.Min(heightDelta, 1.55f);
        heightDelta -= delta;
        TweenPosition.Begin(BrushArm3, 0.25f, new Vector3(originalLocalPosition.x - delta, originalLocalPosition.y, originalLocalPosition.z));

        Vector3 originalLocalPositionBis = BrushArm3Bis.transform.localPosition;

        delta = Mathf.Min(heightDelta, 1.2f);

        TweenPosition.Begin(BrushArm3Bis, 0.25f, new Vector3(originalLocalPositionBis.x - delta, originalLocalPositionBis.y, originalLocalPositionBis.z));

        yield return new WaitForSeconds(0.25f);

        // Runs after the 0.4 s body tween and the waits that follow, so the start yaw is the aimed
        // rotation.
        InitShootVariables();

        yield return new WaitForSeconds(DurationBeforeTurn);

        AudioController.Play("Fight_Boss_PaintBrush_Roll_Basic_Lp");
        m_state = AnimationState.Shooting;
        // Starts the paint countdown full, so the first mark comes a short time into the turn.
        m_deadMarkTimer = m_deadMarkDuration;
        m_loading = false;

        // Remove the tween rotation
        Destroy(m_bossMonoBehavior.Body.GetComponent<TweenRotation>());
    }

    private void InitShootVariables()
    {
        // The turn is measured from the body's current yaw, and the geyser count restarts for this
        // turn.
        m_bodyRot = m_bossMonoBehavior.Body.transform.rotation.eulerAngles.y;
        m_currentGeyzerCount = 0;
        m_startBodyRot = m_bodyRot;

        // Creating the trail record here lets every splash painted during the turn attach to it.
        AddTrailData();
    }

    public override void UpdateIdle()
    {
    }

    public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
    {
        m_unit = unit;
        m_bossMonoBehavior = bossMonoBehavior;
        // The first trail check waits one full cooldown.
        PoisonTimer = PoisonCollisionCooldown;

        CurrentBrushChild = BrushChild;
        BrushChildEvolved.SetActive(false);

        m_initialized = true;
    }

    #endregion Public Methods
}
