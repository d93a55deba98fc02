using UnityEngine;

/// <summary>
/// Medal-collecting saucer: it hovers above the squad and pulls every medal on the field into its
/// ray, collecting those that reach it; it hops (UnitBumpSaucerAnimation) while it pulls. Fights
/// with the ordinary shot.
/// </summary>
public class MercenaryUFOA : Mercenary
{
    private const string RaySpriteName = "Ray_0001";

    public MercenaryUFOAInfos Infos;

    private Sprite m_ray;
    private float m_rayScale = 1f;
    private float m_hoverTimer;
    private float m_bumpTimer;

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    public override void Initialize()
    {
        base.Initialize();
        m_moveAnimationEnabled = false;
        m_ray = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(Infos.RayWidth, Infos.HoverHeight, RaySpriteName, Position);
        m_ray.Anchor = Sprite.EnumAnchor.Bottom;
        m_ray.SetColor(new Color(0f, 0f, 0f, 0.6f));
    }

    /// <summary>
    /// Sets the width of the ray as a share of its normal width (1).
    /// </summary>
    public void RescaleRay(float scale)
    {
        m_rayScale = scale;
        UpdateRay();
    }

    public override bool UpdateInternal(bool stopMove)
    {
        if (!IsDead)
        {
            m_hoverTimer += Time.deltaTime;
            DrawingOffset.y = Infos.HoverHeight + 0.3f * Mathf.Sin(m_hoverTimer * Mathf.PI);
            if (m_bumpTimer > 0f)
            {
                m_bumpTimer -= Time.deltaTime;
            }
            CollectMedals();
        }
        bool moving = base.UpdateInternal(stopMove);
        UpdateRay();
        return moving;
    }

    protected override void InternalKill()
    {
        base.InternalKill();
        // A revive keeps the ray; a final death takes it away.
        if (m_animationState == AnimationState.Death || m_animationState == AnimationState.Explosion)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_ray);
            m_ray = null;
        }
    }

    private void CollectMedals()
    {
        bool pulling = false;
        foreach (Medal medal in Object.FindObjectsOfType<Medal>())
        {
            pulling = true;
            medal.WontDie();
            medal.Aspiration(Position);
            if (medal.IsNearTo(Position, this))
            {
                medal.SimulateClic();
                medal.SetNeedToKill();
            }
            medal.TryToKill();
        }

        if (pulling && m_bumpTimer <= 0f && GetAnimation("SaucerBump") == null)
        {
            m_bumpTimer = Infos.BumpCooldown;
            UnitBumpSaucerAnimation bump = new UnitBumpSaucerAnimation("SaucerBump", 0f, 0.4f, 1.5f, Color.white);
            bump.Initialise(this);
            Animations.Add(bump);
        }
    }

    /// <summary>
    /// The ray stands on the ground under the saucer and reaches up to it.
    /// </summary>
    private void UpdateRay()
    {
        if (m_ray == null)
        {
            return;
        }
        m_ray.hidden = IsDead || Sprite == null || Sprite.hidden;
        Vector3 ground = new Vector3(Position.x + DrawingOffset.x, 0f, Position.z + DrawingOffset.z);
        m_ray.SetSizeXY(Infos.RayWidth * m_rayScale, Mathf.Max(0f, Position.y + DrawingOffset.y));
        m_ray.SetPosition(ground, false);
        m_ray.SetDrawLayer(Sprite != null ? Sprite.drawLayer - 1 : 0);
    }
}
