using UnityEngine;

/// <summary>
/// Hover of the gliding soldier skins: the picture floats up and down by range world units at
/// speed cycles every two seconds. ChangeParameter eases towards new values, so switching between
/// walking and standing does not jump. Callers keep it alive by pushing TimeEnd past Timer.
/// </summary>
public class UnitAnimationGlide : UnitAnimation
{
    /// <summary>
    /// How fast range and speed reach the values asked by ChangeParameter, per second.
    /// </summary>
    private const float ChangeRate = 2f;

    private readonly float m_offset;

    private float m_range;
    private float m_speed;
    private float m_targetRange;
    private float m_targetSpeed;
    private float m_timeEnd;
    private float m_timer;
    private float m_phase;
    private float m_appliedHeight;
    private Unit m_unit;

    public UnitAnimationGlide(string name, float timeEnd, float range, float speed, float offset = 0f)
        : base(name, 0f)
    {
        m_timeEnd = timeEnd;
        m_range = range;
        m_speed = speed;
        m_targetRange = range;
        m_targetSpeed = speed;
        m_offset = offset;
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

    public void ChangeParameter(float speed, float range)
    {
        m_targetSpeed = speed;
        m_targetRange = range;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_unit = unit;
        m_timer += deltaTime;

        if (m_timer >= m_timeEnd || m_disposed)
        {
            SetHeight(unit, 0f);
            return false;
        }

        float step = ChangeRate * deltaTime;
        m_range = Mathf.MoveTowards(m_range, m_targetRange, step);
        m_speed = Mathf.MoveTowards(m_speed, m_targetSpeed, step * 2f);

        // The phase accumulates so a speed change does not make the hover jump.
        m_phase += deltaTime * m_speed * Mathf.PI;
        SetHeight(unit, m_range * (0.5f + 0.5f * Mathf.Sin(m_phase + m_offset)));
        return true;
    }

    public override bool Dispose()
    {
        if (m_unit != null && !m_disposed)
        {
            SetHeight(m_unit, 0f);
        }
        return base.Dispose();
    }

    /// <summary>
    /// Moves the drawing offset by the change only, so other effects on it are kept.
    /// </summary>
    private void SetHeight(Unit unit, float height)
    {
        unit.DrawingOffset.y += height - m_appliedHeight;
        m_appliedHeight = height;
    }
}
