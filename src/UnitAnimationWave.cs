using UnityEngine;

/// <summary>
/// Makes the unit's picture grow and shrink in height along a sine until TimeEnd: range is the
/// height swing in world units, speed the pulsation in radians per second, offset the phase and
/// direction 1 to stretch first or -1 to squash first. Callers keep a looping wave alive by pushing
/// TimeEnd past Timer every frame.
/// </summary>
public class UnitAnimationWave : UnitAnimation
{
    private readonly float m_range;
    private readonly float m_speed;
    private readonly float m_offset;
    private readonly float m_direction;

    private float m_timeEnd;
    private float m_timer;
    private Unit m_unit;

    public UnitAnimationWave(string name, float timeEnd, float range, float speed, float offset = 0f, float direction = 1f)
        : base(name, 0f)
    {
        m_timeEnd = timeEnd;
        m_range = range;
        m_speed = speed;
        m_offset = offset;
        m_direction = direction;
    }

    public float Timer
    {
        get { return m_timer; }
        set { m_timer = value; }
    }

    public float TimeEnd
    {
        get { return m_timeEnd; }
        set { m_timeEnd = value; }
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_unit = unit;
        m_timer += deltaTime;

        if (m_timer >= m_timeEnd || m_disposed)
        {
            SetVisualSize(unit, 0f, 0f);
            return false;
        }

        float value = m_range * m_direction * Mathf.Sin(m_timer * m_speed + m_offset);
        SetVisualSize(unit, 0f, value);
        return true;
    }

    public override bool Dispose()
    {
        if (m_unit != null && !m_disposed)
        {
            SetVisualSize(m_unit, 0f, 0f);
        }
        return base.Dispose();
    }
}
