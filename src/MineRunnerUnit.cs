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
}
