/*
 * Drives a boss tank through a small state machine held in m_animationState. SetDestination builds
 * a waypoint list and enters PrepareMoving. UpdatePrepareMoving turns the hull toward the current
 * waypoint and then switches to Moving, after which UpdateInternal steers, eases and advances
 * along the waypoints each frame. FindTarget picks the nearest unit in range with a clear line and
 * stamps m_dontMoveTimer, which keeps the boss still for at least a second afterwards. Hits tint
 * the materials and add smoke, and InternalKill sets Death, which UpdateInternal turns into a
 * death animation followed by removal from the squad.
 */
using System.Collections.Generic;
using Assets.Code.Gameplay.AI;
using UnityEngine;

public class Boss : Unit
{
    /// <summary>
    /// Phase of the boss. UpdateInternal checks Death, Dead, Shooting and PrepareMoving in that
    /// order before any movement code runs, and GetCurrentState reports the phase as text.
    /// </summary>
    public enum AnimationState
    {
        None,
        PrepareMoving,
        Moving,
        Shooting,
        Death,
        Dead
    }

    private BossMonoBehavior m_bossMonoBehavior;

    /// <summary>
    /// Reused by SetDestination for navmesh queries; during a boss fight it is replaced by a fresh
    /// two-corner path.
    /// </summary>
    private NavMeshPathWrapper m_path;
    private AnimationState m_animationState;

    /// <summary>
    /// Path corners after the starting one, indexed by m_currentWaypoint, which SetDestination
    /// resets to 0. Null means there is nothing to follow, and UpdateInternal then reports false.
    /// </summary>
    private Vector3[] m_waypoints;
    private int m_currentWaypoint;
    private Shell.ShellPathInfos m_shellPathInfos;

    /// <summary>
    /// Time of the last target acquisition in FindTarget. Movement resumes only once at least one
    /// second has passed since then.
    /// </summary>
    public float m_dontMoveTimer;
    /// <summary>
    /// Set when the boss first comes within 5 units of a waypoint, so the end-move animation and
    /// turret nod play once per path; SetDestination clears it.
    /// </summary>
    private bool m_isSlowing = false;
    /// <summary>
    /// Smoke stage reached: 0 for none, 1 after dropping below half life, 2 after dropping below a
    /// third.
    /// </summary>
    private int m_damageIndex = 0;

    /// <summary>
    /// Earliest Time.time at which FindTarget searches again.
    /// </summary>
    private float m_timeNextTargetCheck = 0;

    /// <summary>
    /// Scratch list that FindTarget clears and refills on each search.
    /// </summary>
    private readonly List<Unit> m_unitsToShoot = new List<Unit>();

    /// <summary>
    /// Spawns the boss squad at the spawn point, disables squad-level shooting and sets the spawn
    /// point's name as the area the first unit defends.
    /// </summary>
    public static Squad Create(GameObject spawnPoint)
    {
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Boss"), 100, spawnPoint.transform.position, null, 0, true, string.Empty, false, false, false, true);
        squad.DisableShoot = true;
        squad.FirstUnit.AreaToDefend = spawnPoint.name;

        return squad;
    }

    public override float Spacing
    {
        get { return 2f; }
    }

    public override float Radius
    {
        get { return 8f; }
    }

    public override bool HasDestination
    {
        get { return false; }
    }

    public override void Initialize()
    {
        base.Initialize();

        // Waypoints
        if (m_path == null)
            m_path = new NavMeshPathWrapper();

        // Needed before SetMaterialColor and the CylinderSize read below, since both dereference
        // it.
        m_bossMonoBehavior = GameObject.GetComponent<BossMonoBehavior>();

        Animations = new List<UnitAnimation>();
        Animations.Add(new TankVibration(0.1f, 1f));

        SetMaterialColor();

        CylinderSize = m_bossMonoBehavior.CylinderSize;

        //Remove squad's group
        Object.Destroy(Squad.SquadCollider.gameObject);

        // Each component implementing IShootBehavior supplies a handler, which is bound here to
        // this boss and its configuration component.
        MonoBehaviour[] mbs = GameObject.GetComponents<MonoBehaviour>();
        foreach (var monoBehaviour in mbs)
        {
            if (monoBehaviour is IShootBehavior)
            {
                IShoot shootBehavior = (monoBehaviour as IShootBehavior).GetHandler();
                shootBehavior.Initialize(this, m_bossMonoBehavior);
            }
        }
    }

    public override void Stop()
    {
        m_waypoints = null;
    }

    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        // Copies the team values, then overrides speed and shooting stats with the boss
        // component's own. m_bossMonoBehavior must already be set; Initialize and
        // InitializePosition both set it.
        m_teamInformation = new TeamInformation(teamInfos);

        m_teamInformation.SoldierSpeed = m_bossMonoBehavior.Speed;
        m_teamInformation.ShootAreaDamage = m_bossMonoBehavior.ShootAreaDamage;
        m_teamInformation.ShootDamage = m_bossMonoBehavior.ShootDamage;
        m_teamInformation.ShootRange = m_bossMonoBehavior.ShootRange;
        m_teamInformation.ShootRate = m_bossMonoBehavior.ShootRate;
        m_teamInformation.StopToFire = true;
    }

    public override string GetCurrentState()
    {
        return m_animationState.ToString();
    }

    /// <summary>
    /// Per-frame update. It returns true while waypoints remain, on the single Death frame, and
    /// while the start-move animation plays.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        // Death is a one-frame transition set by InternalKill: the vibration is swapped for the
        // death animation, the AI tree is stopped, and the state moves on to Dead.
        if (m_animationState == AnimationState.Death)
        {
            Animations.Add(new BossDeath(1f));
            Animations.Remove(GetAnimation<TankVibration>());

            if (Squad.AITree != null)
                Squad.AITree.Stop();             // We avoid the unit trying to use skills, we don't want the boss to cast a spell...

            m_animationState = AnimationState.Dead;
            return true;
        }

        if (m_animationState == AnimationState.Dead)
        {
            // Once no BossDeath animation is found, an AvoidCylinder is left on the ground at the
            // boss's position and the boss is removed from its squad.
            if (GetAnimation<BossDeath>() == null)
            {
                GameObjectExtension.Instantiate("AvoidCylinder", new Vector3(Position.x, 0f, Position.z), Quaternion.identity);
                Squad.Remove(this);
            }

            return m_waypoints != null;
        }

        // Shooting and PrepareMoving skip the movement code below; PrepareMoving does its own hull
        // turning.
        if (m_animationState == AnimationState.Shooting)
        {
            return m_waypoints != null;
        }

        if (m_animationState == AnimationState.PrepareMoving)
        {
            UpdatePrepareMoving();
            return m_waypoints != null;
        }

        if (IsDead || stopMove)
        {
            return false;
        }

        // A current target from FindTarget keeps the boss in place.
        if (Target != null)
        {
            return false;
        }

        // TURRET orientation
        if (m_waypoints != null && m_currentWaypoint < m_waypoints.Length)
        {
            Vector3 waypoint = m_waypoints[m_currentWaypoint];

            var delta = waypoint - Position;

            delta.y = 0;

            // Turret yaw is read as 0 to 360 degrees, so any value outside 0 to 5 (358, for
            // example) counts as turned. RotateTowards then swings it back toward straight ahead
            // at RotationSpeed degrees per second.
            Quaternion localRotation = m_bossMonoBehavior.Turret.transform.localRotation;
            Vector3 eulerAngles = localRotation.eulerAngles;
            if (Mathf.Abs(eulerAngles.y) > 5.0f)
                m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(m_bossMonoBehavior.Turret.transform.localRotation, Quaternion.identity, Time.deltaTime * m_bossMonoBehavior.RotationSpeed * 1);
        }

        // MOVING
        if (TeamInformation.StopToFire && Target != null)
            return false;

        // if the boss wave stopped for a few time then it can move again
        if (m_waypoints != null && Time.time - m_dontMoveTimer >= 1)
        {
            // While the start-move animation added by UpdatePrepareMoving is still running, the
            // boss waits and reports that it is moving.
            if (GetAnimation<BossPrepareMoveAnimation>() != null)
                return true;

            if (m_currentWaypoint >= m_waypoints.Length)
            {
                m_waypoints = null;
                return false;
            }

            // Scrolls the track texture so the treads look like they are turning while the boss
            // drives.
            UpdateMovingAnimation();

            Vector3 waypoint = m_waypoints[m_currentWaypoint];

            Vector3 delta = waypoint - Position;
            delta.y = 0.0f;

            Quaternion localRotation = m_bossMonoBehavior.Turret.transform.localRotation;
            Vector3 eulerAngles = localRotation.eulerAngles;
            if (Mathf.Abs(eulerAngles.y) > 5.0f)
                m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(m_bossMonoBehavior.Turret.transform.localRotation, Quaternion.identity, Time.deltaTime * m_bossMonoBehavior.RotationSpeed);
            // The hull turns in place until the signed angle between its forward and the flat
            // delta is within 5 degrees. Only then does it translate, so it never drives sideways.
            if (Mathf.Abs(GenericTool.AngleSigned(delta, GameObject.transform.rotation * Vector3.forward, Vector3.up)) > 5.0f)
            {
                GameObject.transform.rotation = Quaternion.RotateTowards(GameObject.transform.rotation, Quaternion.LookRotation(delta), Time.deltaTime * m_bossMonoBehavior.RotationSpeed);
            }
            else
            {
                float distance = delta.magnitude;

                // Within 5 units of a waypoint, the end-move animation starts and the turret tilts
                // 10 degrees on its pitch axis.
                if (distance < 5.0f && !m_isSlowing)
                {
                    Animations.Add(new BossEndMoveAnimation());

                    var rotation = Quaternion.Euler(10f, m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y, m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.z);
                    var tween = TweenRotation.Begin(m_bossMonoBehavior.Turret, 0.3f, rotation);
                    // Removing key 1 and adding keys at 0.3 (value 1) and 1 (value 0) makes the
                    // tween reach the tilt at 30% of its duration and return by the end, a short
                    // nod.
                    tween.animationCurve.RemoveKey(1);
                    tween.animationCurve.AddKey(0.3f, 1);
                    tween.animationCurve.AddKey(1, 0);

                    m_isSlowing = true;
                }

                // Only the last waypoint eases in, at twice the remaining distance clamped between
                // SpeedSlow and SoldierSpeed. With 100 and 50: 30 units out gives min(100, 60) =
                // 60, and 10 units out gives 20, raised to 50. Earlier waypoints use full
                // SoldierSpeed.
                float speed = Mathf.Max(m_bossMonoBehavior.SpeedSlow, Mathf.Min(TeamInformation.SoldierSpeed, distance * 2f));
                if (m_currentWaypoint != m_waypoints.Length - 1)
                    speed = TeamInformation.SoldierSpeed;

                // Distance covered this frame, as a scalar: at speed 60 and a 0.02 s frame it is
                // 1.2 units.
                var stepVector = speed * Time.deltaTime;

                // we check if we are close enough to the destination
                if (GenericTool.GetDistanceWithoutYSq(waypoint, Position) > stepVector * stepVector)
                {
                    // Fraction of the flat delta to cover, for example 1.2 of 30 units gives 0.04;
                    // y stays 0. When the step would reach or pass the waypoint, the else branch
                    // snaps onto it instead.
                    float traveled = stepVector / distance;
                    Position = new Vector3(Position.x + traveled * delta.x, 0, Position.z + traveled * delta.z);
                }
                else
                {
                    Position = new Vector3(waypoint.x, 0, waypoint.z);
                    // After the last waypoint the path is cleared and the run loop is exchanged
                    // for the stop and idle sounds.
                    m_currentWaypoint++;

                    if (m_currentWaypoint >= m_waypoints.Length)
                    {
                        m_waypoints = null;

                        // Sound names embed TankLevel, so level 2 gives Fol_Veh_Tank02_Run_Lp.
                        AudioController.Stop("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Run_Lp");
                        AudioController.Play("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Run_Stop");
                        AudioController.Play("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Static_Lp");
                    }
                }
            }
        }

        return m_waypoints != null;
    }

    private void UpdateMovingAnimation()
    {
        // Scrolls the tread texture vertically by 10 units per second.
        Vector2 offset = m_bossMonoBehavior.Tracks.renderer.material.GetTextureOffset("_MainTex");
        m_bossMonoBehavior.Tracks.renderer.material.SetTextureOffset("_MainTex", offset + new Vector2(0.0f, Time.deltaTime * 10));
    }

    /// <summary>
    /// Called each frame in PrepareMoving. It recentres the turret and turns the hull toward the
    /// current waypoint. Once aligned within 5 degrees, it drops a track decal, starts the
    /// start-move animation, tips the turret the other way, switches to Moving and starts the run
    /// sounds.
    /// </summary>
    private void UpdatePrepareMoving()
    {
        // A failed SetDestination leaves no waypoints, so the boss stays in PrepareMoving without
        // turning.
        if (m_waypoints == null)
            return;

        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
            return;

        //TURRET
        Vector3 waypoint = m_waypoints[m_currentWaypoint];
        Vector3 delta = waypoint - Position;
        delta.y = 0.0f;

        Quaternion localRotation = m_bossMonoBehavior.Turret.transform.localRotation;
        Vector3 eulerAngles = localRotation.eulerAngles;
        if (Mathf.Abs(eulerAngles.y) > 5.0f)
            m_bossMonoBehavior.Turret.transform.localRotation = Quaternion.RotateTowards(m_bossMonoBehavior.Turret.transform.localRotation, Quaternion.identity, Time.deltaTime * m_bossMonoBehavior.RotationSpeed);

        if (Mathf.Abs(GenericTool.AngleSigned(delta, GameObject.transform.rotation * Vector3.forward, Vector3.up)) > 5.0f)
        {
            GameObject.transform.rotation = Quaternion.RotateTowards(GameObject.transform.rotation, Quaternion.LookRotation(delta), Time.deltaTime * m_bossMonoBehavior.RotationSpeed);
        }
        else
        {
            // The track decal sits 0.1 units above the ground, turned to match the hull's heading.
            GameObject track = GameObjectExtension.Instantiate("Feedbacks/Track", Position + new Vector3(0.0f, 0.1f, 0f), Quaternion.Euler(90f, GameObject.transform.rotation.eulerAngles.y - 90, 0f));

            Animations.Add(new BossPrepareMoveAnimation());
            m_animationState = AnimationState.Moving;

            var rotation = Quaternion.Euler(-10f, m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.y, m_bossMonoBehavior.Turret.transform.localRotation.eulerAngles.z);
            var tween = TweenRotation.Begin(m_bossMonoBehavior.Turret, 0.3f, rotation);
            tween.animationCurve.RemoveKey(1);
            tween.animationCurve.AddKey(0.3f, 1);
            tween.animationCurve.AddKey(1, 0);

            AudioController.Play("Fol_Veh_TankGen_Run_Start_Rnd");
            AudioController.Play("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Run_Lp");
            AudioController.Stop("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Static_Lp");
        }
    }

    /// <summary>
    /// Builds the waypoint list toward destination and enters PrepareMoving even when no path is
    /// found. destination is written back as the last corner, since the navmesh may have moved it.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
            return false;

        m_currentWaypoint = 0;
        m_path.ClearCorners();

        bool PathExist;

        // During a boss fight the navmesh is bypassed with a straight path from the current
        // position.
        if (!BossGeneric.IsBossFighting)
        {
            PathExist = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
        }
        else
        {
            PathExist = true;
            m_path = new NavMeshPathWrapper(new[] { Position, destination }, NavMeshPathStatus.PathComplete);
        }

        if (PathExist)
        {
            // we skip the first way point as this is the same as the position
            if (m_path.corners.Length >= 2)
            {
                // we copy all way point and skip the first one that is the position of the squad
                m_waypoints = new Vector3[m_path.corners.Length - 1];
                System.Array.Copy(m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1);

                // we recompute the destination as the nav mesh can asjuste it to make it reachable
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else
            {
                m_waypoints = null;
                PathExist = false;
            }
        }
        else
        {
            m_waypoints = null;
        }

        Destination = destination;
        // Reached even when PathExist is false; with m_waypoints null, UpdateInternal then reports
        // false.
        m_animationState = AnimationState.PrepareMoving;
        m_isSlowing = false;

        return PathExist;
    }

    /// <summary>
    /// Throttled search. The current target is kept while it is a leader or alive and still within
    /// ShootRange on the flat plane. Otherwise the nearest unit of the given squads within
    /// ShootRange is chosen.
    /// </summary>
    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (m_timeNextTargetCheck > Time.time)
            return;

        if (Target != null)
        {
            if (Target.IsLeader || !Target.IsDead)
            {
                Vector3 delta = Target.Position - Position;
                delta.y = 0.0f;
                if (delta.sqrMagnitude < TeamInformation.ShootRange * TeamInformation.ShootRange)
                    return;
            }
        }

        m_unitsToShoot.Clear();
        for (int i = 0; i < squadsInRange.Count; ++i)
            m_unitsToShoot.AddRange(squadsInRange[i].Units);

        Target = null;

        Vector3 vectorDelta = Vector3.zero;
        Vector3 vectorDirection = Vector3.zero;
        float minDelta = float.MaxValue;

        for (int i = 0; i < m_unitsToShoot.Count; ++i)
        {
            Unit sold = m_unitsToShoot[i];

            if (sold == null)
                continue;

            vectorDelta = sold.Position - Position;
            vectorDelta.y = 0.0f;

            var delta = vectorDelta.sqrMagnitude;
            // Squared distances are compared, so a ShootRange of 20 accepts anything under 400.
            if (delta < TeamInformation.ShootRange * TeamInformation.ShootRange && delta < minDelta)
            {
                minDelta = delta;
                vectorDirection = vectorDelta;
                Target = sold;
            }
        }

        m_timeNextTargetCheck = Time.time + 0.1f;

        if (Target != null)
        {
            Ray ray = new Ray(Position, vectorDirection);

            // Any hit on the Not Walkable layer between the boss and the target, up to the
            // target's distance, drops the target and delays the next search to 0.3 s.
            if (Physics.Raycast(ray, Mathf.Sqrt(minDelta), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                // next check
                Target = null;
                m_timeNextTargetCheck = Time.time + 0.3f;
            }
        }

        if (Target != null)
        {
            // Holds the boss in place: UpdateInternal moves only once Time.time is at least one
            // second past this.
            m_dontMoveTimer = Time.time;
        }
    }

    /// <summary>
    /// Pushes the player and enemy colours into the _MyColor and _TheirColor shader properties of
    /// the hull, the turret and the tube when present.
    /// </summary>
    protected void SetMaterialColor()
    {
        m_bossMonoBehavior.TankModel.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_bossMonoBehavior.TankModel.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);

        m_bossMonoBehavior.Turret.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        m_bossMonoBehavior.Turret.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);

        if (m_bossMonoBehavior.Turret_Tube != null)
        {
            m_bossMonoBehavior.Turret_Tube.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
            m_bossMonoBehavior.Turret_Tube.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
        }
    }

    /// <summary>
    /// Like SetMaterialColor, but the enemy colour's alpha follows remaining life; 600 of 1000 life
    /// gives alpha 0.6.
    /// </summary>
    protected void SetPaintingPercent(float remainingLifePercent)
    {
        Color playerColor = GameTools.PlayerColor;
        Color enemyColor = GameTools.EnemyColor;
        enemyColor.a = remainingLifePercent;

        m_bossMonoBehavior.TankModel.renderer.material.SetColor("_MyColor", playerColor);
        m_bossMonoBehavior.TankModel.renderer.material.SetColor("_TheirColor", enemyColor);

        m_bossMonoBehavior.Turret.renderer.material.SetColor("_MyColor", playerColor);
        m_bossMonoBehavior.Turret.renderer.material.SetColor("_TheirColor", enemyColor);

        if (m_bossMonoBehavior.Turret_Tube != null)
        {
            m_bossMonoBehavior.Turret_Tube.renderer.material.SetColor("_MyColor", playerColor);
            m_bossMonoBehavior.Turret_Tube.renderer.material.SetColor("_TheirColor", enemyColor);
        }
    }

    public override void Shoot()
    {
        if (m_animationState == AnimationState.Dead || m_animationState == AnimationState.Death)
            return;
    }

    /// <summary>
    /// Enters Death, which the next UpdateInternal turns into the death animation; the idle sound
    /// loop is swapped for the death sound.
    /// </summary>
    protected override void InternalKill()
    {
        Squad.ComputeCenterOfMass();
        m_animationState = AnimationState.Death;

        AudioController.Stop("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Static_Lp");
        AudioController.Play("Fol_Veh_Tank0" + m_bossMonoBehavior.TankLevel + "_Death");

        OnKillArmoredUnit();
        ResetColorVehicle();
    }

    protected override void InternalHit()
    {
        if (Life < 0)
            return;

        float remainingLifePercent = (float)Life / (float)m_bossMonoBehavior.InitialLife;

        SetPaintingPercent(remainingLifePercent);

        // With InitialLife 900, dropping to 400 (below 450) adds the first smoke. Dropping to 250
        // (below 300) then adds the second. A single hit from 500 to 200 adds only the first; the
        // second comes on the next hit.
        if (Life < m_bossMonoBehavior.InitialLife / 2 && m_damageIndex == 0)
        {
            m_damageIndex = 1;
            GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", m_bossMonoBehavior.Smoke1Offset.transform.position, Quaternion.identity);
            smoke.transform.parent = m_bossMonoBehavior.Smoke1Offset.transform;
        }
        else if (Life < m_bossMonoBehavior.InitialLife / 3 && m_damageIndex == 1)
        {
            m_damageIndex = 2;
            GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/Smoke", m_bossMonoBehavior.Smoke2Offset.transform.position, Quaternion.identity);
            smoke.transform.localScale *= 0.85f;
            smoke.transform.parent = m_bossMonoBehavior.Smoke2Offset.transform;
        }

        // Added only when none is running, so hits do not stack hit animations.
        if (GetAnimation<UnitAnimationHit>() == null)
            Animations.Add(new UnitAnimationHit("Hit"));
    }

    /// <summary>
    /// Places the boss with its destination at its own position and fetches the configuration
    /// component that SetTeamInformation reads.
    /// </summary>
    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;

        Position = position;
        Destination = position;

        m_bossMonoBehavior = GameObject.GetComponent<BossMonoBehavior>();
    }
}
