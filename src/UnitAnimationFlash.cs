using UnityEngine;

/// <summary>
/// Tints the unit with color (scaled by value) in pulses for Durability seconds, after waiting
/// timeToWait: one pulse for short flashes, one every half second for long ones. The tint is added
/// to the picture: the sprite's rgb, or the meshes' _AddColor. One instance can tint many units
/// through ApplyEffect.
/// </summary>
public class UnitAnimationFlash : UnitAnimation
{
    private const float PulseLength = 0.5f;

    private readonly float m_timeToWait;
    private readonly float m_value;
    private readonly Color m_color;

    private float m_durability;
    private float m_timer;
    private Unit m_unit;

    public UnitAnimationFlash(string name, float timeToWait, float durability, float value, Color color)
        : base(name, 0f)
    {
        m_timeToWait = timeToWait;
        m_durability = durability;
        m_value = value;
        m_color = color;
    }

    public float Durability
    {
        get { return m_durability; }
        set { m_durability = value; }
    }

    public float Timer
    {
        get { return m_timer; }
        set { m_timer = value; }
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_unit = unit;
        m_timer += deltaTime;
        return ApplyEffect(unit);
    }

    public override bool ApplyEffect(Unit unit)
    {
        if (m_timer <= m_timeToWait && !m_disposed)
        {
            return true;
        }

        float elapsed = m_timer - m_timeToWait;
        if (m_disposed || elapsed >= m_durability)
        {
            SetTint(unit, 0f);
            return false;
        }

        float pulses = Mathf.Max(1f, Mathf.Round(m_durability / PulseLength));
        SetTint(unit, m_value * Mathf.Abs(Mathf.Sin(Mathf.PI * pulses * elapsed / m_durability)));
        return true;
    }

    public override bool Dispose()
    {
        if (m_unit != null && !m_disposed)
        {
            SetTint(m_unit, 0f);
        }
        return base.Dispose();
    }

    private void SetTint(Unit unit, float intensity)
    {
        Color tint = new Color(m_color.r * intensity, m_color.g * intensity, m_color.b * intensity);
        Sprite sprite = GetSprite(unit);
        if (sprite != null)
        {
            sprite.SetColor(new Color(tint.r, tint.g, tint.b, sprite.color.a));
        }
        else
        {
            SetAddColor(unit, tint);
        }
    }
}
