using UnityEngine;

/// <summary>
/// Engine rumble of a tank, for as long as it is in the unit's list: every period seconds its body
/// (the first child of the unit's object) jumps to a new random spot within amplitude tenths of a
/// unit around its rest position.
/// </summary>
public class TankVibration : UnitAnimation
{
    private const float AmplitudeUnit = 0.1f;

    private readonly float m_period;
    private readonly float m_amplitude;

    private float m_timer;
    private Transform m_body;
    private Vector3 m_restPosition;

    public TankVibration(float period, float amplitude)
        : base("TankVibration", 0f)
    {
        m_period = period;
        m_amplitude = amplitude;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        if (m_body == null)
        {
            if (unit.GameObject == null || unit.GameObject.transform.childCount == 0)
            {
                return !m_disposed;
            }
            m_body = unit.GameObject.transform.GetChild(0);
            m_restPosition = m_body.localPosition;
        }

        if (m_disposed)
        {
            m_body.localPosition = m_restPosition;
            return false;
        }

        m_timer += deltaTime;
        if (m_timer >= m_period)
        {
            m_timer = 0f;
            Vector3 jitter = Random.insideUnitSphere * (m_amplitude * AmplitudeUnit);
            m_body.localPosition = m_restPosition + jitter;
        }
        return true;
    }

    public override bool Dispose()
    {
        if (m_body != null)
        {
            m_body.localPosition = m_restPosition;
        }
        return base.Dispose();
    }
}
