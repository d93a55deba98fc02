using UnityEngine;

/// <summary>
/// Charge of a vehicle's cannon before a shot: its meshes glow brighter for AnimationLenght
/// seconds, then the glow drops and the animation ends. Shooters wait for it to be gone before
/// firing.
/// </summary>
public class TankPrepareShootAnimation : UnitAnimation
{
    private const float MaxGlow = 0.35f;

    public float AnimationLenght = 0.5f;

    private float m_timer;
    private Unit m_unit;

    public TankPrepareShootAnimation()
        : base("TankPrepareShootAnimation", 0f)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_unit = unit;
        m_timer += deltaTime;

        if (m_disposed || m_timer >= AnimationLenght)
        {
            SetAddColor(unit, Color.black);
            return false;
        }

        float glow = MaxGlow * Mathf.Clamp01(m_timer / AnimationLenght);
        SetAddColor(unit, new Color(glow, glow, glow));
        return true;
    }

    public override bool Dispose()
    {
        if (m_unit != null && !m_disposed)
        {
            SetAddColor(m_unit, Color.black);
        }
        return base.Dispose();
    }
}
