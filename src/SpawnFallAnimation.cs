using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Units dropped from the sky: each falls from the height it has when the animation first runs on
/// it (fallingHeight for a unit still on the ground) to the ground in fallingTime seconds, speeding
/// up, and raises a cloud of smoke (scaled by landingSmokeScale) on landing. One instance can be
/// shared by all the units of a squad: each unit keeps its own clock.
/// </summary>
public class SpawnFallAnimation : UnitAnimation
{
    private readonly float m_landingSmokeScale;
    private readonly float m_fallingHeight;
    private readonly float m_fallingTime;
    private readonly Dictionary<Unit, float> m_timers = new Dictionary<Unit, float>();
    private readonly Dictionary<Unit, float> m_startHeights = new Dictionary<Unit, float>();

    public SpawnFallAnimation(float landingSmokeScale, float fallingHeight, float fallingTime)
        : base("SpawnFallAnimation", 0f)
    {
        m_landingSmokeScale = landingSmokeScale;
        m_fallingHeight = fallingHeight;
        m_fallingTime = fallingTime;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        float timer;
        if (!m_timers.TryGetValue(unit, out timer))
        {
            m_startHeights[unit] = unit.Position.y > 0f ? unit.Position.y : m_fallingHeight;
        }
        timer += deltaTime;
        m_timers[unit] = timer;

        float progress = m_fallingTime > 0f ? Mathf.Clamp01(timer / m_fallingTime) : 1f;
        unit.Position.y = m_startHeights[unit] * (1f - progress * progress);

        if (progress < 1f && !m_disposed)
        {
            return true;
        }

        unit.Position.y = 0f;
        m_timers.Remove(unit);
        m_startHeights.Remove(unit);
        if (!m_disposed)
        {
            GameObject smoke = GameObjectExtension.Instantiate("Feedbacks/SniperHitGround", unit.Position, Quaternion.identity);
            smoke.transform.localScale *= m_landingSmokeScale;
        }
        return false;
    }
}
