/*
 * Plays a boss's death: on its first update with a positive time step it spawns a tank-destroyed
 * effect and pauses every other enemy squad.
 */
using UnityEngine;


public class BossDeath : UnitAnimation
{
    private readonly float m_refScale;
    private float m_timerStart;
    private float m_acceleration;
    private float m_timer;
    private int m_step = 0;

    public BossDeath(float refScale = 5)
        : base("TankDeath", 0f)
    {
        m_refScale = refScale;//scale de reference 5
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        // m_timer starts at zero and only decreases, so any positive deltaTime makes it negative
        // on the first call.
        m_timer -= deltaTime;
        BossGenericMonoBehavior boss = unit.GameObject.GetComponent<BossGenericMonoBehavior>();

        if (m_timer < 0)
        {
            GameObject feedback = GameObjectExtension.Instantiate("Feedbacks/TankDestroyed", unit.Position, Quaternion.identity);
            // The effect is raised to the height of the boss body's local offset, not left at the
            // unit's ground position.
            feedback.transform.position = unit.Position + new Vector3(0, boss.Body.transform.localPosition.y, 0);

            // Pausing every enemy squad except the dying unit's own squad stops them from acting
            // during the death sequence.
            foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
            {
                if (squad == unit.Squad)
                    continue;

                squad.Paused = true; 
            }
            return false;
        }

        return true;
    }

}
