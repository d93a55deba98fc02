using UnityEngine;

/// <summary>
/// Hit feedback of a vehicle: a short white flash of its meshes (or sprite) per hit. Count is the
/// number of flashes still to play; a unit raises it when hit again during the animation.
/// </summary>
public class UnitAnimationHit : UnitAnimation
{
    private const float FlashDuration = 0.12f;
    private const float FlashIntensity = 0.5f;

    public int Count = 1;

    private float m_timer;
    private Unit m_unit;

    public UnitAnimationHit(string name)
        : base(name, 0f)
    {
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_unit = unit;
        m_timer += deltaTime;

        if (m_disposed || m_timer >= Count * FlashDuration)
        {
            SetFlash(unit, 0f);
            return false;
        }

        float phase = (m_timer % FlashDuration) / FlashDuration;
        SetFlash(unit, FlashIntensity * Mathf.Sin(phase * Mathf.PI));
        return true;
    }

    public override bool Dispose()
    {
        if (m_unit != null && !m_disposed)
        {
            SetFlash(m_unit, 0f);
        }
        return base.Dispose();
    }

    private static void SetFlash(Unit unit, float intensity)
    {
        Sprite sprite = GetSprite(unit);
        if (sprite != null)
        {
            sprite.SetColor(new Color(intensity, intensity, intensity, sprite.color.a));
        }
        else
        {
            SetAddColor(unit, new Color(intensity, intensity, intensity));
        }
    }
}
