using UnityEngine;

/// <summary>
/// Recoil of a unit expelling a shot: its picture is squashed (wider, lower) by up to range world
/// units, bouncing at speed radians per second from the phase offset, and the bounce dies out by
/// timeEnd. direction -1 stretches instead of squashing.
/// </summary>
public class UnitAnimationExpulse : UnitAnimation
{
    private readonly float m_timeEnd;
    private readonly float m_range;
    private readonly float m_speed;
    private readonly float m_offset;
    private readonly float m_direction;

    private float m_timer;

    public UnitAnimationExpulse(string name, float timeEnd, float range, float speed, float offset = 0f, float direction = 1f)
        : base(name, 0f)
    {
        m_timeEnd = timeEnd;
        m_range = range;
        m_speed = speed;
        m_offset = offset;
        m_direction = direction;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_timer += deltaTime;
        if (m_disposed || m_timer >= m_timeEnd)
        {
            SetVisualSize(unit, 0f, 0f);
            return false;
        }

        float fade = 1f - m_timer / m_timeEnd;
        float squash = m_range * m_direction * fade * Mathf.Abs(Mathf.Cos(m_timer * m_speed + m_offset));
        SetVisualSize(unit, squash * 0.5f, -squash);
        return true;
    }
}
