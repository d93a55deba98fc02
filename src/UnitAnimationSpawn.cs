using UnityEngine;

/// <summary>
/// A soldier appearing: its sprite fades in at speed alpha per second while growing from the
/// ground to its full height. It lasts at least timeEnd seconds; while it runs the soldier stays
/// put.
/// </summary>
public class UnitAnimationSpawn : UnitAnimation
{
    private readonly float m_timeEnd;
    private readonly float m_speed;

    private float m_timer;

    public UnitAnimationSpawn(string name, float timeEnd, float speed)
        : base(name, 0f)
    {
        m_timeEnd = timeEnd;
        m_speed = speed;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_timer += deltaTime;
        float progress = Mathf.Clamp01(m_timer * m_speed);

        Sprite sprite = GetSprite(unit);
        if (sprite != null)
        {
            sprite.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress));
        }
        SetVisualSize(unit, 0f, -unit.UnitSizeY * (1f - progress));

        if (m_disposed || (progress >= 1f && m_timer >= m_timeEnd))
        {
            if (sprite != null)
            {
                sprite.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f));
            }
            SetVisualSize(unit, 0f, 0f);
            return false;
        }
        return true;
    }
}
