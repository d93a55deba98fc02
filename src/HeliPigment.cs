using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy paint helicopter of a HeliTower. The helicopters of a tower take off one after the other,
/// fly the tower's closed loop (hangar, player, hangar), drop the bomb they carry on the player's
/// position as they pass it, and reload when the loop brings them back through the hangar. While
/// the tower has no loop to fly they circle above it.
/// </summary>
public class HeliPigment : FlyingUnit
{
    private enum FlightState
    {
        Waiting,
        Turning,
        Attacking,
        Reloading
    }

    /// <summary>
    /// Every living helicopter.
    /// </summary>
    public static List<HeliPigment> Units = new List<HeliPigment>();

    public HeliPigment Parent;
    public HeliPigment Son;
    public bool IsFirst;
    public bool IsLast;
    public bool EndOfLife;
    public bool BombLaunched;
    /// <summary>
    /// Set once a once-per-wave effect hit it; cleared when it reloads.
    /// </summary>
    public bool WaveAttacked;
    /// <summary>
    /// Progress along the tower's loop, 0..1; negative while waiting to take off.
    /// </summary>
    public float CurvePercent;
    public float FlyingSpeed;
    public Transform ShellParent;

    private HeliPigmentMonoBehavior m_behavior;
    private HeliTower m_ruche;
    private Flying m_flying;
    private Reloading m_reloading;
    private TurningInAir m_turning;
    private FlightState m_state = FlightState.Waiting;
    private float m_launchDelay;
    private float m_timer;
    private GameObject m_bomb;

    public override float Spacing
    {
        get { return 2f; }
    }

    public override float Radius
    {
        get { return 2f; }
    }

    public override bool HasDestination
    {
        get { return m_state == FlightState.Attacking || m_state == FlightState.Reloading; }
    }

    /// <summary>
    /// Spawns a helicopter in its own squad at position (the tower's reloading point).
    /// </summary>
    public static Squad Create(Vector3 position)
    {
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("HeliPigment"), 100, position, null, 0, false, string.Empty, false, true, false, true);
        squad.DisableShoot = true;
        squad.FirstUnit.InitializePosition(position);
        return squad;
    }

    public override void Initialize()
    {
        m_behavior = GameObject.GetComponent<HeliPigmentMonoBehavior>();
        FlyingSpeed = m_behavior.FlyingSpeed;
        ShellParent = m_behavior.ShellParent != null ? m_behavior.ShellParent : GameObject.transform;
        if (m_behavior.FlyingParent == null)
        {
            m_behavior.FlyingParent = GameObject.transform;
        }
        Units.Add(this);
    }

    public override void InitializePosition(Vector3 position)
    {
        Position = position;
        Position.y = 0f;
        Destination = Position;
        GameObject.transform.position = Position;
    }

    /// <summary>
    /// Attaches the helicopter to its tower: it joins the tower's chain and takes off after the
    /// ones before it, loaded with a bomb.
    /// </summary>
    public void SetRuche(HeliTower ruche)
    {
        m_ruche = ruche;
        int index = ruche.AddHelicopter(this);
        m_launchDelay = index * ruche.DelayBetweenHelicopters;

        m_flying = new Flying(this, ruche, m_behavior);
        m_flying.FlyingParent = m_behavior.FlyingParent;
        m_reloading = new Reloading(this, ruche, m_behavior);
        m_reloading.FlyingParent = m_behavior.FlyingParent;
        m_reloading.Speed = m_behavior.ReloadingSpeed;
        m_turning = new TurningInAir(this, ruche, m_behavior);
        m_turning.CenterPosition = ruche.Position;
        m_turning.Radius = m_behavior.TurningRadius;
        m_turning.TimePerCircle = m_behavior.TimePerCircle;

        m_state = FlightState.Waiting;
        m_timer = 0f;
        GetBomb();
    }

    /// <summary>
    /// Takes a new bomb under the helicopter, unless it carries one already.
    /// </summary>
    public void GetBomb()
    {
        BombLaunched = false;
        if (m_bomb != null)
        {
            return;
        }
        m_bomb = GameObjectExtension.Instantiate("Soldiers/HeliShell", ShellParent.position, Quaternion.identity);
        m_bomb.transform.parent = ShellParent;
        ShellFieldBehavior shell = m_bomb.GetComponent<ShellFieldBehavior>();
        if (shell != null)
        {
            // The bomb wakes up when it lands.
            shell.enabled = false;
            shell.EmitterMacroIndex = Squad.MacroItemInformations != null ? Squad.MacroItemInformations.MacroTileIndex : -1;
        }
    }

    public void AttackWave()
    {
        WaveAttacked = true;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();
        if (IsDead || m_ruche == null)
        {
            return false;
        }

        bool hasLoop = m_ruche.CurveIncrement > 0f && !m_ruche.IsDead;
        switch (m_state)
        {
            case FlightState.Waiting:
                m_timer += Time.deltaTime;
                m_flying.UpdateInternal();
                if (m_timer >= m_launchDelay)
                {
                    m_turning.Reset();
                    m_state = FlightState.Turning;
                }
                break;

            case FlightState.Turning:
                m_flying.UpdateInternal();
                if (hasLoop && !m_ruche.ComeBack)
                {
                    CurvePercent = 0f;
                    m_flying.ResetRotation(true);
                    m_state = FlightState.Attacking;
                    break;
                }
                m_turning.UpdateInternal();
                MoveTowardsDestination();
                break;

            case FlightState.Attacking:
                m_flying.UpdateInternal();
                if (!hasLoop)
                {
                    m_turning.Reset();
                    m_state = FlightState.Turning;
                    break;
                }
                if (FollowLoop())
                {
                    m_reloading.Reset();
                    WaveAttacked = false;
                    m_state = FlightState.Reloading;
                    break;
                }
                if (!BombLaunched && CurvePercent >= m_ruche.PercentTargetPlayerOnCurve)
                {
                    LaunchBomb();
                }
                break;

            case FlightState.Reloading:
                m_flying.UpdateInternal(false);
                if (hasLoop)
                {
                    FollowLoop();
                }
                if (m_reloading.UpdateInternal())
                {
                    if (!BombLaunched && m_bomb == null)
                    {
                        GetBomb();
                    }
                    m_state = FlightState.Attacking;
                }
                break;
        }
        return true;
    }

    public override void Stop()
    {
        Destination = Position;
    }

    protected override void InternalHit()
    {
        if (GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    protected override void InternalKill()
    {
        EndOfLife = true;
        Units.Remove(this);

        if (Parent != null)
        {
            Parent.Son = Son;
        }
        if (Son != null)
        {
            Son.Parent = Parent;
        }
        if (m_ruche != null)
        {
            m_ruche.Helicopters.Remove(this);
            m_ruche.CheckLoopSound(this);
        }
        if (m_bomb != null)
        {
            Object.Destroy(m_bomb);
            m_bomb = null;
        }

        AudioController.Play("Fol_Veh_Hive_Death");
        Vector3 wreckPosition = ShellParent != null ? ShellParent.position : Position;
        GameObjectExtension.Instantiate("Feedbacks/TankDestroyed", wreckPosition, Quaternion.identity);
        Destroy();
    }

    /// <summary>
    /// Advances along the tower's loop; returns true when the loop starts over (back at the hangar).
    /// </summary>
    private bool FollowLoop()
    {
        float previous = CurvePercent;
        m_ruche.IncrementCurvePercent(this);
        Destination = m_ruche.GetCurvePosition(this);
        MoveTowardsDestination();
        return CurvePercent < previous;
    }

    private void MoveTowardsDestination()
    {
        Vector3 target = new Vector3(Destination.x, 0f, Destination.z);
        Position = Vector3.MoveTowards(new Vector3(Position.x, 0f, Position.z), target, FlyingSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Lets the carried bomb fall towards where the target is heading.
    /// </summary>
    private void LaunchBomb()
    {
        BombLaunched = true;
        m_flying.ResetRotation();
        if (m_bomb == null)
        {
            return;
        }

        m_bomb.transform.parent = null;
        ShellFieldBehavior shell = m_bomb.GetComponent<ShellFieldBehavior>();
        m_bomb = null;
        if (shell != null)
        {
            Vector3 target = m_ruche.GetTargetPosition() + m_ruche.GetPredictedDirection();
            shell.EnableFall(target, m_behavior.BombFallTime, m_behavior);
        }
    }
}
