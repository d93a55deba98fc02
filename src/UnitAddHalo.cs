/*
 * Draws a pulsing coloured disc under each unit this effect is applied to. One timer is shared by
 * every unit; it is advanced on each UpdateInternal call, which then runs ApplyEffect for that
 * unit. Halos appear once the timer passes timeToWait and all are removed when durability runs out
 * or on Dispose. m_halos keeps one sprite per live unit, and a unit's sprite is removed when it
 * dies.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Power-up halo: after timeToWait, every unit it is applied to gets a glowing disc of the given
/// colour under its feet, value times its width, that pulses until durability runs out. One
/// instance serves all units: Update advances the time, ApplyEffect handles the other units.
/// </summary>
public class UnitAddHalo : UnitAnimation
{
    private const string HaloSpriteName = "Halo_0001";

    private readonly float m_timeToWait;
    private readonly float m_durability;
    private readonly float m_value;
    private readonly Color m_color;
    private readonly Dictionary<Unit, Sprite> m_halos = new Dictionary<Unit, Sprite>();

    private float m_timer;

    public UnitAddHalo(string name, float timeToWait, float durability, float value, Color color)
        : base(name, 0f)
    {
        m_timeToWait = timeToWait;
        m_durability = durability;
        // A value of 0 or less falls back to 1.5, so the disc is 1.5 times the unit's width.
        m_value = value > 0f ? value : 1.5f;
        m_color = color;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_timer += deltaTime;
        return ApplyEffect(unit);
    }

    public override bool ApplyEffect(Unit unit)
    {
        // Ending returns false and removes every unit's halo. For example, with timeToWait 2 and
        // durability 5, this happens when the timer reaches 7.
        if (m_disposed || m_timer - m_timeToWait >= m_durability)
        {
            RemoveAll();
            return false;
        }
        if (m_timer <= m_timeToWait)
        {
            return true;
        }

        Sprite halo;
        if (unit.IsDead)
        {
            if (m_halos.TryGetValue(unit, out halo))
            {
                RemoveSprite(halo);
                m_halos.Remove(unit);
            }
            return true;
        }

        // The sprite is made once per unit and reused on later calls.
        if (!m_halos.TryGetValue(unit, out halo))
        {
            SpriteBatchInfos batch = SoldiersManager.Instance.SpriteBatchInfos;
            float size = unit.UnitDefaultSizeX * m_value;
            halo = batch.AddSprite(size, size, HaloSpriteName, unit.Position);
            halo.SetSizeXZ(size, size);
            m_halos[unit] = halo;
        }

        float elapsed = m_timer - m_timeToWait;
        // A sine with a one-second period, so alpha runs between 0.2 and 1.0. It is 1.0 at 0.25 s
        // elapsed and 0.2 at 0.75 s.
        float alpha = 0.6f + 0.4f * Mathf.Sin(elapsed * Mathf.PI * 2f);
        // The last factor fades the halo over the final second. With durability 5 and 4.5 s
        // elapsed, alpha is halved.
        halo.SetColor(new Color(m_color.r, m_color.g, m_color.b, alpha * Mathf.Clamp01(m_durability - elapsed)));
        halo.SetPosition(unit.Position + new Vector3(0f, 0.05f, 0f), false);

        // Just under the unit's own sprite.
        Sprite unitSprite = GetSprite(unit);
        halo.SetDrawLayer(unitSprite != null ? unitSprite.drawLayer - 1 : 0);
        return true;
    }

    public override bool Dispose()
    {
        RemoveAll();
        return base.Dispose();
    }

    private void RemoveAll()
    {
        foreach (Sprite halo in m_halos.Values)
        {
            RemoveSprite(halo);
        }
        m_halos.Clear();
    }

    private static void RemoveSprite(Sprite sprite)
    {
        if (SoldiersManager.Instance != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(sprite);
        }
    }
}
