using UnityEngine;

/// <summary>
/// Opens or closes the Turtle's door: turns the door pivot about its x axis from where it stands
/// to the open or closed angle in duration seconds, following curve (0..1) when one with keys is given.
/// </summary>
public class TurtleDoorAnimation : UnitAnimation
{
    private const float OpenAngle = -80f;
    private const float ClosedAngle = 0f;

    private readonly bool m_open;
    private readonly float m_duration;
    private readonly AnimationCurve m_curve;

    private float m_timer;
    private bool m_started;
    private float m_startAngle;
    private Transform m_pivot;

    public TurtleDoorAnimation(bool open, float duration, AnimationCurve curve)
        : base("TurtleDoorAnimation", 0f)
    {
        m_open = open;
        m_duration = duration;
        m_curve = curve;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        if (!m_started)
        {
            m_started = true;
            Turtle turtle = unit as Turtle;
            if (turtle != null && turtle.TurtleMono != null && turtle.TurtleMono.TurtleDoorPivot != null)
            {
                m_pivot = turtle.TurtleMono.TurtleDoorPivot.transform;
                m_startAngle = m_pivot.localEulerAngles.x;
                if (m_startAngle > 180f)
                {
                    m_startAngle -= 360f;
                }
            }
        }
        if (m_pivot == null)
        {
            return false;
        }

        m_timer += deltaTime;
        float progress = m_duration > 0f ? Mathf.Clamp01(m_timer / m_duration) : 1f;
        float eased = m_curve != null && m_curve.length > 0 ? m_curve.Evaluate(progress) : progress;
        float angle = Mathf.LerpUnclamped(m_startAngle, m_open ? OpenAngle : ClosedAngle, eased);

        Vector3 euler = m_pivot.localEulerAngles;
        m_pivot.localEulerAngles = new Vector3(angle, euler.y, euler.z);
        return progress < 1f && !m_disposed;
    }
}
