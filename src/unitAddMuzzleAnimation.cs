/*
 * Shows one batched muzzle sprite in front of a unit, from timeToWait until timeToWait plus
 * durability seconds have passed. The sprite is created on the first frame it should be seen and
 * then moved each frame with the unit. UpdateInternal and Dispose both call Remove, which takes
 * the sprite out of the SoldiersManager batch and clears m_sprite, so a later call removes nothing
 * more. Units that are not soldiers aim it along world forward.
 */
using UnityEngine;

/// <summary>
/// Muzzle flash of a soldier's shot: after timeToWait a flash sprite shows in front of the soldier,
/// where its shots start, for durability seconds. value adds color to the flash (0 keeps the
/// picture as drawn).
/// </summary>
public class unitAddMuzzleAnimation : UnitAnimation
{
    private const string MuzzleSpriteName = "Machine_Gun_0002";
    private const float MuzzleSize = 1.5f;
    private const float MuzzleDistance = 1.2f;
    private const float MuzzleHeight = 1.5f;

    private readonly float m_timeToWait;
    private readonly float m_durability;
    private readonly float m_value;
    private readonly Color m_color;

    private float m_timer;
    private Sprite m_sprite;

    public unitAddMuzzleAnimation(string name, float timeToWait, float durability, float value, Color color)
        : base(name, 0f)
    {
        m_timeToWait = timeToWait;
        m_durability = durability;
        m_value = value;
        m_color = color;
    }

    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_timer += deltaTime;
        // The end test runs before the wait test, so a disposed animation releases its sprite even
        // during the wait. With timeToWait 0.1 and durability 0.05, it ends once m_timer reaches
        // 0.15.
        if (m_disposed || m_timer - m_timeToWait >= m_durability)
        {
            Remove();
            return false;
        }
        if (m_timer < m_timeToWait)
        {
            return true;
        }

        Soldier soldier = unit as Soldier;
        Vector3 direction = soldier != null ? soldier.LookDirection : Vector3.forward;
        direction.y = 0f;
        // A look direction with no horizontal part cannot be normalised, so it falls back to
        // forward.
        direction = direction.sqrMagnitude > 0f ? direction.normalized : Vector3.forward;
        Vector3 position = unit.Position + unit.DrawingOffset + direction * MuzzleDistance + Vector3.up * MuzzleHeight;

        if (m_sprite == null)
        {
            // The colour is set only here, once per sprite.
            m_sprite = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(MuzzleSize, MuzzleSize, MuzzleSpriteName, position);
            m_sprite.Anchor = Sprite.EnumAnchor.Center;
            m_sprite.SetColor(new Color(m_color.r * m_value, m_color.g * m_value, m_color.b * m_value, 1f));
        }
        m_sprite.SetPosition(position, false);
        m_sprite.SetDrawLayerFromPosition(position);
        return true;
    }

    public override bool Dispose()
    {
        Remove();
        return base.Dispose();
    }

    private void Remove()
    {
        if (m_sprite != null && SoldiersManager.Instance != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_sprite);
        }
        m_sprite = null;
    }
}
