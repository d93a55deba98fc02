using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anti-infantry mercenary: against enemy soldiers and bunkers in its special range it lobs a bomb
/// (BulletAntiTriangle) that hurts the whole group around the target, at most every BombCoolDown
/// seconds; other enemies, or any enemy during the cooldown, get the ordinary shot.
/// </summary>
public class MercenaryTriangle : Mercenary
{
    public MercenaryTriangleInfos Infos;

    private float m_bombTimer;

    public override int GetInitialLife()
    {
        return Infos.Life;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        if (m_bombTimer > 0f)
        {
            m_bombTimer -= Time.deltaTime;
        }
        return base.UpdateInternal(stopMove);
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        if (m_bombTimer <= 0f)
        {
            Unit group = FindGroupTarget();
            if (group != null)
            {
                Target = group;
                TimeNextTargetCheck = Time.time + 0.1f;
                return;
            }
        }
        base.FindTarget(squadsInRange);
    }

    public override void Shoot()
    {
        if (Target == null || IsDead)
        {
            return;
        }
        if (m_bombTimer > 0f || !IsGroupTarget(Target))
        {
            base.Shoot();
            return;
        }

        m_bombTimer = Infos.BombCoolDown;
        AudioController.Play("Fight_Merc_AntiTriangle_Shoot");

        Vector3 direction = Target.Position - Position;
        direction.y = 0f;
        if (m_waypoints == null && direction.sqrMagnitude > 0f)
        {
            LookAt(direction.normalized, false);
        }

        GameObject bombObject = GameObjectExtension.Instantiate("Soldiers/BulletAntiTriangle", Position, Quaternion.identity);
        BulletAntiTriangle bomb = bombObject.GetComponent<BulletAntiTriangle>();
        if (bomb != null)
        {
            bomb.Target = Target;
            bomb.Mercenary = this;
            bomb.Speed = Infos.BombSpeed;
            bomb.AOERange = Infos.BombAOERange;
            bomb.Damage = Infos.BombDamage;
            bomb.WaitTimer = Infos.BombWaitTimer;
        }

        ShootTimer = TeamInformation.ShootRate;
        // A fresh search follows every bomb.
        Target = null;
        TimeNextTargetCheck = 0f;
    }

    private static bool IsGroupTarget(Unit enemy)
    {
        return (enemy is Soldier && !(enemy is Mercenary)) || enemy is Bunker;
    }

    /// <summary>
    /// The enemy soldier or bunker in special range whose squad is the largest.
    /// </summary>
    private Unit FindGroupTarget()
    {
        float range = TeamInformation.ShootRange * Infos.RangeModifierSpecialWeapon;
        Unit best = null;
        int bestCount = 0;
        foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
        {
            foreach (Unit unit in squad.Units)
            {
                if (unit.IsDead || !unit.Targetable || !IsGroupTarget(unit))
                {
                    continue;
                }
                if (GenericTool.GetDistanceWithoutYSq(unit.Position, Position) > range * range)
                {
                    continue;
                }
                if (squad.Units.Count > bestCount)
                {
                    best = unit;
                    bestCount = squad.Units.Count;
                }
                break;
            }
        }
        return best;
    }
}
