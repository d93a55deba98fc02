using UnityEngine;

/// <summary>
/// Fades the unit's sprite out at speed alpha per second and stops after timeEnd seconds. With
/// toWhite the sprite also brightens to white as it fades (the enemies' death flash).
/// </summary>
public class UnitAnimationFade : UnitAnimation
{
    private readonly float m_timeEnd;
    private readonly float m_speed;
    private readonly bool m_toWhite;

    private float m_timer;
    private float m_startAlpha = -1f;

    public UnitAnimationFade(string name, float timeEnd, float speed, bool toWhite)
        : base(name, 0f)
    {
        m_timeEnd = timeEnd;
        m_speed = speed;
        m_toWhite = toWhite;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        Sprite sprite = GetSprite(unit);
        if (sprite == null || m_disposed)
        {
            return false;
        }
        if (m_startAlpha < 0f)
        {
            m_startAlpha = sprite.color.a;
        }

        m_timer += deltaTime;
        float alpha = Mathf.Max(0f, m_startAlpha - m_timer * m_speed);
        Color color = sprite.color;
        if (m_toWhite)
        {
            float brightness = Mathf.Clamp01(m_timer / m_timeEnd);
            color = new Color(brightness, brightness, brightness);
        }
        sprite.SetColor(new Color(color.r, color.g, color.b, alpha));

        return m_timer < m_timeEnd;
    }
}
