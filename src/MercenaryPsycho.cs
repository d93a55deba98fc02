using UnityEngine;

/// <summary>
/// Anti-cannon mercenary: while an enemy cannon is within its special range it raises a shield
/// that makes cannon shells burst before they reach the squad (CanonBullet asks the Shield). A
/// floating head follows it; any other enemy gets the ordinary shot.
/// </summary>
public class MercenaryPsycho : Mercenary
{
    public MercenaryPsychoInfos Infos;

    public PsychoShield Shield;
    public PsychoHead Head;

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    public override void Initialize()
    {
        base.Initialize();

        GameObject shieldObject = GameObjectExtension.Instantiate("Mercenaries/PsychoShield", Position, Quaternion.identity);
        Shield = shieldObject.GetComponent<PsychoShield>();
        if (Shield == null)
        {
            Shield = shieldObject.AddComponent<PsychoShield>();
        }
        Shield.Owner = this;

        GameObject headObject = GameObjectExtension.Instantiate("Mercenaries/PsychoHead", Position, Quaternion.identity);
        Head = headObject.GetComponent<PsychoHead>();
        if (Head == null)
        {
            Head = headObject.AddComponent<PsychoHead>();
        }
        Head.Owner = this;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        if (!IsDead)
        {
            Shield.SetIsOnLine(CannonInRange());
            // A head without its eye or animator (placeholder prefab) is left still.
            if (Head.Eye != null && Head.GetComponent<SpriteAnimable>() != null)
            {
                Head.Initialise();
                if (m_waypoints != null)
                {
                    Head.Walk();
                }
                else
                {
                    Head.Idle();
                }
            }
        }
        return base.UpdateInternal(stopMove);
    }

    /// <summary>
    /// The shield took a shell: it bumps and the mercenary recoils.
    /// </summary>
    public void PlayShield()
    {
        Shield.PlayAnimation("Bump");
        if (GetAnimation<UnitAnimationExpulse>() == null)
        {
            Animations.Add(new UnitAnimationExpulse("ShieldBump", 0.3f, 0.5f, 10f));
        }
    }

    protected override void InternalKill()
    {
        Shield.SetIsOnLine(false);
        base.InternalKill();

        // A revive keeps the shield and head; a final death takes them away.
        if (m_animationState == AnimationState.Death || m_animationState == AnimationState.Explosion)
        {
            Shield.RemoveMe();
            Head.RemoveMe();
        }
    }

    private bool CannonInRange()
    {
        float range = TeamInformation.ShootRange * Infos.RangeModifierSpecialWeapon;
        foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
        {
            foreach (Unit unit in squad.Units)
            {
                if (!(unit is Canon) || unit.IsDead)
                {
                    continue;
                }
                if (GenericTool.GetDistanceWithoutYSq(unit.Position, Position) < range * range)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
