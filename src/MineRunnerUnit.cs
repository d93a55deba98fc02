using UnityEngine;

public class MineRunnerUnit : Unit
{
    /// <summary>
    /// Only the ground and running states exist for now.
    /// </summary>
    private enum RunningBombState
    {
        GROUND,
        RUNNING,
        
    }

    private RunningBombState m_state;
    private float m_lifeTime;
    private MineRunnerMonobehavior m_monobehavior;

    public override void Initialize()
    {
        base.Initialize();
        // Looks up the behaviour holding LifePoints and SpawnDelay on the same object.
        m_monobehavior = GameObject.GetComponent<MineRunnerMonobehavior>();
    }

    public override float Spacing
    {
        get { return 1f; }
    }

    public override float Radius
    {
        get { return 1f; }
    }

    public override bool HasDestination
    {
        get { return m_state == RunningBombState.RUNNING && Squad.TargetSquad != null; }
    }

    /// <summary>
    /// Lies on the ground for SpawnDelay seconds, then runs straight for the target squad's centre
    /// of mass on the ground plane at the team's soldier speed. Returns true while running.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        m_lifeTime += Time.deltaTime;

        if (m_state == RunningBombState.GROUND)
        {
            if (m_lifeTime > m_monobehavior.SpawnDelay)
            {
                m_state = RunningBombState.RUNNING;
            }
            return false;
        }

        if (stopMove || Squad.TargetSquad == null)
        {
            return false;
        }

        Destination = Squad.TargetSquad.CenterOfMass;
        Vector3 delta = Destination - Position;
        delta.y = 0f;
        float step = TeamInformation.SoldierSpeed * Time.deltaTime;
        if (delta.sqrMagnitude > step * step)
        {
            Position += delta.normalized * step;
        }
        else
        {
            Position = new Vector3(Destination.x, 0f, Destination.z);
        }
        return true;
    }

    /// <summary>
    /// Once released the runner cannot be stopped.
    /// </summary>
    public override void Stop()
    {
    }
}
