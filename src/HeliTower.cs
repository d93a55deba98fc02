/*
 * Runs a tower that spawns and steers a chain of helicopters. Each UpdateInternal call finishes
 * setup once, animates the damage flash and measures the nearest player squad, staying idle while
 * that squad is beyond DistanceMaxTargetingPlayer. Once a squad is in range it spawns
 * HelicopterSpawnCount helicopters, which AddHelicopter links into a parent/son chain. While
 * attacking, it rebuilds a Catmull-Rom loop through the tower's In, Reload and Out points and the
 * target until the first helicopter is on screen; after that it samples the target's movement
 * every PredictionPeriod. Helicopters follow the loop through CurvePercent and GetCurvePosition,
 * and on death a coroutine kills them one by one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class HeliTower : Unit
{
    #region Fields

    /// <summary>
    /// Scales the sideways offset of the curve corners in ComputeLeftPosition and
    /// ComputeRightPosition.
    /// </summary>
    public const float CorrectionAmplitude = 0.6f;
    public const float ProximityThresholdSqr = 0.25f;
    /// <summary>
    /// Seconds between target movement samples; GetPredictedDirection scales the last sample by the
    /// fraction of this period that has elapsed.
    /// </summary>
    public const float PredictionPeriod = 0.1f;

    /// <summary>
    /// Count of towers whose helicopter chain is on screen, shared by every tower; the looping fly
    /// sound plays while it is above zero.
    /// </summary>
    private static int s_helicopterCountOnScreen = 0;

    /// <summary>
    /// Set to 1 / curve point count, so one IncrementCurvePercent call advances a helicopter by one
    /// sampled point.
    /// </summary>
    public float CurveIncrement;
    /// <summary>
    /// Curve fractions at which the target point and the first corner (waypoint index 3) were found
    /// by ComputePath.
    /// </summary>
    public float PercentTargetPlayerOnCurve;
    public float PercentFirstCorner;

    public Vector3 ShootDirection = Vector3.zero;
    public float SpaceBetweenHelicoptersCoefficient = 1.0f;
    public bool ComeBack = true;
    public HeliPigment FirstHelicopter;
    public HeliPigment LastHelicopter;
    public List<HeliPigment> Helicopters = new List<HeliPigment>();
    public float CurvePercent = 0f;
    public bool WaitingToLaunch;
    public bool ReloadingTime;
    public bool StartShoot;
    public int UnitTargetedCount;
    public bool FirstOnScreen;
    public bool OnScreen;
    public bool RucheOnScreen;
    public bool IsInAttackArea = false;
    public bool WaveAttacked;

    private List<Vector3> m_curveWaypoints = null;
    /// <summary>
    /// Sampled loop points; GetCurvePosition indexes into this array.
    /// </summary>
    private Vector3[] m_curvePositionsArray = null;
    private Vector3[] m_waypoints = null;
    private float m_pathTimer = 0.0f;
    private Unit m_target = null;

    private Vector3 m_lastTargetPosition;

    /// <summary>
    /// Cached target position, still returned after the target dies.
    /// </summary>
    public Vector3 LastTargetPosition;
    
    private float m_predictingTimer = 0.0f;
    private Vector3 m_predictedPosition;
    private Vector3 m_lastPosition;
    private Vector3 m_predictedDirection;

    private bool m_reloading = false;
    private bool m_attacking = true;
    
    private float m_distanceFromPlayer;
    /// <summary>
    /// Holds a squared distance, like m_distanceFromPlayer.
    /// </summary>
    private float m_minDistanceFromPlayer;

    private float m_timeBetweenLifeColor;
    private float m_lifeColorTimer;
    private Color m_lifeColor;
    private float m_initialLife;
    

    private RucheMonoBehavior m_ruche = null;

    private bool m_initialized = false;

    /// <summary>
    /// Either 1 or -1; it chooses the side on which the loop passes the target and is randomized by
    /// UpdateTarget.
    /// </summary>
    public int RotationSide = 1;

    /// <summary>
    /// Set by CheckSideDirection and read by Flying when it picks its first tilt side.
    /// </summary>
    public int SideDirection;

    /// <summary>
    /// Set by ComputePath when the Out point is nearer the target than In; it adds a detour point
    /// and changes which anchor the last corner uses.
    /// </summary>
    private bool m_byPassNeeded;

    private bool m_squadsCreated = false;

    #endregion

    #region Properties

    /// <summary>
    /// Squared so it can be compared with sqrMagnitude directly; a range of 60 gives 3600.
    /// </summary>
    public float DistanceMaxTargetingPlayerSqr { get { return m_ruche.DistanceMaxTargetingPlayer * m_ruche.DistanceMaxTargetingPlayer; } }
    public float DistanceMinimumFromPlayerSqr { get { return m_ruche.DistanceMinimumRecomputing * m_ruche.DistanceMinimumRecomputing; } }
    public int HelicopterSpawnCount { get { return m_ruche.HelicopterSpawnCount; } }
    public Vector3 InPosition { get { return m_ruche.In.position; } }
    public Vector3 OutPosition { get { return m_ruche.Out.position; } }
    public Vector3 ReloadingPosition { get { return m_ruche.Reload.position; } }
    public Vector3 RightPosition { get { return m_ruche.Right.position; } }
    public Vector3 LeftPosition { get { return m_ruche.Left.position; } }
    public Transform[] ExitPositions { get { return m_ruche.ExitPositions; } }
        

    public float HighPositionReloading { get { return m_ruche.HeightMaxIn; } }
    public float LowPositionReloading { get { return m_ruche.HeightMinIn; } }
    public float MaxCurveAmplitude { get { return m_ruche.AmplitudeCurveMax; } }

    public float DelayBetweenHelicopters { get { return m_ruche.DelayBetweenHelicopters; } }
    public float DelayBetweenHelicoptersReloading { get { return m_ruche.DelayBetweenHelicoptersReloading; } }

    /// <summary>
    /// Spacing and Radius are both fixed at 2 for this unit.
    /// </summary>
    public override float Spacing
    {
        get { return 2.0f; }
    }

    public override float Radius
    {
        get { return 2.0f; }
    }

    public override bool HasDestination
    {
        get
        {
            return false;
        }
    }

    #endregion

    #region Methods

    public void CheckLoopSound(HeliPigment helicopter)
    {
        Vector3 viewPoint;
        // if first of the list
        if (!FirstOnScreen && helicopter.IsFirst)
        {
            // Called from each helicopter's Flying update. The first helicopter entering view sets
            // FirstOnScreen and counts the tower once; later, the last helicopter entering view
            // sets OnScreen.
            viewPoint = Camera.main.WorldToViewportPoint(helicopter.Position);

            // The viewport is widened by 0.2 on each side, so x = 1.1 counts as visible and x =
            // 1.3 does not.
            if (viewPoint.x > -0.2f && viewPoint.x < 1.2f && viewPoint.y < 1.2f && viewPoint.y > -0.2f)
            {
                // The sound starts only when the shared count goes up from zero, so several towers
                // share one loop.
                if (s_helicopterCountOnScreen <= 0)
                {
                    AudioController.Play("Fol_Veh_Hive_Fly_Lp");
                }

                s_helicopterCountOnScreen++;
                FirstOnScreen = true;
            }
        }

        else if (helicopter.IsLast && FirstOnScreen)
        {
            viewPoint = Camera.main.WorldToViewportPoint(helicopter.Position);

            if (viewPoint.x > -0.2f && viewPoint.x < 1.2f && viewPoint.y < 1.2f && viewPoint.y > -0.2f)
            {
                OnScreen = true;
            }
        }

        if (helicopter.IsLast)
        {
            // if this RUHE is on screen or this RUHE has lost all its helicopters
            if (OnScreen || helicopter.EndOfLife)
            {
                viewPoint = Camera.main.WorldToViewportPoint(helicopter.Position);

                // EndOfLife ends the pass even while the helicopter is visible, so the shared
                // count is released when the last helicopter dies; the two flags reset for the
                // next pass.
                if (helicopter.EndOfLife || viewPoint.x < -0.2f || viewPoint.x > 1.2f || viewPoint.y > 1.2f || viewPoint.y < -0.2f)
                {
                    s_helicopterCountOnScreen--;

                    if (s_helicopterCountOnScreen <= 0)
                    {
                        AudioController.Stop("Fol_Veh_Hive_Fly_Lp");
                    }

                    OnScreen = false;
                    FirstOnScreen = false;
                }
            }
        }
    }

    /// <summary>
    /// Crée une ruche d'hélicoptères. A appeler sur l'objet WORLD_Helico_En(x).
    /// </summary>
    public static Squad Create(string worldTagName, int itemUpgrade)
    {
        // Positions the tower at the named world object and loads the prefab "HeliTower" +
        // itemUpgrade; an upgrade of 2 loads "HeliTower2".
        Vector3 position = GameObject.Find(worldTagName).transform.position;
        Squad squad = SoldiersManager.Instance.CreateASquadOf(
            Resources.Load("HeliTower" + itemUpgrade),
            100,
            Vector3.zero,
            null,
            0,
            true,
            string.Empty,
            false,
            false,
            true,
            true);
        
        // This resets the count shared by all towers each time any tower is created.
        s_helicopterCountOnScreen = 0;

        squad.DisableShoot = true;

        squad.FirstUnit.InitializePosition(position);

        squad.FirstUnit.AreaToDefend = worldTagName;

        return squad;
    }

    public override void Initialize()
    {
        // Starting life is the 100% reference for UpdateLifeColor; m_ruche is fetched here, so
        // every property that reads it needs Initialize to have run.
        m_initialLife = Life;
        CylinderSize = 2.75f;

        m_ruche = GameObject.GetComponent<RucheMonoBehavior>();
    }

    private void CreateSquads()
    {
        // Each helicopter is spawned at the reload point with a persistent warning icon and given
        // this tower through SetRuche.
        m_squadsCreated = true;

        for (int i = 0; i < m_ruche.HelicopterSpawnCount; i++)
        {
            Squad helicopterSquad = HeliPigment.Create(ReloadingPosition);
            helicopterSquad.ShowWarningUITexture = "Warning_0002";
            helicopterSquad.ShowWarningUI = true;
            helicopterSquad.PersistantWarningUI = true;

            HeliPigment helico = helicopterSquad.FirstUnit as HeliPigment;

            helico.SetRuche(this);
        }
    }

    
    private void FinishInitialization()
    {
        // Deferred to the first update; when FindTarget finds no player units, m_target stays null
        // and UpdatePath does nothing.
        if (m_target == null || m_target.IsDead)
        {
            FindTarget();
        }

        UpdatePath();
        (m_ruche.VisualLow as exSprite).renderer.material.SetFloat("_Cutoff", 0.4f);

        m_initialized = true;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        if (!m_initialized)
        {
            FinishInitialization();
        }

        // Flash and animations run on every frame, even while the tower idles.
        UpdateLifeColor();
        UpdateAnimations();

        // Once helicopters were spawned and the list is empty, the tower only flashes and
        // animates.
        if (Helicopters.Count == 0 && m_squadsCreated)
        {
            return false;
        }

        // Smallest squared distance from any player squad to the tower this frame.
        m_minDistanceFromPlayer = float.PositiveInfinity;

        List<Squad> squads = SoldiersManager.Instance.GetSquads(TeamsEnum.Player);
        for (int i = 0; i < squads.Count; i++)
        {
            Squad squad = squads[i];
            m_distanceFromPlayer = (squad.CenterOfMass - Position).sqrMagnitude;
            if (m_distanceFromPlayer < m_minDistanceFromPlayer)
            {
                m_minDistanceFromPlayer = m_distanceFromPlayer;
            }
        }

        // When even the nearest player squad is farther than the targeting range the tower idles
        // this frame and flags a come-back, so helicopters are spawned once any squad is in range.
        if (squads.Count > 0 && m_minDistanceFromPlayer > DistanceMaxTargetingPlayerSqr)
        {
            ComeBack = true;
            return false;
        }

        // Helicopters are spawned once, on the first frame a player squad is in range.
        if (!m_squadsCreated)
        {
            CreateSquads();
        }

        if (ComeBack)
        {
            ComeBack = false;
        }



        // Before the first helicopter is on screen, the path is rebuilt every 0.5 s, or at once
        // when the target is missing or dead.
        if (m_attacking && !FirstOnScreen)
        {
            IsInAttackArea = false;
            m_pathTimer += Time.deltaTime;
            if (m_pathTimer > 0.5f || m_target == null || m_target.IsDead)
            {
                UpdatePath();
            }
        }
        else if (m_attacking && FirstOnScreen)
        {
            if (!IsInAttackArea)
            {
                // On entering the attack area, the target position is captured once; this step
                // needs a non-null m_target.
                IsInAttackArea = true;
                LastTargetPosition = m_target.Position;
            }

            // UpdatePredictedDirection resets this timer, so a sample is taken about every
            // PredictionPeriod.
            m_predictingTimer += Time.deltaTime;
            if (m_predictingTimer > PredictionPeriod)
            {
                UpdatePredictedDirection();
            }
            
        }
        

        return false;
     
    }

    /// <summary>
    /// Finds a target first if there is none.
    /// </summary>
    public void CheckSideDirection()
    {
        if (m_target == null)
        {
            FindTarget();
        }

        Vector3 pos = m_target.Position - Position;

        // Compares the x and z of the offset from tower to target; an offset of (2, 0, 5) gives 2
        // < 5, so SideDirection is -1.
        if (pos.x < pos.z)
        {
            SideDirection = -1;
        }
        else
        {
            SideDirection = 1;
        }
    }

    /// <summary>
    /// Above 75% life there is no flash. Lower bands shorten the pause between flashes, and at 10%
    /// or below the defaults apply (0.15 s flash, no pause), so the tower flashes continuously.
    /// </summary>
    private void UpdateLifeColor()
    {
        if (IsDead)
        {
            return;
        }

        float percent = Life / (float)m_initialLife;

        float period = 0.15f;
        float delay = 0.0f;
        if (percent > 0.75f)
        {
            return;
        }
        else if (percent > 0.6f)
        {
            period = 0.25f;
            delay = 1f;
        }
        else if (percent > 0.4f)
        {
            period = 0.25f;
            delay = 0.5f;
        }
        else if (percent > 0.1f)
        {
            period = 0.15f;
            delay = 0.25f;
        }

        // The flash waits for the band's delay to pass after the previous flash.
        m_timeBetweenLifeColor += Time.deltaTime;
        if (m_timeBetweenLifeColor < delay)
        {
            return;
        }

        m_lifeColorTimer += Time.deltaTime;

        // A sine of 0.6 gives (1.2 − 1) × 0.5 = 0.1, then 0.1 % 0.25 + 0.2 = 0.3; since float %
        // keeps the sign, the grey stays within about -0.05..0.45.
        float color = ((Mathf.Sin(m_lifeColorTimer * Mathf.PI / period) * 2f) - 1f) * 0.5f;
        color = color % 0.25f + 0.2f;
        // The alpha is copied from the Visual sprite so the flash does not change transparency.
        m_lifeColor = new Color(color, color, color, m_ruche.Visual.color.a);

        MeshRenderer[] renderers = GameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in renderers)
        {
            renderer.material.SetColor("_AddColor", m_lifeColor);
        }


        // After one period, the added colour returns to black and the pause between flashes
        // restarts.
        if (m_lifeColorTimer > period)
        {
            m_lifeColorTimer = 0f;
            m_timeBetweenLifeColor = 0f;

            renderers = GameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in renderers)
            {
                renderer.material.SetColor("_AddColor", Color.black);
            }
        }
    }

    public override void Stop()
    {
        
    }

    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;
    }

    public void StartAttacking()
    {
        m_attacking = true;
    }

    public void EndAttacking()
    {
        m_attacking = false;
    }

    public void StartReloading()
    {
        m_reloading = true;
    }

    public void EndReloading()
    {
        m_reloading = false;
    }

    public void UpdateTarget()
    {
        // The integer Random.Range excludes its maximum, so it returns -1 or 0; 0 is mapped to 1,
        // which gives each side an equal chance.
        RotationSide = UnityEngine.Random.Range(-1, 1);
        if (RotationSide != -1)
        {
            RotationSide = 1;
        }

        FindTarget();
        UpdatePath();
    }

    /// <summary>
    /// Wraps to 0 on reaching 1 so the helicopter keeps going round the closed loop.
    /// </summary>
    public void IncrementCurvePercent(HeliPigment helico)
    {
        helico.CurvePercent += CurveIncrement;

        if (helico.CurvePercent >= 1.0f)
            helico.CurvePercent = 0.0f;
    }

    /// <summary>
    /// Returns the position of the given helico on the curve.
    /// </summary>
    public Vector3 GetCurvePosition(
        HeliPigment helico,
        float offset = 0f)
    {
        // Maps the 0..1 percent to a curve index; for a 100-point curve, 0.37 gives index 37. A
        // percent of exactly 1 would index past the end, which IncrementCurvePercent avoids by
        // wrapping on reaching 1.
        int curvePosition = Mathf.FloorToInt(helico.CurvePercent * m_curvePositionsArray.Length);

        Vector3 closestPoint = m_curvePositionsArray[curvePosition];

        // Looks ahead up to three following points (index 37 checks 38–40, never wrapping past the
        // end) and keeps whichever point is nearer the helicopter than the current best.
        for (int i = curvePosition + 1; i < m_curvePositionsArray.Length && i < curvePosition + 4; i++)
        {
            var previousDist = helico.Position - closestPoint;
            var currentDist = helico.Position - m_curvePositionsArray[i];

            if (previousDist.sqrMagnitude > currentDist.sqrMagnitude)
                closestPoint = m_curvePositionsArray[i];
        }

        if (helico.CurvePercent < 0f)
            helico.CurvePercent = 0f;

        return closestPoint;
    }

    /// <summary>
    /// The first helicopter added becomes FirstHelicopter, and each later one is linked as the Son
    /// of the previous one. The one added when the count is HelicopterSpawnCount − 1 is flagged
    /// last. With 3 spawns, indices are 0 (first), 1 and 2 (last); with 1 spawn, the single
    /// helicopter is flagged first only. Returns the index in the list.
    /// </summary>
    public int AddHelicopter(HeliPigment helico)
    {
        int numHelicopter = Helicopters.Count;

        if (Helicopters.Count == 0)
        {
            FirstHelicopter = helico;
            helico.IsFirst = true;
        }
        else
        {
            Helicopters[numHelicopter - 1].Son = helico;
            helico.Parent = Helicopters[numHelicopter - 1];
            if (Helicopters.Count == HelicopterSpawnCount - 1)
            {
                LastHelicopter = helico;
                helico.IsLast = true;
            }
        }

        Helicopters.Add(helico);

        return numHelicopter;
    }


    public Vector3 GetTargetPosition()
    {
        // Reads the live target while it is alive; otherwise it returns the position cached by the
        // last update.
        if (m_target != null && !m_target.IsDead)
        {
            LastTargetPosition = m_target.Position;
        }

        return LastTargetPosition;
    }

    public Vector3 GetPredictedDirection()
    {
        // Scales the last sampled displacement by the elapsed part of the period; a move of (1, 0,
        // 0) with 0.05 s elapsed gives (0.5, 0, 0).
        return m_predictedDirection * m_predictingTimer / (PredictionPeriod);
    }

    public Vector3 UpdatePredictedDirection()
    {
        // The displacement since the previous sample; the first sample is measured from
        // m_lastPosition's default of zero. The method returns the cached target position, not
        // this direction.
        m_predictedDirection = m_target.Position - m_lastPosition;
        m_lastPosition = m_target.Position;

        m_predictingTimer = 0.0f;

        return LastTargetPosition;
    }

    protected override void InternalKill()
    {
        // Position updates stop before the death coroutine, which is run on the m_ruche component.
        m_ruche.UpdatePosition = false;
        OnKillArmoredUnit();
        ResetColorVehicle();

        m_ruche.StartCoroutine(DeadAnimation());
    }

    private IEnumerator DeadAnimation()
    {
        AudioController.Play("Fol_Veh_Hive_Death");

        Squad.ComputeCenterOfMass();
        Squad.Remove(this);

        TweenScale tweenScale = GameObject.GetComponent<TweenScale>();
        // Duration is read before the tween is enabled; if it was disabled, it is 0, so the tilt
        // is instant and the final wait is zero.
        float deadAnimDuration = tweenScale.enabled ? tweenScale.duration : 0f;

        // mort de l'heli de guerre : décollage
        tweenScale.enabled = true;
        // The integer range yields -1, 0 or 1, so the tilt is -6 degrees one time in three and 6
        // degrees otherwise.
        float maxAngle = UnityEngine.Random.Range(-1, 2) == 0 ? -6f : 6f;
        Quaternion targetRotation = Quaternion.identity * Quaternion.Euler(Camera.main.transform.forward * maxAngle);
        TweenRotation rotationAnimation = TweenRotation.Begin(GameObject.transform.GetChild(0).gameObject, deadAnimDuration * 0.75f, targetRotation);
        rotationAnimation.delay = deadAnimDuration * 0.25f;

        // mort des helicos
        for (int i = Helicopters.Count - 1; i > -1; --i)
        {
            // Helicopters are killed from last to first, 0.2 s apart; three helicopters take about
            // 0.6 s.
            yield return new WaitForSeconds(0.2f);

            Helicopters[i].Kill(true);
        }

        yield return new WaitForSeconds(0.1f);

        ShowSmoke((m_ruche as RucheMonoBehavior).Smoke2);

        yield return new WaitForSeconds(0.15f);

        ShowSmoke((m_ruche as RucheMonoBehavior).Smoke1);

        yield return new WaitForSeconds(deadAnimDuration * 0.75f);
    }

    private void ShowSmoke(Transform parent)
    {
        // The smoke is parented at zero local offset. Its scale is forced to zero and then tweened
        // to one over 2 s; the first two curve keys are removed and replaced by 0→0, 0.1→0.3 and
        // 1→1, so it pops quickly and then grows slowly.
        GameObject feedback = GameObjectExtension.Instantiate("Feedbacks/Smoke", Vector3.zero, Quaternion.identity);
        feedback.transform.parent = parent;
        feedback.transform.localPosition = Vector3.zero;
        feedback.transform.localScale = Vector3.one;

        TweenScale.Begin(feedback, 0f, Vector3.zero);
        TweenScale effectAnimation = TweenScale.Begin(feedback, 2f, Vector3.one);
        effectAnimation.animationCurve.RemoveKey(0);
        effectAnimation.animationCurve.RemoveKey(0);
        effectAnimation.animationCurve.AddKey(0f, 0f);
        effectAnimation.animationCurve.AddKey(0.1f, 0.3f);
        effectAnimation.animationCurve.AddKey(1f, 1f);
    }

    public void UpdatePath()
    {
        // Does nothing without a target; otherwise it caches the target position and restarts the
        // 0.5 s rebuild timer.
        if (m_target != null)
        {
            LastTargetPosition = m_target.Position;
            ComputePath(true);
            m_pathTimer = 0.0f;
        }
    }

    private void FindTarget()
    {
        // Gathers every unit of every player squad and leaves m_target unchanged if there are
        // none.
        List<Unit> targets = new List<Unit>();

        List<Squad>.Enumerator enumerator = SoldiersManager.Instance.GetSquads(TeamsEnum.Player).GetEnumerator();
        Squad squad;
        while (enumerator.MoveNext())
        {
            squad = enumerator.Current;
            targets.AddRange(squad.Units);
        }        
        if (targets.Count < 1)
        {
            return;
        }


        // A random unit is the fallback. Any unit closer than 1000 squared (about 31.6 units) to
        // some player squad's centre of mass replaces it, and the closest such unit wins.
        Unit finalTarget = targets[UnityEngine.Random.Range(0, targets.Count)];
        float dist = 1000;

        for (int i = 0; i < targets.Count; i++)
        {
            Unit target = targets[i];

            enumerator = SoldiersManager.Instance.GetSquads(TeamsEnum.Player).GetEnumerator();
            while (enumerator.MoveNext())
            {
                squad = enumerator.Current;
                float currentDist = (target.Position - squad.CenterOfMass).sqrMagnitude;
                if (currentDist < dist)
                {
                    finalTarget = target;
                    dist = currentDist;
                }
            }
        }
        

        m_target = finalTarget;
    }

    /// <summary>
    /// Anchor choice: In for the last corner unless a bypass is needed, else Right when
    /// RotationSide is -1, else Out. The corner is the midpoint between target and anchor plus a
    /// sideways offset of 0.6 × AmplitudeCurve × the rotated target-to-anchor vector; with an
    /// anchor 40 units away and AmplitudeCurve 1, the offset is 24, under the default cap of 50.
    /// </summary>
    private Vector3 ComputeLeftPosition(bool lastCorner = false)
    {
        Vector3 position = Vector3.zero;

        if (lastCorner && !m_byPassNeeded)
        {
            position = InPosition - m_target.Position;
        }
        else if (RotationSide == -1)
        {
            position = RightPosition - m_target.Position;
        }
        else
        {
            position = OutPosition - m_target.Position;
        }

        Vector3 amplitude = GenericTool.QuaternionRotLeft * position * CorrectionAmplitude * m_ruche.AmplitudeCurve;

        if (amplitude.sqrMagnitude > MaxCurveAmplitude * MaxCurveAmplitude)
        {
            amplitude = amplitude.normalized * MaxCurveAmplitude;
        }

        Vector3 targetPosition = m_target.Position + position * 0.5f + amplitude;

        return targetPosition;
    }

    /// <summary>
    /// Mirror of ComputeLeftPosition using QuaternionRotRight; its non-last anchor is Out when
    /// RotationSide is -1, else Left.
    /// </summary>
    private Vector3 ComputeRightPosition(bool lastCorner = false)
    {
        Vector3 position = Vector3.zero;

        if (lastCorner && !m_byPassNeeded)
        {
            position = InPosition - m_target.Position;
        }
        else if (RotationSide == -1)
        {
            position = OutPosition - m_target.Position;
        }
        else
        {
            position = LeftPosition - m_target.Position;
        }

        Vector3 amplitude = GenericTool.QuaternionRotRight * position * CorrectionAmplitude * m_ruche.AmplitudeCurve;

        if (amplitude.sqrMagnitude > MaxCurveAmplitude * MaxCurveAmplitude)
        {
            amplitude = amplitude.normalized * MaxCurveAmplitude;
        }

        Vector3 targetPosition = m_target.Position + position * 0.5f + amplitude;

        return targetPosition;
    }

    private void ComputePath(bool updateCompute = false)
    {
        Vector3 targetPosition = m_target.Position;

        // Loop order is In, Reload, Out, first corner, target, last corner, an optional detour
        // point, then In, Reload, Out again, so the sampled curve starts and ends at the tower.
        m_curveWaypoints = new List<Vector3>()
        {
            InPosition,
            ReloadingPosition,
            OutPosition
        };

        // Calculate target positions.
        m_byPassNeeded = (OutPosition - targetPosition).sqrMagnitude < (InPosition - targetPosition).sqrMagnitude;

        if (RotationSide != -1)
        {
            m_curveWaypoints.Add(ComputeLeftPosition());
            m_curveWaypoints.Add(targetPosition);
            m_curveWaypoints.Add(ComputeRightPosition(true));
        }
        else
        {
            m_curveWaypoints.Add(ComputeRightPosition());
            m_curveWaypoints.Add(targetPosition);
            m_curveWaypoints.Add(ComputeLeftPosition(true));
        }

        if (m_byPassNeeded)
        {
            if (RotationSide != -1)
            {
                m_curveWaypoints.Add(RightPosition);
            }
            else
            {
                m_curveWaypoints.Add(LeftPosition);
            }
        }

        m_curveWaypoints.Add(InPosition);
        m_curveWaypoints.Add(ReloadingPosition);
        m_curveWaypoints.Add(OutPosition);

        // The waypoints are sampled into m_curvePositionsArray, and the fraction step is derived
        // from the resulting point count.
        CatMullRom.CatmullRom(m_curveWaypoints.ToArray(), out m_curvePositionsArray, 10);

        CurveIncrement = 1f / m_curvePositionsArray.Length;
        float percent = 0f;

        foreach (var p in m_curvePositionsArray)
        {
            // Unity's Vector3 == allows a tiny tolerance, so these fractions are set only when a
            // sampled point lands on the target or first corner; otherwise they keep their
            // previous values.
            if (p == targetPosition)
                PercentTargetPlayerOnCurve = percent;

            else if (p == m_curveWaypoints[3])
                PercentFirstCorner = percent;

            percent += CurveIncrement;
        }

        // Appended after sampling, so this changes only the waypoint list, not the curve.
        m_curveWaypoints.Add(InPosition);
    }

    protected override void InternalHit()
    {
        // The hit animation is added only when none is running, so repeated hits do not stack.
        if (GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    public override void Shoot()
    {
    }

    #endregion
}
